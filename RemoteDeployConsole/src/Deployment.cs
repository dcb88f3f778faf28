using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace RemoteDeployConsole
{
    /// <summary>
    /// Class that does the main deployment for each Monitor/Player application.
    /// </summary>
    public static class Deployment
    {
        #region -  Constants & Fields  -

        private const string _MonitorDescription = "Monitor";
        private const string _PlayerDescription = "Daltemex Moxie Player";
        private const string _SQLCeInstallerFilename = @"SSCERuntime_x64-ENU.msi";
        private const string _SQLCEDetectString = "Microsoft SQL Server Compact 4.0";

        private static string _AppDescription;
        private static string _MainInstallPath;
        private static bool isMonitorProcessRunning = false;
        private static bool isPlayerProcessRunning = false;

        #endregion

        #region -  External calls  -

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 MsiGetProductInfo(string product, string property,
           [Out] StringBuilder valueBuf, ref Int32 len);

        [DllImport("msi.dll", SetLastError = true)]
        private static extern int MsiEnumProducts(int iProductIndex, StringBuilder lpProductBuf);

        #endregion

        #region -  Private methods  -

        /// <summary>
        /// Intent of this console ap is to, if possible, allow a remote update of a Player software.
        /// Currently there is no mechanism in the Player to shut itself down.
        /// This program has be run while the player is running.
        /// This app will shut down the player application itself and then copy over the 
        /// required files, and then restart it if it was running earlier.
        /// </summary>
        public static bool DoDeployment()
        {
            isMonitorProcessRunning = CheckIfProcessExists(_MonitorDescription);

            // Command-line /descr= overrides the defaults. When it is given, /path= must also be
            // given, because the install path is only looked up when the description is empty.
            if (string.IsNullOrEmpty(_AppDescription))
            {
                _AppDescription = _PlayerDescription;
                _MainInstallPath = Path.Combine(GetInstallFolderUsingWinApi(), @"Moxie\Player");
            }

            try
            {
                // Writing to the event log can fail, for example when the source is not
                // registered, and that must not stop the deployment.
                EventLog.WriteEntry("Remote Deploy Console", "The Remote Deployment task was successfully activated",
                    EventLogEntryType.Information, 3000);
            }
            catch (Exception) { }            

            // The format string has no placeholder, so _AppDescription is not written here.
            Logger.WriteLine(string.Format("Starting Deployment", _AppDescription));
            Logger.WriteLine(string.Format("Process Name: {0}", _AppDescription));
            Logger.WriteLine(string.Format("Install Path: {0}", _MainInstallPath));
            Logger.WriteLine();
            Logger.WriteLine();
            Logger.WriteLine("Preparing Players for Remote Upgrade");

            isPlayerProcessRunning = CheckIfProcessExists(_AppDescription);
            List<string> runningApps = GetRunningApplicationPaths(_AppDescription);

            //  So that we can copy new files we need to shut down the current app
            if (runningApps.Count > 0)
            {
                Logger.WriteLine("Shutting down and running Player(s)");
                ShutdownRunningApps(_AppDescription, false);

                if (isMonitorProcessRunning)
                {
                    Logger.WriteLine("Shutting down Monitor");
                    ShutdownRunningApps(_MonitorDescription, true);
                }
                
                // This five second pause gives the players closed above time to exit before the
                // check. Any player still running is then shut down again with kill set to true.
                Thread.Sleep(5000);
                isPlayerProcessRunning = CheckIfProcessExists(_AppDescription);
                if (isPlayerProcessRunning)
                {
                    ShutdownRunningApps(_AppDescription, true);
                }

                Thread.Sleep(5000);
                // The Cef files are copied into the main install folder before the secondary copy,
                // so the main folder, including the Chrome files, becomes the source copied to
                // every other player.
                CopyCESFilesIntoMainAppFolder(_MainInstallPath);

                // Copy the files into all the folders of the found applications
                if (runningApps.Count > 1)
                {
                    Logger.WriteLine("Updating secondary Players");
                    CopyFilesFromMainApp(_MainInstallPath, runningApps);
                }

                Thread.Sleep(10000);
                //  Restart all the applications we shut down
                RestartAllApps(runningApps);
            }

            return true;
        }//DoDeployment

        /// <summary>
        /// Check whether a process with the given name is running.
        /// </summary>
        /// <param name="appDescription"></param>
        private static bool CheckIfProcessExists(string appDescription)
        {
            bool isProcessRunning = false;

            try
            {
                Process[] proclist = Process.GetProcessesByName(appDescription);
                if (proclist.Length > 0)
                {
                    isProcessRunning = true;
                    Logger.WriteLine(appDescription + " process is running");
                }
                else
                {
                    Logger.WriteLine(appDescription + " process is not running");
                }
            }
            catch (Exception) { Logger.WriteLine("could not determine whether process runs"); }

            return isProcessRunning;
        }

        /// <summary>
        /// Read the registry to find the install folder
        /// </summary>
        /// <returns></returns>
        private static string GetInstallFolderFromRegistry()
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string installFolder = programFiles;
            try
            {
                RegistryKey microsoftKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                RegistryKey installKey = microsoftKey.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\Install", false);
                if (installKey != null)
                {
                    object installDirectory = installKey.GetValue("InstallDirectory", null);
                    if (installDirectory != null)
                    {
                        installFolder = installDirectory.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(" could not read install folder from registry " + ex.Message);
            }

            Logger.WriteLine(" installFolder = " + installFolder);
            return installFolder;
        }


        /// <summary>
        /// find ODIR path to all the Moxie products
        /// </summary>
        /// <returns></returns>
        private static string GetInstallFolderUsingWinApi()
        {
            string retval = string.Empty;
            // 39 characters is the buffer size passed to MsiEnumProducts for a product code, which
            // is a 38-character GUID string plus its terminator.
            StringBuilder sb = new StringBuilder(39);

            int index = 0;
            try
            {
                while (MsiEnumProducts(index++, sb) == 0)
                {
                    int len = 512;
                    StringBuilder ProductVal = new StringBuilder(len);
                    MsiGetProductInfo(sb.ToString(), "ProductName", ProductVal, ref len);
                    if (string.Compare(ProductVal.ToString().ToLower(), "daltemex moxie", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                        string.Compare(ProductVal.ToString().ToLower(), "daltemex moxie player", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                        string.Compare(ProductVal.ToString().ToLower(), "daltemex moxie studio", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        int installLocationLength = 1024;
                        StringBuilder InstallLocation = new StringBuilder(installLocationLength);
                        int retCode = MsiGetProductInfo(sb.ToString(), "InstallLocation", InstallLocation, ref installLocationLength);
                        if (retCode == 0)
                        {
                            // Keeps the part of InstallLocation before the first "Moxie", for
                            // example "C:\Program Files\Daltemex\Moxie\Player\" gives "C:\Program
                            // Files\Daltemex\". If the path has no "Moxie", IndexOf returns -1,
                            // Substring throws, and the catch below leaves the previous value.
                            retval = InstallLocation.ToString().Substring(0, InstallLocation.ToString().IndexOf("Moxie"));
                        }
                        else
                        {
                            retval = GetInstallFolderFromRegistry();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(" Could not determine install folder " + ex.Message);
            }
            // Returns an empty string when no matching product is found; the caller then combines
            // it into the relative path "Moxie\Player".
            return retval;
        }

        /// <summary>
        /// Restarts the items shut down.
        /// </summary>
        /// <param name="appPaths"></param>
        private static void RestartAllApps(List<string> appPaths)
        {
            Logger.WriteLine();
            Logger.WriteLine("Restarting running Applications");
            // Only the player gets the /dontspin argument; any other description is started with
            // no arguments.
            bool isPlayer = string.Compare(_AppDescription, _PlayerDescription, true) == 0;
            bool ret;
            foreach (string appPath in appPaths)
            {
                try
                {
                    Logger.WriteLine(string.Format("Restarting: {0}", appPath));
                    ret = Environment.OSVersion.Version.Major >= 6;
                    if (ret)
                    {
                        // When launching under Windows Vista or above, the executable must be started in the security context
                        // of the logged on User that is running Explorer.exe
                        if (isPlayer)
                        {
                            ret = RunProcessAsLoggedOnUserV2.LaunchProcessAsLoggedOnUser(string.Format("{0}", appPath), @"/dontspin");
                        }
                        else
                        {
                            ret = RunProcessAsLoggedOnUserV2.LaunchProcessAsLoggedOnUser(string.Format("{0}", appPath), @"");
                        }
                    }
                    if (!ret)
                    {
                        if (isPlayer)
                        {
                            Process.Start(string.Format(@"{0}", appPath), @" /dontspin");
                        }
                        else
                        {
                            Process.Start(string.Format(@"{0}", appPath));
                        }
                    }
                                    
                    // Waits ten seconds between launches, so each restart adds ten seconds to the
                    // total run.
                    Thread.Sleep(10000);
                }
                catch (Exception) { }
            }
        }//RestartAllApps

        /// <summary>
        /// Restart all services by running Cleansweepconsole
        /// </summary>
        private static void RestartAllServices()
        {
            Logger.WriteLine(@"Restarting all Services");
            Process CleansweepconsoleProcess = Process.Start(
                                                        string.Format(@"{0}{1}",
                                                        AppDomain.CurrentDomain.BaseDirectory, "Cleansweepconsole.exe"),
                                                        @" /s");
            // wait for spawned process to exit
            CleansweepconsoleProcess.WaitForExit();

            Logger.WriteLine(@"");
            Logger.WriteLine(@"All Services restarted");
        }

        /// <summary>
        /// Make sure that the CEF system is copied first as it needs to be there before the Player starts
        /// </summary>
        /// <param name="installPath"></param>
        private static void CopyCESFilesIntoMainAppFolder(string installPath)
        {
            string copyFromPath = Path.Combine(installPath, @"Cef");

            Logger.WriteLine(string.Format(@"Copying Chrome files from: {0}", copyFromPath));
            Logger.WriteLine(@"-----------------------------------------------------------------");

            if (Directory.Exists(copyFromPath))
            {
                // get a list of all the files in the source folder and the number of characters in the outer folder
                string[] files = Directory.GetFiles(copyFromPath);
                int prefixLen = copyFromPath.Length;

                foreach (string file in files)
                {
                    // get the relative path of the file, and then create the destination filename
                    string fileName = file.Substring(prefixLen).TrimStart(new char[] { '\\', Path.DirectorySeparatorChar });
                    string destFileName = Path.Combine(installPath, fileName);

                    try
                    {
                        File.Copy(file, destFileName, true);

                        // Clears the read-only flag so that a later update can overwrite this
                        // file.
                        File.SetAttributes(destFileName, File.GetAttributes(destFileName) & ~FileAttributes.ReadOnly);
                    }
                    catch (System.Exception)
                    {
                        Logger.WriteLine(string.Format("Error copying file: {0}", destFileName));
                    }
                }
                Thread.Sleep(5000);
            }
            //  If the CEF path does not exist then no files would ever get copied
            else
            {
                Logger.WriteLine("CEF Install Path does not exist.");
            }
        }//CopyCESFilesIntoMainAppFolder

        /// <summary>
        /// Copy all the files from the main app folder to the live application folders.
        /// </summary>
        /// <param name="installPath"></param>
        /// <param name="appPaths"></param>
        private static void CopyFilesFromMainApp(string installPath, List<string> appPaths)
        {
            if (Directory.Exists(installPath))
            {
                List<string> appsToBeUpdated = new List<string>();

                // Appending the backslash keeps a sibling folder such as "...\Player2" from
                // matching "...\Player"; the comparison lowercases both sides, so any path under
                // the main install folder is excluded as a copy target.
                string mainAppPath = string.Format(@"{0}\", installPath.ToLower());

                foreach (string appPath in appPaths)
                {
                    if (!appPath.ToLower().StartsWith(mainAppPath))
                    {
                        appsToBeUpdated.Add(appPath);
                    }
                }

                int retryCount = 0;
                // Apps are processed strictly in list order. A failing app blocks the ones after
                // it until it succeeds or has failed six times, about five seconds apart, and is
                // then skipped.
                while (appsToBeUpdated.Count != 0)
                {
                    if (MakeFileCopy(_MainInstallPath, appsToBeUpdated[0]))
                    {
                        retryCount = 0;
                        appsToBeUpdated.RemoveAt(0);
                    }
                    else
                    {
                        retryCount++;
                        try
                        {
                            ShutdownRunningApps(_PlayerDescription, true);
                            ShutdownRunningApps(_MonitorDescription, true);
                        }
                        catch (Exception) { }

                        // retryCount reaches 6 on the sixth consecutive failure, so one app gets
                        // at most six attempts; a success resets the count for the next app.
                        if (retryCount > 5)
                        {
                            retryCount = 0;
                            appsToBeUpdated.RemoveAt(0);
                        }
                        Thread.Sleep(5000);
                    }
                }
            }
            else
            {
                Logger.WriteLine("Application Install Path does not exist. Aborting copy");
            }
        }//CopyFilesFromMainApp

        /// <summary>
        /// Actual file copying goes on here
        /// </summary>
        /// <param name="installPath"></param>
        /// <param name="path"></param>
        private static bool MakeFileCopy(string installPath, string path)
        {
            path = Path.GetDirectoryName(path);

            // If the target folder no longer exists the method still returns true, so
            // CopyFilesFromMainApp drops that app from its list instead of retrying it.
            if (Directory.Exists(path))
            {
                Logger.WriteLine();
                Logger.WriteLine(string.Format("Copying files to [{0}]", path));

                // get a list of all the files in the source folder and the number of characters in the outer folder
                string[] files = Directory.GetFiles(installPath, @"*.*", SearchOption.AllDirectories);
                // Subfolders are created first so that every file copied below already has its
                // destination folder.
                string[] dirs = Directory.GetDirectories(installPath, @"**", SearchOption.AllDirectories);
                int prefixLen = installPath.Length;

                foreach (string dir in dirs)
                {
                    // get the relative path of the folder, and then create the destination folder
                    string tmpdir = dir.Substring(prefixLen).TrimStart(new char[] { '\\', Path.DirectorySeparatorChar });
                    string destDir = Path.Combine(path, tmpdir);
                    Directory.CreateDirectory(destDir);
                }

                foreach (string file in files)
                {
                    // get the relative path of the file, and then create the destination filename
                    string fileName = file.Substring(prefixLen).TrimStart(new char[] { '\\', Path.DirectorySeparatorChar });
                    string destFileName = Path.Combine(path, fileName);

                    // Files ending in ".sdf" are never copied, so each secondary player keeps its
                    // own database files; the check is case-sensitive, so ".SDF" would still be
                    // copied.
                    if (!fileName.EndsWith(".sdf"))
                    {
                        Logger.WriteLine(string.Format(" Copy file: [{0}]", destFileName));
                        try
                        {
                            File.Copy(file, destFileName, true);
                            File.SetAttributes(destFileName, File.GetAttributes(destFileName) & ~FileAttributes.ReadOnly);
                        }
                        catch (System.Exception)
                        {
                            Logger.WriteLine(string.Format("Error copying file: {0}", destFileName));
                            // Stops at the first file that cannot be copied, leaving the folder
                            // partly updated; the caller then shuts the player and monitor down
                            // again and retries the whole copy.
                            return false;
                        }
                    }
                }

                // delete db
                try
                {
                    if (File.Exists(string.Format(@"{0}\{1}", path, @"Backbone.sdf")))
                    {
                        // Deletes Backbone.sdf from the target folder after the copy; any failure
                        // here is ignored.
                        File.Delete(string.Format(@"{0}\{1}", path, @"Backbone.sdf"));
                    }
                }
                catch (Exception) { }
            }
            else
            {
                Logger.WriteLine(string.Format("Install Path does not exist [{0}]", path));
                return true;
            }

            return true;
        }//MakeFileCopy

        /// <summary>
        /// Return a list of applications that are currently running.
        /// </summary>
        /// <returns></returns>
        private static List<string> GetRunningApplicationPaths(string appDescription)
        {
            Logger.WriteLine("Getting running application paths for '{0}'.", appDescription);
            List<string> appPaths = new List<string>();
            Process[] procList = Process.GetProcessesByName(appDescription);

            foreach (Process proc in procList)
            {
                string path = string.Empty;
                try
                {
                    // Only processes with a main window are listed. A player running without a
                    // window is neither restarted nor has its folder updated.
                    if (proc.MainWindowHandle != IntPtr.Zero)
                    {
                        path = GetProcessPath(proc.Id);
                        Logger.WriteLine(string.Format("Running process found: {0}", path));
                        if (!appPaths.Contains(path))
                        {
                            appPaths.Add(path);
                        }
                    }
                }
                catch (Exception) { }
            }

            // The main install executable is always added, even when not running, unless it is
            // already listed (paths compared ignoring case). The list therefore never comes back
            // empty, so DoDeployment always shuts down, copies and restarts.
            string mainAppPath = string.Format(@"{0}\{1}.exe", _MainInstallPath, appDescription);
            if (!appPaths.Contains(mainAppPath, StringComparer.OrdinalIgnoreCase))
            {
                appPaths.Add(mainAppPath);
            }

            return appPaths;
        }//GetRunningApplicationPaths

        /// <summary>
        /// Gets the path to the executable of the process with the given id.
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public static string GetProcessPath(int processId)
        {
            string MethodResult = string.Empty;
            string Query = "SELECT ExecutablePath FROM Win32_Process WHERE ProcessId = " + processId;
            try
            {
                using (ManagementObjectSearcher mo = new ManagementObjectSearcher(Query))
                {
                    using (ManagementObjectCollection moc = mo.Get())
                    {
                        // First() throws when WMI returns no row, for example when the process has
                        // already exited, and ToString() throws when ExecutablePath is null. Both
                        // cases are caught and the method returns an empty string.
                        MethodResult = moc.Cast<ManagementObject>().Select(processObject => processObject["ExecutablePath"]).First().ToString();
                    }
                }
            }
            catch (Exception) { }
            return MethodResult;
        }//GetProcessPath

        /// <summary>
        /// Checks if process for Moxie Proxy is running.
        /// </summary>
        /// <returns></returns>
        private static bool ProxyExists()
        {
            string proxyDescription = "Daltemex Moxie Data Proxy";
            Process[] procList = Process.GetProcesses();
            foreach (Process proc in procList)
            {
                string processDescription = string.Empty;
                try
                {
                    if (proc.MainWindowHandle != IntPtr.Zero)
                    {
                        processDescription = proc.MainModule.FileVersionInfo.FileDescription;
                        if (string.Compare(proxyDescription, processDescription, true) == 0)
                        {
                            Logger.WriteLine("Daltemex Proxy Installed");
                            return true;
                        }
                    }
                }
                catch (Exception) { }
            }

            return false;
        }//ProxyExists

        /// <summary>
        /// Close, and if needed kill, all running processes of the given application.
        /// </summary>
        /// <param name="appDescription"></param>
        /// <param name="kill"></param>
        /// <returns></returns>
        public static bool ShutdownRunningApps(string appDescription, bool kill)
        {
            Process[] procList = Process.GetProcessesByName(appDescription);

            // Get running process for required application
            foreach (Process proc in procList)
            {
                string procPath = string.Empty;

                try
                {
                    // Find running player/monitor
                    if (!string.IsNullOrEmpty(proc.MainWindowTitle))
                    {
                        // ProcessName has no ".exe", matching the name GetProcessesByName was
                        // given; the path check below also requires the executable file name to
                        // equal appDescription.
                        string processDescription = proc.ProcessName;
                        procPath = GetProcessPath(proc.Id);

                        Trace.WriteLine("Process: " + proc.MainWindowTitle + "  Descr = " + processDescription);
                        if (string.Compare(appDescription, processDescription, StringComparison.OrdinalIgnoreCase) == 0 &&
                            procPath.EndsWith(appDescription + ".exe"))
                        {
                            Trace.WriteLine("*****  Found Process [" + procPath + "] Closing it");
                            try
                            {
                                if (!kill)
                                {
                                    Logger.WriteLine(string.Format("Closing Application: [{0}]", procPath));
                                }
                                // CloseMainWindow only asks the process to close. Even when kill
                                // is false, the loop below still kills whatever remains after
                                // about a second.
                                proc.CloseMainWindow();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Failed to shut down Process: " + ex.Message);
                            }

                        }//if (string.Compare(appDescription, processDescription)
                    }
                }
                catch (Exception) { }
            }

            // loop here until all the processes have gone away for a short period
            bool bkeepGoing = true;
            if (procList.Count() > 0)
            {
                Thread.Sleep(1000);
                // Up to 12 passes with a 2 second pause whenever processes remain, so roughly 25
                // seconds at most. Each pass calls Kill on every remaining process and keeps
                // looping while any process is still found.
                for (int totalTime = 0; bkeepGoing && totalTime < 12; totalTime++)
                {
                    bkeepGoing = false;
                    Trace.WriteLine(string.Format("Waiting for running processes to shutdown"));
                    procList = Process.GetProcessesByName(appDescription);
                    if (procList.Count() > 0)
                    {
                        Thread.Sleep(2000);
                    }

                    foreach (Process proc in procList)
                    {
                        string procPath = string.Empty;

                        try
                        {
                            procPath = GetProcessPath(proc.Id);
                            try
                            {
                                bkeepGoing = true;
                                if (!string.IsNullOrEmpty(procPath))
                                {
                                    Logger.WriteLine(string.Format("Shutting Down [{0}]", procPath));
                                }
                                proc.Kill();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Failed to shut down application: " + ex.Message);
                            }
                        }
                        catch (Exception) { }
                    }

                }// for (int totalTime = 0; bkeepGoing && totalTime < 12; totalTime++)
            }

            Thread.Sleep(1000);
            // Always returns false, whatever happened, so the result says nothing about whether
            // the processes are gone.
            return false;
        }//ShutdownRunningApps

        /// <summary>
        /// Read host exe's arguments and interpret them. The first 'arg may' be missing in which case we 'return true'
        /// so that normal processing continues.
        /// </summary>
        public static bool ParseCommandLineParameters(string[] args)
        {
            // "/?" in any argument asks for the help.
            if (args != null && args.Any(tag => tag.Contains(@"/?")))
            {
                return false;
            }

            _AppDescription = GetArg(args, @"/descr=");
            _MainInstallPath = GetArg(args, @"/path=");
            
            return true;
        }//ParseCommandLineParameters


        /// <summary>
        /// Read host exe's arguments and interpret them.
        /// </summary>
        private static string GetArg(string[] args, string arg)
        {
            if (args != null && !string.IsNullOrEmpty(arg))
            {
                foreach (string tag in args)
                {
                    // Matches anywhere in the argument, ignoring case, and the first match wins.
                    // "/path=" found inside another argument returns the text after it.
                    if (tag.ToLower().Contains(arg.ToLower()))
                    {
                        string val = tag.Substring(tag.IndexOf(arg, StringComparison.OrdinalIgnoreCase) + arg.Length);
                        // Strips surrounding quotes and spaces; an argument that only names the
                        // switch yields an empty value.
                        return val.Trim(new char[] { '"', ' ' });
                    }
                }
            }

            return string.Empty;
        }//GetArg

        #endregion
    }
}
