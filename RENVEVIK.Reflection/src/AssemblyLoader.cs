using System;
using System.Reflection;

namespace RENVEVIK.Reflection
{
    /// <summary>
    /// Base class for assembly loaders.
    /// </summary>
    public class AssemblyLoader : IDisposable
    {
        private bool _resolveEventAssigned = false;

        /// <summary>
        /// Assembly main location property.
        /// </summary>
        protected string AssemblyToLoadLocation { get; set; }

        /// <summary>
        /// Method to load assembly. This the main method for assembly loaders.
        /// </summary>
        /// <param name="assemblyLocation">Location of main assembly</param>
        /// <returns>Loaded assembly</returns>
        public Assembly LoadAssembly(string assemblyLocation)
        {
            lock (this)
            {
                AssemblyToLoadLocation = assemblyLocation;

                if (!_resolveEventAssigned)
                {
                    _resolveEventAssigned = true;
                    AppDomain.CurrentDomain.AssemblyResolve += AssemblyLoadResolveEvent;
                }

                return LoadMainAssembly(assemblyLocation);
            }
        }

        /// <summary>
        /// Default methods to load main assembly.
        /// </summary>
        /// <param name="assemblyLocation">Location of main assembly</param>
        /// <returns>Loaded assembly</returns>
        protected virtual Assembly LoadMainAssembly(string assemblyLocation)
        {
            return Assembly.LoadFile(assemblyLocation);
        }

        /// <summary>
        /// Default method to load deppendant assemblies
        /// </summary>
        /// <param name="name">Name of assembly</param>
        /// <param name="requestingAssembly">Referencing assembly</param>
        /// <returns>Loaded assembly</returns>
        protected virtual Assembly LoadDependantAssembly(string name, Assembly requestingAssembly)
        {
            // The runtime raises the resolve event only for what it could not find by name, so a
            // dependant lying beside the main assembly is loaded from there.
            string besideMainAssembly = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(AssemblyToLoadLocation), new AssemblyName(name).Name + ".dll");
            if (System.IO.File.Exists(besideMainAssembly))
            {
                return Assembly.LoadFile(besideMainAssembly);
            }
            try
            {
                return Assembly.Load(name);
            }
            catch (System.IO.FileNotFoundException)
            {
                // Not found: left to the other resolvers.
                return null;
            }
        }

        /// <summary>
        /// Gets symbols file name from assembly file name.
        /// </summary>
        /// <param name="assemblyLocation">assembly location</param>
        /// <returns>Symbols file name</returns>
        protected virtual string GetSymbolsFileName(string assemblyLocation)
        {
            return System.IO.Path.ChangeExtension(assemblyLocation, ".pdb");
        }

        /// <summary>
        /// IDisposable.Dispose implemetation.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clean up
        /// </summary>
        /// <param name="disposing">Indicates whether the method call comes from a Dispose method</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_resolveEventAssigned)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= AssemblyLoadResolveEvent;
                    _resolveEventAssigned = false;
                }
            }
        }

        private Assembly AssemblyLoadResolveEvent(object sender, ResolveEventArgs args)
        {
            return LoadDependantAssembly(args.Name, args.RequestingAssembly);
        }

    }
}
