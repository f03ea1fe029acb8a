using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace RENVEVIK.Reflection
{
    /// <summary>
    /// Loader making copy of assembly and all assemblies it references in temporary directory.
    /// The loaded assemblies are outside of profile directory and can be deleted after usage.
    /// </summary>
    public class FileCopyAssemblyLoader : AssemblyLoader
    {
        private string _workingDirectory;
        private string _workingDirectoryRoot = "RENVEVIK.FileCopyAssemblyLoader.Temp";
        private bool _removeOldTempFilesOnDispose = true;
        private TimeSpan _oldTempFilesPeriod = new TimeSpan(1, 0, 0, 0);

        /// <summary>
        /// Root working directory for file copy assembly loader.
        /// </summary>
        public string WorkingDirectoryRoot { get { return _workingDirectoryRoot; } set { _workingDirectoryRoot = value; } }

        /// <summary>
        /// Indicates to remove all olt temp files in a backhraound thread on dispose
        /// </summary>
        public bool RemoveOldTempFilesOnDispose { get { return _removeOldTempFilesOnDispose; } set { _removeOldTempFilesOnDispose = value; } }

        /// <summary>
        /// Indicates what time difference is consider to be an old temp file.
        /// </summary>
        public TimeSpan OldTempFilesPeriod { get { return _oldTempFilesPeriod; } set { _oldTempFilesPeriod = value; } }
        /// <summary>
        /// Method to load assembly. This the main method for assembly loaders.
        /// </summary>
        /// <param name="assemblyLocation">Location of main assembly</param>
        /// <returns>Loaded assembly</returns>
        protected override Assembly LoadMainAssembly(string assemblyLocation)
        {
            _workingDirectory = GetWorkingDirectoryName();

            Directory.CreateDirectory(_workingDirectory);

            string assemblyFileCopyLocation = Path.Combine(_workingDirectory, Path.GetFileName(assemblyLocation));
            File.Copy(assemblyLocation, assemblyFileCopyLocation, true);

            string symbolsFileName = GetSymbolsFileName(assemblyLocation);
            if (File.Exists(symbolsFileName))
            {
                string symbolsFileCopyLocation = Path.Combine(_workingDirectory, Path.GetFileName(symbolsFileName));
                File.Copy(symbolsFileName, symbolsFileCopyLocation, true);
            }

            return Assembly.LoadFile(assemblyFileCopyLocation);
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

            // With no requesting assembly, the copy goes into the working directory of the main assembly.
            string copyDirectory = requestingAssembly != null ? Path.GetDirectoryName(requestingAssembly.Location) : _workingDirectory;
            string dependantAssemblyPath = Path.Combine(Path.GetDirectoryName(AssemblyToLoadLocation), dependantAssemblyFilename + ".dll");
            string dependantAssemblyCopyPath = Path.Combine(copyDirectory, dependantAssemblyFilename + ".dll");
            if (!File.Exists(dependantAssemblyCopyPath))
            {
                if (!File.Exists(dependantAssemblyPath))
                {
                    // Not beside the main assembly: left to the other resolvers.
                    return null;
                }
                File.Copy(dependantAssemblyPath, dependantAssemblyCopyPath, true);
            }

            string dependantAssemblySymbolsPath = Path.Combine(Path.GetDirectoryName(AssemblyToLoadLocation), dependantAssemblyFilename + ".pdb");
            if (File.Exists(dependantAssemblySymbolsPath))
            {
                string dependantAssemblySymbolsCopyPath = Path.Combine(copyDirectory, dependantAssemblyFilename + ".pdb");
                if (!File.Exists(dependantAssemblySymbolsCopyPath))
                {
                    File.Copy(dependantAssemblySymbolsPath, dependantAssemblySymbolsCopyPath, true);
                }
            }

            return Assembly.LoadFile(dependantAssemblyCopyPath);
        }

        /// <summary>
        /// Clean up. Starts deleting of old temp files in a background thread
        /// if the root working directory is set.
        /// </summary>
        /// <param name="disposing">Indicates whether the method call comes from a Dispose method</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && RemoveOldTempFilesOnDispose && !string.IsNullOrEmpty(WorkingDirectoryRoot))
            {
                ThreadPool.QueueUserWorkItem(DeleteOldTempFilesAndDirectories, GetRootWorkingDirectoryName());
            }
        }

        /// <summary>
        /// Method called on in baclground to delete old files and directories with their contents.
        /// Directory with files not deleted will not be deleted.
        /// Deleting may filter only on direcort with time later then
        /// period OldTempFilesPeriod.
        /// </summary>
        /// <param name="rootDirectory">Root directory for files and directories to be deleted</param>
        protected void DeleteOldTempFilesAndDirectories(object rootDirectory)
        {
            if (!Directory.Exists((string)rootDirectory))
            {
                return;
            }

            string[] oldFiles = Directory.GetFiles((string)rootDirectory).
                Where(fileName => File.GetLastAccessTime(fileName).Add(OldTempFilesPeriod) <= DateTime.Now).ToArray();
            foreach (string oldFile in oldFiles)
            {
                try
                {
                    File.Delete(oldFile);
                }
                catch (IOException)
                {
                    //Files is open
                }
            }

            string[] oldDirectories = Directory.GetDirectories((string)rootDirectory).
                Where(directoryName => Directory.GetLastAccessTime(directoryName).Add(OldTempFilesPeriod) <= DateTime.Now).ToArray();
            foreach (string oldDirectory in oldDirectories)
            {
                try
                {
                    Directory.Delete(oldDirectory, true);
                }
                catch (IOException)
                {
                    //Directory is inuse
                }
                catch (UnauthorizedAccessException)
                {
                    //A file in it is loaded
                }
            }
        }

        /// <summary>
        /// Gets new randorm directory name in root working directory.
        /// </summary>
        /// <returns>Randorm directory name</returns>
        protected string GetWorkingDirectoryName()
        {
            return Path.Combine(GetRootWorkingDirectoryName(), Path.GetRandomFileName());
        }

        /// <summary>
        /// Gets root working directory if it is rooted path, gets root temp directory otherwise. 
        /// </summary>
        /// <returns>Root working directory</returns>
        protected string GetRootWorkingDirectoryName()
        {
            if (!String.IsNullOrEmpty(WorkingDirectoryRoot))
            {
                if (Path.IsPathRooted(WorkingDirectoryRoot))
                {
                    return WorkingDirectoryRoot;
                }
                else
                {
                    return Path.Combine(Path.GetTempPath(), WorkingDirectoryRoot);
                }
            }
            else
            {
                return Path.GetTempPath();
            }
        }
    }
}
