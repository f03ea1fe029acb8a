using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace RENVEVIK.Reflection
{
    /// <summary>
    /// Loads assembly and all assemblies it references from its directory.
    /// Saves nothing to files. Loaded assemblies are file read only.
    /// </summary>
    public class InMemoryAssemblyLoader : AssemblyLoader
    {
        private readonly Dictionary<string, Assembly> _loadedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Method to load assembly. This the main method for assembly loaders.
        /// </summary>
        /// <param name="assemblyLocation">Location of main assembly</param>
        /// <returns>Loaded assembly</returns>
        protected override Assembly LoadMainAssembly(string assemblyLocation)
        {
            Assembly loadedAssembly;

            var assemblyContent = File.ReadAllBytes(assemblyLocation);

            string symbolsFileName = GetSymbolsFileName(assemblyLocation);
            if (File.Exists(symbolsFileName))
            {
                var symbolFileContent = File.ReadAllBytes(symbolsFileName);
                loadedAssembly = Assembly.Load(assemblyContent, symbolFileContent);
            }
            else
            {
                loadedAssembly = Assembly.Load(assemblyContent);
            }

            // Kept before its references are loaded, so each file is loaded once.
            _loadedAssemblies[assemblyLocation] = loadedAssembly;
            LoadReferencedAssemblys(loadedAssembly);

            return loadedAssembly;
        }

        private void LoadReferencedAssemblys(Assembly assembly)
        {
            AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
            foreach (AssemblyName assemblyName in referencedAssemblies)
            {
                LoadDependantAssembly(assemblyName.FullName, assembly);
            }
        }

        /// <summary>
        /// Default method to load deppendant assemblies
        /// </summary>
        /// <param name="name">Name of assembly</param>
        /// <param name="requestingAssembly">Referencing assembly</param>
        /// <returns>Loaded assembly</returns>
        protected override Assembly LoadDependantAssembly(string name, Assembly requestingAssembly)
        {
            string dependantAssemblyName = name.Split(',')[0];
            string dependantAssemblyFilename = Path.GetFileName(dependantAssemblyName);

            string dependantAssemblyPath = Path.Combine(Path.GetDirectoryName(AssemblyToLoadLocation), dependantAssemblyFilename + ".dll");

            Assembly loadedAssembly;
            if (_loadedAssemblies.TryGetValue(dependantAssemblyPath, out loadedAssembly))
            {
                return loadedAssembly;
            }

            if (File.Exists(dependantAssemblyPath))
            {
                return LoadMainAssembly(dependantAssemblyPath);
            }

            return null;
        }
    }
}
