using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvario.Modules.Core
{
    /// <summary>
    /// Holds the game's modules under the interface they were registered with. A module hears
    /// OnRegister when it is registered, OnGameInitialized once loading has finished and Dispose
    /// when all modules are unregistered.
    /// </summary>
    public static class ModuleManager
    {
        private static readonly Dictionary<Type, IModule> Modules = new Dictionary<Type, IModule>();

        /// <summary>
        /// A second module under the same interface replaces the first.
        /// </summary>
        public static void RegisterModule<T>(T module) where T : IModule
        {
            Modules[typeof(T)] = module;
            module.OnRegister();
        }

        /// <summary>
        /// Returns null when no module is registered under T.
        /// </summary>
        public static T GetModule<T>() where T : IModule
        {
            IModule module;
            return Modules.TryGetValue(typeof(T), out module) ? (T)module : default(T);
        }

        public static void OnFinishLoading()
        {
            foreach (IModule module in Modules.Values.Distinct().ToList())
            {
                module.OnGameInitialized();
            }
        }

        public static void UnregisterAllModules()
        {
            foreach (IModule module in Modules.Values.Distinct().ToList())
            {
                module.Dispose();
            }
            Modules.Clear();
        }
    }
}
