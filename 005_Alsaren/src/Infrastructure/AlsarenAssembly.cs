/*
 * Provides one process-wide assembly loader: Load forwards to Instance, which returns the loader
 * given to Initialize once one has been set and otherwise a built-in loader that reads assemblies
 * from files. Initialize can be called at any time, and later Load calls use the newest loader.
 */
using System;
using System.IO;
using System.Reflection;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Class for loading assembly.
    /// </summary>
    public static class AlsarenAssembly
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Fallback for Instance, so Instance never returns null even before Initialize runs.
        /// </summary>
        private static readonly IAssemblyLoader _assemblyLoader = new AssemblyFileLoader();

        private static IAssemblyLoader _instance;

        /// <summary>
        /// Gets the IAssemblyLoader Instance.
        /// </summary>
        public static IAssemblyLoader Instance
        {
            get
            {
                if (_instance != null) return _instance;
                return _assemblyLoader;
            }
        }

        /// <summary>
        /// Initializes the Assembly loader.
        /// </summary>
        /// <exception cref="System.ArgumentNullException" />
        public static void Initialize(IAssemblyLoader assemblyLoader)
        {
            if (assemblyLoader == null)
            {
                throw new ArgumentNullException("assemblyLoader");
            }
            lock (_lock)
            {
                _instance = assemblyLoader;
            }
        }

        /// <summary>
        /// Load Assembly.
        /// </summary>
        public static Assembly Load(string assemblyPath)
        {
            return Instance.Load(assemblyPath);
        }
    }

    internal class AssemblyFileLoader : IAssemblyLoader
    {
        #region Implementation of IAssemblyLoader

        public Assembly Load(string assemblyPath)
        {
            Assembly assembly = null;
            // A missing file gives null instead of an exception, so callers of Load must check the
            // result.
            if (AlsarenFile.Exists(assemblyPath))
            {
                // Assembly.LoadFile needs an absolute path and throws if the file is not a valid
                // assembly.
                assembly = Assembly.LoadFile(assemblyPath);
            }
            return assembly;
        }
        #endregion
    }
}
