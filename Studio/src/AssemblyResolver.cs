using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Daltemex.Studio
{
    /// <summary>
    /// DLL resolution procedure
    /// </summary>
    public static class AssemblyResolver
    {
        /// <summary>
        /// Folders are searched in the order they were added. The first match that passes the
        /// checks in LoadAssemblyFromPaths wins.
        /// </summary>
        public static List<string> BasePaths = new List<string>();

        /// <summary>
        /// Duplicate folders and folders that do not exist are skipped.
        /// </summary>
        public static void AddPath(string path)
        {
            if (!BasePaths.Contains(path) && Directory.Exists(path))
                BasePaths.Add(path);
        }

        /// <summary>
        /// This runs on first use of the class, so the first call to AddPath is what hooks
        /// AssemblyResolve.
        /// </summary>
        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;                        
        }

        /// <summary>
        /// A request without a token accepts any candidate. Otherwise the tokens must match byte
        /// for byte. An unsigned candidate counts as having an empty token, so it fails against a
        /// signed request.
        /// </summary>
        private static bool CanPassKeyTest(AssemblyName requestedName, AssemblyName testName)
        {
            byte[] requestedKey = requestedName.GetPublicKeyToken();
            if (requestedKey == null || requestedKey.Length == 0)
            {
                //Unsigned requests accept any assembly...
                return true;
            }

            byte[] testKey = testName.GetPublicKeyToken();
            if (testKey == null) testKey = new byte[0];

            if (requestedKey.Length != testKey.Length)
                return false;


            for (int i = 0; i < requestedKey.Length; i++)
            {
                if (requestedKey[i] != testKey[i])
                    return false;
            }

            return true;
        }


        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName searchName = new AssemblyName(args.Name);

            // Requests for the module name are answered with the assembly that already defines
            // AddInBase, so add-ins share that copy.
            if (searchName.Name == ModuleManager.DaltemexModule)
                return typeof(Module.AddInBase).Assembly;

            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // An assembly that is already loaded is preferred when its version is equal to or
            // higher than the one requested. This avoids loading a second copy of it.
            foreach (Assembly asm in loadedAssemblies)
            {
                AssemblyName name = asm.GetName();
                if (name.Name == searchName.Name && name.Version >= searchName.Version &&
                    CanPassKeyTest(searchName, name))
                {
                    return asm;
                }
            }

            var locFile = LoadAssemblyFromPaths(searchName);
            if (locFile != null)
            {
                return locFile;
            }

            return null;
        }

        /// <summary>
        /// Searches all base paths in indicated orders, one path at a time, files that name match 'name' (Name,Version,Culture,PublicKeyToken)
        /// Files are searched in config order (0..N).
        /// If file is found and Name,Ver,Cul matches, it is loaded, without looking at other paths
        /// Otherwise, other paths are searches, and the 'closest' file is found - meaning with Ver above requested 'name' Ver
        /// If key tokens match, that file is loaded, otherwise returns null
        /// </summary>
        /// <param name="searchName"></param>
        /// <returns></returns>
        private static Assembly LoadAssemblyFromPaths(AssemblyName searchName)
        {
            string asmName = searchName.Name;

            AssemblyName testName = null;

            // Only files named exactly Name.dll directly in each folder are looked at.
            foreach (string path in BasePaths)
            {
                string file = Path.Combine(path, asmName + ".dll");
                //Does file exist?
                if (File.Exists(file))
                {
                    AssemblyName name = null;
                    //Try to get file name and it's token
                    try
                    {
                        name = AssemblyName.GetAssemblyName(file);    
                    }
                    catch
                    { continue; }//Couldn't get - go to next file
                    
                    // An exact full-name match is loaded right away. If that load fails, the
                    // search carries on to the next folder.
                    if (name.FullName == searchName.FullName)
                    {
                        var testAsm = TryLoadAssembly(file);
                        if (testAsm != null) return testAsm;
                        continue;
                    }

                    //Or file be suitable? - at least like the one we want
                    if (testName == null || name.Version > testName.Version)
                    {
                        //Key tokens should be ok...
                        if (CanPassKeyTest(searchName, name))
                            testName = name;
                    }
                }
            }

            //If we found acceptable file, load it
            if (testName != null)
            {
                Uri u;
                // CodeBase from GetAssemblyName is a file URI, so it is turned back into a local
                // path here.
                if (Uri.TryCreate(testName.CodeBase, UriKind.Absolute, out u))
                {
                    if (u.IsAbsoluteUri && u.IsFile)
                    {
                        return TryLoadAssembly(u.LocalPath);
                    }
                }
            }

            return null;
        }


        private static Assembly TryLoadAssembly(string asmPath)
        {
            try
            {
                // Load failures are traced and turned into null, so the resolve event falls
                // through rather than throwing.
                return Assembly.LoadFile(asmPath);
            }
            catch (Exception e)
            {
                Trace.WriteLine(
                    String.Format("Failed to load assembly from file: {0}.  Error: {1}.", asmPath, e.ToString()),
                    "Assembly Resolve");
            }

            return null;
        }


        /// <summary>
        /// Returns the first folder, in list order, that contains the file. On a miss, filePath is
        /// null.
        /// </summary>
        public static bool TryFindFile(string fileName, out string filePath)
        {
            foreach (string path in BasePaths)
            {
                filePath = Path.Combine(path, fileName);
                if (File.Exists(filePath))
                    return true;
            }

            //Not found...
            filePath = null;
            return false;
        }
    }
}
