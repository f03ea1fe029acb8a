/*
 * Exercises the three assembly loaders against a throwaway chain of compiled libraries.
 * CompileWithDependants writes Dep, Mid and Main into a fresh temp folder, a loader loads Main,
 * and the tests check which copy of Dep the runtime bound and where it lives. The second test
 * checks that a name with no file beside Main still reaches a resolve handler attached after the
 * load. The last test builds a fake working root with aged and fresh entries and checks what
 * Dispose of the file-copy loader removes.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.CSharp;
using RENVEVIK.Reflection;
using Xunit;

namespace Tests
{
    public class AssemblyLoaderTests
    {
        /// <summary>
        /// Compiles {name}Dep.dll, {name}Mid.dll and {name}Main.dll into a new folder: Mid's class derives from Dep's,
        /// Main's class derives from Dep's and has a field of Mid's, so Main references both.
        /// </summary>
        private static string CompileWithDependants(string name)
        {
            // A new GUID folder per call keeps theory cases and reruns from overwriting each
            // other's DLLs. The assembly names also carry the kind, so each case loads distinct
            // assemblies into the shared AppDomain; otherwise the Assert.Single on Dep names would
            // also count earlier cases.
            string folder = Path.Combine(Path.GetTempPath(), "loader-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string dep = Path.Combine(folder, name + "Dep.dll");
            string mid = Path.Combine(folder, name + "Mid.dll");
            string main = Path.Combine(folder, name + "Main.dll");
            // Dep must be compiled first, because Mid and Main name its file as a reference, and
            // Main also needs Mid's file.
            Compile(dep, "public class " + name + "Dep { }");
            Compile(mid, "public class " + name + "Mid : " + name + "Dep { }", dep);
            Compile(main, "public class " + name + "Main : " + name + "Dep { public " + name + "Mid Mid; }", dep, mid);
            return main;
        }

        private static void Compile(string output, string source, params string[] references)
        {
            // The second argument is the output assembly file, so each call writes a library DLL
            // at that path.
            var parameters = new CompilerParameters(references, output);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // Stops at the first broken compile, so a later failure can't be blamed on a missing
            // DLL.
            Assert.False(results.Errors.HasErrors);
        }

        [Theory]
        [InlineData("Default")]
        [InlineData("Copy")]
        [InlineData("Memory")]
        public void LoaderResolvesTheDependantBesideTheAssembly(string kind)
        {
            string main = CompileWithDependants(kind);
            // "Default" falls through to the base AssemblyLoader.
            AssemblyLoader loader = kind == "Copy" ? new FileCopyAssemblyLoader() : kind == "Memory" ? new InMemoryAssemblyLoader() : new AssemblyLoader();
            using (loader)
            {
                Assembly assembly = loader.LoadAssembly(main);
                Type baseType = assembly.GetType(kind + "Main").BaseType;
                Assert.Equal(kind + "Dep", baseType.Name);
                // An assembly loaded from a byte array has an empty Location, so the in-memory
                // case can only check that Dep did not come from a file.
                if (kind == "Memory")
                    Assert.Equal("", baseType.Assembly.Location);
                else
                    Assert.Equal(Path.Combine(Path.GetDirectoryName(assembly.Location), kind + "Dep.dll"), baseType.Assembly.Location);
                // True only for the copy loader: its Main loads from a folder other than the
                // compile folder. For "Memory", main is compared with itself, which gives false as
                // expected.
                Assert.Equal(kind == "Copy", Path.GetDirectoryName(main) != Path.GetDirectoryName(kind == "Memory" ? main : assembly.Location));
                // Main and Mid share one Dep.
                Assert.Same(baseType, assembly.GetType(kind + "Main").GetField("Mid").FieldType.BaseType);
                // Exactly one Dep in the domain shows it was not loaded a second time, for example
                // once for Main and once for Mid.
                Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == kind + "Dep");
            }
        }

        [Theory]
        [InlineData("Default")]
        [InlineData("Copy")]
        public void LoaderLeavesAnAssemblyNotBesideTheMainOneToTheNextResolveHandler(string kind)
        {
            string main = CompileWithDependants("Next" + kind);
            // Claims only names starting with "Elsewhere", so it never competes with the loader
            // for Dep or Mid.
            ResolveEventHandler next = (sender, e) => e.Name.StartsWith("Elsewhere") ? typeof(AssemblyLoaderTests).Assembly : null;
            using (AssemblyLoader loader = kind == "Copy" ? new FileCopyAssemblyLoader() : new AssemblyLoader())
            {
                loader.LoadAssembly(main);
                // Attached after LoadAssembly, so any handler the loader added runs first.
                // AssemblyResolve takes the first non-null result, so the test passes only if the
                // loader returns null for a name with no file beside Main.
                AppDomain.CurrentDomain.AssemblyResolve += next;
                try
                {
                    Assert.Same(typeof(AssemblyLoaderTests).Assembly, Assembly.Load("Elsewhere"));
                }
                finally
                {
                    // Detached in finally so the handler doesn't leak into other tests that share
                    // the AppDomain.
                    AppDomain.CurrentDomain.AssemblyResolve -= next;
                }
            }
        }

        [Fact]
        public void FileCopyLoaderDisposeDeletesOnlyOldTempFilesAndFolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "loader-root-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // "old" items get an access time three days back, and OldTempFilesPeriod is one day,
            // so 3 > 1 marks them for removal. The "new" items are about zero days old and must
            // stay.
            string oldFile = Path.Combine(root, "old.dll"), newFile = Path.Combine(root, "new.dll");
            string oldFolder = Path.Combine(root, "old"), newFolder = Path.Combine(root, "new");
            File.WriteAllText(oldFile, "");
            File.WriteAllText(newFile, "");
            Directory.CreateDirectory(oldFolder);
            Directory.CreateDirectory(newFolder);
            // oldFolder is not empty, so removing it needs a recursive delete. This file is
            // written before the access time is set, because adding a file would move the folder's
            // timestamps again.
            File.WriteAllText(Path.Combine(oldFolder, "copy.dll"), "");
            File.SetLastAccessTime(oldFile, DateTime.Now.AddDays(-3));
            Directory.SetLastAccessTime(oldFolder, DateTime.Now.AddDays(-3));

            new FileCopyAssemblyLoader { WorkingDirectoryRoot = root, OldTempFilesPeriod = TimeSpan.FromDays(1) }.Dispose();

            // Polls for up to 100 × 50 ms = 5 s, so cleanup that finishes after Dispose returns
            // still passes.
            for (int i = 0; i < 100 && (File.Exists(oldFile) || Directory.Exists(oldFolder)); i++) Thread.Sleep(50);
            Assert.False(File.Exists(oldFile));
            Assert.False(Directory.Exists(oldFolder));
            Assert.True(File.Exists(newFile));
            Assert.True(Directory.Exists(newFolder));
        }
    }
}
