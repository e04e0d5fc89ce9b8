using Xunit;

// The engine stand-in holds one scene and one clock for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
