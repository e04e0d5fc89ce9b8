namespace Characters.Animals
{
    /// <summary>
    /// Kinds of animal that AnimalModel.AnimalHash names.
    /// </summary>
    public enum AnimalType
    {
        Elefant,
        Tiger
    }
}
