namespace Alvario.Modules.Core
{
    /// <summary>
    /// Interface IModule
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Event called on registration of module on ModuleManager
        /// </summary>
        void OnRegister();

        /// <summary>
        /// Event called when game is initialized.
        /// </summary>
        void OnGameInitialized();

        /// <summary>
        /// Cleanup on module
        /// </summary>
        void Dispose();
    }
}
