/*
 * Loads one assembly through the chosen loader and prints what the runtime resolved. Main checks
 * the arguments, picks the plain, file-copy or in-memory loader, and loads the absolute path. It
 * then walks each exported type's signatures so their dependants get resolved. Finally it reports
 * each referenced assembly and the location it was loaded from, if any.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RENVEVIK.Reflection;

namespace LoaderExample
{
    /// <summary>
    /// Loads an assembly with one of the loaders: LoaderExample default|copy|memory PATH
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly two arguments and a known mode are required, otherwise the exit code is 2.
            if (args.Length != 2 || !new[] { "default", "copy", "memory" }.Contains(args[0]))
            {
                Console.Error.WriteLine("usage: LoaderExample default|copy|memory PATH");
                return 2;
            }
            AssemblyLoader loader = args[0] == "copy" ? new FileCopyAssemblyLoader()
                : args[0] == "memory" ? new InMemoryAssemblyLoader() : new AssemblyLoader();
            // The using block disposes the loader on every return path, including the error path.
            using (loader)
            {
                try
                {
                    Assembly assembly = loader.LoadAssembly(Path.GetFullPath(args[1]));
                    Console.WriteLine("Loaded: " + assembly.FullName);
                    Console.WriteLine("Location: " + assembly.Location);
                    foreach (Type type in assembly.GetExportedTypes())
                    {
                        // Touching the base type and the member signatures makes the runtime resolve the dependants.
                        Type[] used = type.GetMethods().SelectMany(m => m.GetParameters().Select(p => p.ParameterType).Concat(new[] { m.ReturnType }))
                            .Concat(type.GetInterfaces()).Concat(new[] { type.BaseType }).ToArray();
                        Console.WriteLine("Type: " + type.FullName + " (" + used.Length + " types used)");
                    }
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        // A reference is matched by full name among the assemblies already in this
                        // domain; one the type walk did not need shows as not loaded.
                        Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == reference.FullName);
                        Console.WriteLine("Reference: " + reference.FullName + " from " + (loaded == null ? "(not loaded)" : loaded.Location));
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Error: " + ex.Message);
                    // Any failure, whether from loading or from resolving a dependant, prints its
                    // message and exits with 1.
                    return 1;
                }
            }
        }
    }
}
