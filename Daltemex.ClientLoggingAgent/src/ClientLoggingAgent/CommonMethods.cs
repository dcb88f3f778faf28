/*
 * Static helpers for a client logging agent: they build folder paths under the common application
 * data folder, find, move, rename and delete content log files (".contentlog") and container files
 * (".ovxgz"), turn client log server configuration into XML text and back, read a content log file
 * into an object, report to the event log and trace, and send status messages over a named pipe.
 * All state is static and shared by every caller: one trace source, one event log writer and one
 * counter of logs in process with the log server. File and folder removals go through
 * TryDeleteFile and TryDeleteFolder, which report failures instead of throwing, and TryDeleteFile
 * reports them through UpdateEventLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Serialization;
using Daltemex.Moxie.NamedPipes;
using Daltemex.Moxie.Serialization;

namespace Daltemex.ClientLoggingAgent
{
    public static class CommonMethods
    {
        #region Public Constants

        /// <summary>
        /// Relative path under the common application data folder.
        /// BuildCacheConfigForLoggingService appends it there, and GetPersonalFolder builds its own
        /// paths under the same "Daltemex\Moxie" root.
        /// </summary>
        public const string LogRootPath = "Daltemex\\Moxie\\Logs";

        /// <summary>
        /// Includes the leading dot, so it is appended straight after a GUID to form file names
        /// such as "&lt;guid&gt;.contentlog" or "$&lt;guid&gt;.contentlog".
        /// </summary>
        public static readonly string ContentLogExtension = ".contentlog";

        /// <summary>
        /// Held without the dot; the search patterns and the name parsing in the container methods
        /// add "." themselves.
        /// </summary>
        private const string ContainerExtension = "ovxgz";

        #endregion

        #region Private Fields

        private static readonly TraceSource _TraceSource = new TraceSource("Daltemex Moxie Client Logging Agent");
        private static EventLogWriter _moxieEventLogWriter = new EventLogWriter();
        /// <summary>
        /// Process-wide count changed only through the Inc, Dec and Reset methods below. Dec keeps
        /// it from going below zero.
        /// </summary>
        private static int _logsInProcessWithLogServer = 0;

        #endregion

        #region Public Methods

        public static int LogsInProcessWithLogServer()
        {
            return CommonMethods._logsInProcessWithLogServer;
        }

        /// <summary>
        /// Adds count to the shared counter as given. A negative count lowers it, and unlike
        /// DecLogsInProcessWithLogServer this method does not stop at zero.
        /// </summary>
        public static void IncLogsInProcessWithLogServer(int count)
        {
            CommonMethods._logsInProcessWithLogServer = CommonMethods._logsInProcessWithLogServer + count;
        }

        /// <summary>
        /// Subtracts count and clamps the result at zero. For example, a counter of 3 decreased by
        /// 5 ends at 0, not -2.
        /// </summary>
        public static void DecLogsInProcessWithLogServer(int count)
        {
            CommonMethods._logsInProcessWithLogServer = CommonMethods._logsInProcessWithLogServer - count;
            if (CommonMethods._logsInProcessWithLogServer < 0)
            {
                CommonMethods._logsInProcessWithLogServer = 0;
            }
        }

        /// <summary>
        /// Overwrites the counter with count, whatever it held before.
        /// </summary>
        public static void ResetLogsInProcessWithLogServer(int count)
        {
            CommonMethods._logsInProcessWithLogServer = count;
        }

        /// <summary>
        /// Appends a backslash only when one is missing, so "C:\x" gives "C:\x\" and "C:\x\" is
        /// returned unchanged. A null or empty path throws instead of returning "\".
        /// </summary>
        public static string AddLastSlash(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("filepath is required");
            }

            if (!filePath.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
            {
                return filePath + "\\";
            }

            return filePath;
        }

        /// <summary>
        /// Builds the log cache configuration for the logging service.
        /// </summary>
        /// <returns>
        /// The path of the log cache.
        /// </returns>
        public static string BuildCacheConfigForLoggingService()
        {
            // Gives "<CommonApplicationData>\Daltemex\Moxie\Logs". Nothing is created on disk
            // here.
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(personal, CommonMethods.LogRootPath);
        }

        /// <summary>
        /// Builds a ClientLogServerConfiguration instance from an xml
        /// string representation of the configuration object.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>
        /// A ClientLogServerConfiguration instance.
        /// </returns>
        public static IClientLogServerConfiguration BuildClientLogServerConfig(string xml)
        {
            // The success flag and the error list from the deserializer are discarded, so the
            // caller gets only what the out parameter was left holding and cannot see why parsing
            // failed.
            IClientLogServerConfiguration clientConfiguration = null;
            string[] errors = null;

            ClientLogServerConfiguration.OnTryDeserializeFromXElement(xml, out clientConfiguration, out errors);
            return clientConfiguration;
        }

        /// <summary>
        /// Serializes the configuration to XML text without an XML declaration. If serialization
        /// fails the result is an empty string; ClientConfigurationToString does the same work but
        /// returns null on failure.
        /// </summary>
        public static string BuildStringFromClientLogServerConfig(IClientLogServerConfiguration instance)
        {
            XElement newElement;
            string[] errors;
            if (ClientLogServerConfiguration.OnTrySerializeToXElement(instance, out newElement, out errors))
            {
                StringBuilder output = new StringBuilder();
                // Leaving out the declaration keeps the text to the bare root element, in the form
                // BuildClientLogServerConfig reads back.
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

                using (XmlWriter writer = XmlWriter.Create(output, settings))
                {
                    newElement.Save(writer);
                }

                return output.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks the for empty folders.
        /// </summary>
        /// <param name="folders">The folders.</param>
        public static void CheckForEmptyFolders(List<string> folders)
        {
            // A null list is ignored. Folders that no longer exist are skipped.
            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    if (Directory.Exists(folder))
                    {
                        // Only ".contentlog" files directly in the folder are counted. A folder
                        // holding other files or subfolders still reaches TryDeleteFolder, but
                        // that non-recursive delete fails on a non-empty folder and the failure is
                        // only traced, so the folder stays.
                        var files = Directory.GetFiles(folder, "*.contentlog", SearchOption.TopDirectoryOnly);
                        if (files.Length == 0)
                        {
                            TryDeleteFolder(folder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        public static void CleanUpFolder(string folderPath)
        {
            // Removes empty subfolders depth first. The folder passed in is never deleted itself,
            // only folders below it.
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException("folderPath required");
            }

            if (Directory.Exists(folderPath))
            {
                var itemInfo = new DirectoryInfo(folderPath);
                var subFolders = itemInfo.GetDirectories();
                DirectoryInfo folder = null;

                // Each child is cleaned before it is tested. A branch whose leaves all become
                // empty is then removed bottom-up in one pass, because by the time a parent is
                // checked its empty children are already gone.
                for (int iCount = subFolders.Count() - 1; iCount >= 0; iCount--)
                {
                    folder = subFolders[iCount];
                    CleanUpFolder(folder.FullName);
                    if (folder.GetFiles().Count() == 0 &&
                        folder.GetDirectories().Count() == 0)
                    {
                        TryDeleteFolder(folder.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Same serialization as BuildStringFromClientLogServerConfig, but returns null instead of
        /// an empty string when serialization fails. Callers must test for null.
        /// </summary>
        public static string ClientConfigurationToString(IClientLogServerConfiguration instance)
        {
            XElement newElement;
            string[] errors;
            if (ClientLogServerConfiguration.OnTrySerializeToXElement(instance, out newElement, out errors))
            {
                StringBuilder output = new StringBuilder();
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

                using (XmlWriter writer = XmlWriter.Create(output, settings))
                {
                    newElement.Save(writer);
                }

                return output.ToString();
            }

            return null;
        }

        /// <summary>
        /// Compares against UtcNow, so date is expected in UTC. DateTime comparison ignores Kind,
        /// so a local time is compared as if it were UTC. A date exactly at the cutoff counts as
        /// older. For example, with an age of 7 days, a date 7 days before UtcNow returns true and
        /// one 6 days before returns false.
        /// </summary>
        public static bool DateOlderThan(DateTime date, TimeSpan age)
        {
            DateTime compareDate = DateTime.UtcNow.Subtract(age);
            return date <= compareDate;
        }

        /// <summary>
        /// Deletes the log file from disk.
        /// </summary>
        /// <param name="logRecord">The log info.</param>
        /// <exception cref="ArgumentException">logInfo</exception>
        public static void DeleteLogFileFromDisk(ContentLogRecord logRecord)
        {
            if (logRecord == null)
            {
                throw new ArgumentException("logInfo");
            }

            // Only the folder of FileName is used. The file itself is located by the record's
            // Guid, not by the name stored in FileName.
            if (!string.IsNullOrEmpty(logRecord.FileName))
            {
                // The folder of the file: "D:\x\y.contentlog" gives "D:\x" (and "/x/y.contentlog" "/x").
                string folderPath = Path.GetDirectoryName(logRecord.FileName);
                // Tries the "$"-prefixed name first. TryDeleteFile returns false when that file is
                // missing or cannot be deleted, and only then is the unprefixed
                // "<guid>.contentlog" tried. When the prefixed file is deleted, the unprefixed one
                // is left alone.
                string path = folderPath + "\\$" + logRecord.Guid.ToString() + CommonMethods.ContentLogExtension;

                if (!CommonMethods.TryDeleteFile(path))
                {
                    path = folderPath + "\\" + logRecord.Guid.ToString() + CommonMethods.ContentLogExtension;
                    CommonMethods.TryDeleteFile(path);
                }
            }
        }

        /// <summary>
        /// Dictionaries to string.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">dictionary</exception>
        public static string DictionaryToString(Dictionary<int, string> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // Writes each pair as "key|value" followed by a comma, then trims the commas at the
            // end. For example, {1:"a", 2:"b"} gives "1|a,2|b", and an empty dictionary gives an
            // empty string.
            StringBuilder logFilesStringBuilder = new StringBuilder();
            foreach (var item in dictionary)
            {
                logFilesStringBuilder.Append(item.Key).Append("|").Append(item.Value).Append(',');
            }

            string returnValue = logFilesStringBuilder.ToString();
            returnValue = returnValue.TrimEnd(',');
            return returnValue;
        }

        /// <summary>
        /// Collects the distinct GUIDs parsed from the names of ".ovxgz" files directly in the
        /// folder. The folder must exist; otherwise the enumeration throws
        /// DirectoryNotFoundException.
        /// </summary>
        public static List<Guid> GetListOfContainersOnTheFileSystem(string containerFolderPath)
        {
            var returnValue = new List<Guid>();
            var dirInfo = new DirectoryInfo(containerFolderPath);
            const string pattern = "*." + ContainerExtension;
            if (dirInfo != null)
            {
                var containers = dirInfo.EnumerateFiles(pattern, SearchOption.TopDirectoryOnly);
                string fileName;
                Guid containerGuid;

                foreach (var containerFile in containers)
                {
                    // Cuts the name at the first ".ovxgz", ignoring case, then keeps the text
                    // after the last underscore. For example, "pack_<guid>.ovxgz" gives "<guid>".
                    // A name without an underscore keeps the whole stem, because LastIndexOf
                    // returns -1 and the cut then starts at 0.
                    fileName = containerFile.Name.Substring(0, containerFile.Name.IndexOf("." + ContainerExtension, StringComparison.OrdinalIgnoreCase));
                    fileName = fileName.Substring(fileName.LastIndexOf('_') + 1);
                    containerGuid = StringToGuid(fileName);
                    // StringToGuid returns Guid.Empty for text that does not parse, and such names
                    // are skipped. Repeated GUIDs from several files are added once.
                    if (containerGuid != Guid.Empty && !returnValue.Contains(containerGuid))
                    {
                        returnValue.Add(containerGuid);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the full path of the first ".ovxgz" file the enumeration yields, in no defined
        /// order, or an empty string when there is none. As above, the folder must exist.
        /// </summary>
        public static string GetAnyContainerOnTheFileSystem(string containerFolderPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(containerFolderPath);
            const string pattern = "*." + ContainerExtension;
            if (dirInfo != null)
            {
                var containers = dirInfo.EnumerateFiles(pattern, SearchOption.TopDirectoryOnly);
                foreach (var containerFile in containers)
                {
                    return containerFile.FullName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the personal folder.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="createFolders">if set to <c>true</c> [create folders].</param>
        /// <returns>
        /// The folder to store the log files in.
        /// </returns>
        public static string GetPersonalFolder(Assembly assembly, bool createFolders)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            // The result is CommonApplicationData\Daltemex\Moxie\Drive <X><assembly folder without
            // drive><assembly name>\. For example, data on C: and an assembly at
            // "E:\Apps\Svc\svc.exe" named "Svc" give "...\Daltemex\Moxie\Drive C\Apps\Svc\Svc\".
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The label takes only the first character of the data folder path, upper-cased with
            // the invariant culture, so "c:\ProgramData" gives "Drive C". An empty data path
            // leaves just "Drive ".
            string drive = "Drive ";
            if (personal.Length > 0)
            {
                char first = personal[0];
                drive += first.ToString().ToUpper(CultureInfo.InvariantCulture);
            }

            // The Daltemex\Moxie parent is created before the deeper levels.
            // Directory.CreateDirectory would also create missing parents.
            string newFolder = personal + "\\Daltemex\\Moxie";
            if (createFolders && (Directory.Exists(newFolder) == false))
            {
                Directory.CreateDirectory(newFolder);
            }

            personal += "\\Daltemex\\Moxie\\" + drive;

            // Get drive of the path to the executable being used..
            string folder = assembly.Location;
            // StripFileName keeps everything up to the last backslash. Removing up to and
            // including the first colon then drops the drive, so "E:\Apps\Svc\svc.exe" becomes
            // "E:\Apps\Svc\" and then "\Apps\Svc\". If Location is empty, both steps leave an
            // empty string: StripFileName returns "" and IndexOf gives -1, so Remove(0, 0) changes
            // nothing.
            folder = CommonMethods.StripFileName(folder);
            folder = folder.Remove(0, folder.IndexOf(':') + 1);
            personal += folder;

            if (personal.EndsWith("\\", StringComparison.OrdinalIgnoreCase) == false)
            {
                personal += "\\";
            }

            if (createFolders && (Directory.Exists(personal) == false))
            {
                Directory.CreateDirectory(personal);
            }

            // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the
            // text before the first comma is the simple assembly name.
            string processName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));
            personal = personal + processName + "\\";
            if (createFolders && (Directory.Exists(personal) == false))
            {
                Directory.CreateDirectory(personal);
            }

            return personal;
        }

        /// <summary>
        /// Makes sure directory exists.
        /// </summary>
        /// <param name="folderLocation">The folder location.</param>
        /// <returns>true if successful; false otherwise.</returns>
        /// <exception cref="System.ArgumentException">folderLocation is required</exception>
        public static bool MakeSureDirectoryExists(string folderLocation)
        {
            // Returns true at once when the folder already exists. Otherwise it returns whether
            // creation succeeded, giving false for access, I/O and unsupported-path errors; other
            // exceptions from CreateDirectory, such as ArgumentException for invalid characters,
            // still propagate.
            if (string.IsNullOrEmpty(folderLocation))
            {
                throw new ArgumentException("folderLocation is required");
            }

            bool isOk = false;
            if (Directory.Exists(folderLocation) == false)
            {
                try
                {
                    Directory.CreateDirectory(folderLocation);
                    isOk = true;
                }
                catch (UnauthorizedAccessException)
                {
                    isOk = false;
                }
                catch (IOException)
                {
                    isOk = false;
                }
                catch (NotSupportedException)
                {
                    isOk = false;
                }
            }
            else
            {
                return true;
            }

            return isOk;
        }

        /// <summary>
        /// Moves the file on hard disk.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">
        /// sourcefileName is not defined
        /// or
        /// targetFilename is not defined
        /// </exception>
        public static bool MoveFileOnHardDisk(string sourceFileName, string targetFileName)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentException("sourcefileName is not defined");
            }

            if (string.IsNullOrEmpty(targetFileName))
            {
                throw new ArgumentException("targetFilename is not defined");
            }

            // is the directory portion of the destination file name in fact a directory?
            string folder = System.IO.Path.GetDirectoryName(targetFileName);
            // The result of MakeSureDirectoryExists is not checked. If the folder could not be
            // created, File.Move below fails and the method returns false.
            if (!Directory.Exists(folder))
            {
                // ..then we need to create it as Move does not do this.
                MakeSureDirectoryExists(folder);
            }

            // File.Move throws when the destination exists, so an existing target is removed
            // first. If that deletion fails, the move fails and false is returned.
            if (File.Exists(targetFileName))
            {
                CommonMethods.TryDeleteFile(targetFileName);
            }

            // Any failure of the move, whatever its type, turns into false rather than an
            // exception.
            try
            {
                File.Move(sourceFileName, targetFileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the content log file by GUID from the client cache folder.
        /// </summary>
        /// <param name="rootFolderPath">The content log folder.</param>
        /// <param name="contentLogs">The list of GUIDs.</param>
        /// <exception cref="System.ArgumentNullException">contentLogs</exception>
        public static void RemoveContentLogFilesByGuids(string rootFolderPath, List<string> contentLogs)
        {
            if (contentLogs == null)
            {
                throw new ArgumentNullException("contentLogs");
            }

            if (string.IsNullOrEmpty(rootFolderPath))
            {
                throw new ArgumentNullException("rootFolderPath");
            }

            if (contentLogs.Count == 0)
            {
                return;
            }

            var dirInfo = new DirectoryInfo(rootFolderPath);
            // Only names starting with "$" are searched, in all subfolders, so unprefixed
            // "<guid>.contentlog" files are never touched here.
            string pattern = "$*";
            if (dirInfo != null)
            {
                var contentLogFiles = dirInfo.EnumerateFiles(pattern, SearchOption.AllDirectories);

                string contentLogId;
                foreach (var contentLogFile in contentLogFiles)
                {
                    // Stops scanning as soon as every requested id has been matched, rather than
                    // walking the rest of the tree.
                    if (contentLogs.Count == 0)
                    {
                        break;
                    }

                    if (contentLogFile.Name.EndsWith(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        // The id is the text between the leading "$" and the first ".contentlog",
                        // so "$abc.contentlog" gives "abc". The List lookup is case-sensitive, so
                        // the ids must be written the way the file names are; Guid.ToString()
                        // produces lowercase hyphenated text.
                        contentLogId = contentLogFile.Name.Substring(1, contentLogFile.Name.IndexOf(CommonMethods.ContentLogExtension, StringComparison.OrdinalIgnoreCase) - 1);
                        if (contentLogs.Contains(contentLogId))
                        {
                            contentLogs.Remove(contentLogId);
                            TryDeleteFile(contentLogFile.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single id in a new list for RemoveContentLogFilesByGuids. Because the list is
        /// local, the caller never sees which ids were matched.
        /// </summary>
        public static void RemoveContentLogFromFileSystem(string rootPath, string guid)
        {
            var logs = new List<string>();
            logs.Add(guid);
            RemoveContentLogFilesByGuids(rootPath, logs);
        }

        /// <summary>
        /// Renames the content log file on hard disk.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="logId">The log identifier.</param>
        /// <param name="existingPreamble">The existing preamble.</param>
        /// <param name="newPreamble">The new preamble.</param>
        /// <returns>
        /// false if an exception occurs, true if it succeeds
        /// </returns>
        /// <exception cref="System.ArgumentException">folderPath is not defined
        /// or
        /// log Id must not be empty</exception>
        public static bool RenameContentLogFileOnHardDisk(string fileName, Guid logId, string existingPreamble, string newPreamble)
        {
            // Overload for callers that do not need the resulting path; it discards the out value.
            string path = string.Empty;
            return RenameContentLogFileOnHardDisk(fileName, logId, existingPreamble, newPreamble, out path);
        }

        public static bool RenameContentLogFileOnHardDisk(string fileName, Guid logId, string existingPreamble, string newPreamble, out string path)
        {
            // Set before any check so the out value is always assigned. It stays equal to fileName
            // on every failure and changes to the new file's path only on success.
            path = fileName;
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("folderPath is not defined");
            }

            if (logId == Guid.Empty)
            {
                throw new ArgumentException("log Id must not be empty");
            }

            // Only the folder of fileName is used. Both the old and the new names are rebuilt as
            // preamble + logId + ".contentlog" in that folder. For example, an existing preamble
            // "" and a new preamble "$" rename "D:\x\<guid>.contentlog" to
            // "D:\x\$<guid>.contentlog".
            var folderPath = Path.GetDirectoryName(fileName);

            if (Directory.Exists(folderPath) == false)
            {
                return false;
            }

            string existingFile = AddLastSlash(folderPath) + existingPreamble + logId.ToString() + CommonMethods.ContentLogExtension;

            // A missing source file returns false without touching the target. A missing folder
            // has already returned false above.
            if (File.Exists(existingFile))
            {
                string otherFile = AddLastSlash(folderPath) + newPreamble + logId.ToString() + CommonMethods.ContentLogExtension;
                // File.Move does not overwrite, so an existing target is removed first. If it
                // cannot be removed, the move throws and false is returned.
                if (File.Exists(otherFile))
                {
                    TryDeleteFile(otherFile);
                }

                try
                {
                    File.Move(existingFile, otherFile);
                    path = otherFile;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends nothing unless a pipe server exists and has at least one connected client. The
        /// message key is the enum's integer value, and the number is sent as invariant-culture
        /// text.
        /// </summary>
        public static void SendStatusInformationToMonitor(NamedPipesServer serviceNamedPipeServer, ServerPipeMessage messageType, int value)
        {
            if (serviceNamedPipeServer != null && serviceNamedPipeServer.HasConnectedClients)
            {
                serviceNamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)messageType, Value = value.ToString(CultureInfo.InvariantCulture) });
            }
        }

        public static void SendStatusToMonitorApplication(NamedPipesServer serviceNamedPipeServer, IPCMessageData message)
        {
            if (serviceNamedPipeServer != null && message != null && serviceNamedPipeServer.HasConnectedClients)
            {
                // Changes the caller's message object in place by prefixing the local time and
                // three spaces. Sending the same object twice therefore stacks two timestamps.
                message.Value = string.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, message.Value);
                serviceNamedPipeServer.SendMessageToClient(message);
            }
        }

        /// <summary>
        /// Never throws for bad input. Null, malformed and overflowing text are traced as errors
        /// and give Guid.Empty, which callers such as GetListOfContainersOnTheFileSystem treat as
        /// "not a GUID". A string that really is the all-zero GUID looks the same as a failure.
        /// </summary>
        public static Guid StringToGuid(string value)
        {
            //Create a new Guid using the string argument.
            try
            {
                return new Guid(value);
            }
            catch (ArgumentNullException exception)
            {
                _TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, "Guid is null {0} Error: {1}", value, exception.Message));
            }
            catch (FormatException exception)
            {
                _TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, "Guid is not a valid format {0} Error: {1}", value, exception.Message));
            }
            catch (OverflowException exception)
            {
                _TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, "Guid conversion overflow {0} Error: {1}", value, exception.Message));
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Returns every segment before the last backslash, each followed by a backslash, so
        /// "C:\a\b.txt" gives "C:\a\" and "C:\a\" gives "C:\a\" again. A name with no backslash
        /// gives an empty string.
        /// </summary>
        public static string StripFileName(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            const char separator = '\\';
            var parts = source.Split(new[] { separator });
            if (parts == null)
            {
                return "C:\\";
            }

            if (parts.Length == 0)
            {
                return "C:\\";
            }

            string returnValue = string.Empty;
            for (int iCount = 0; iCount < parts.Length - 1; iCount++)
            {
                returnValue = returnValue + parts[iCount] + "\\";
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted. An empty path, a missing file
        /// or a failed delete gives false. Failures are written to trace and, through
        /// UpdateEventLog, to the event log, but never thrown.
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                        return true;
                    }
                    catch (ArgumentException exception)
                    {
                        var error = string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDelete, path, exception.Message);
                        CommonMethods.UpdateEventLog(EventLogEntryType.Warning, error, EventLogArea.Other);
                        Trace.WriteLine(error);
                    }                    
                    catch (IOException exception)
                    {
                        var error = string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, path, exception.Message);
                        Trace.WriteLine(error);
                        CommonMethods.UpdateEventLog(EventLogEntryType.Warning, error, EventLogArea.IO);
                    }
                    catch (UnauthorizedAccessException exception)
                    {
                        var error = string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, path, exception.Message);
                        Trace.WriteLine(error);
                        CommonMethods.UpdateEventLog(EventLogEntryType.Warning, error, EventLogArea.Other);
                    }
                    catch (Exception exception)
                    {
                        var error = string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, path, exception.Message);
                        Trace.WriteLine(error);
                        CommonMethods.UpdateEventLog(EventLogEntryType.Error, error, EventLogArea.Config);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries the delete folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public static void TryDeleteFolder(string folder)
        {
            if (!string.IsNullOrEmpty(folder))
            {
                if (Directory.Exists(folder))
                {
                    try
                    {
                        Directory.Delete(folder);
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (ArgumentException exception)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFolder, folder, exception.Message));
                    }
                    catch (IOException exception)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, folder, exception.Message));
                    }
                    catch (UnauthorizedAccessException exception)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, folder, exception.Message));
                    }
                    catch (Exception exception)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonTryDeleteFail, folder, exception.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new GZip compressor service on each call and passes its result, file names and
        /// errors straight through.
        /// </summary>
        public static bool TryQueryContainerFileContents(string sourceFileName, out string[] fileNames, out string[] errors)
        {
            IFileCompressorService fileCompressorService = new GZipFileCompressorService();
            return fileCompressorService.TryQueryContents(sourceFileName, out fileNames, out errors);
        }

        /// <summary>
        /// Writes to the event log under the service's friendly name and then to the trace source,
        /// returning true. If the writer throws one of the three caught types, only an error trace
        /// is written and false is returned; other exception types propagate to the caller.
        /// </summary>
        public static bool UpdateEventLog(EventLogEntryType eventLogEntryType, string message, EventLogArea area)
        {
            try
            {
                CommonMethods._moxieEventLogWriter.Write(Daltemex.ClientLoggingAgent.Properties.Resources.ServiceFriendlyName, message, eventLogEntryType, area);
                CommonMethods._TraceSource.TraceData(TraceEventType.Information, 0, message);
                return true;
            }
            catch (ArgumentException exception)
            {
                CommonMethods._TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonEventLogFailed, message, exception.Message));
            }
            catch (InvalidOperationException exception)
            {
                CommonMethods._TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonEventLogFailed, message, exception.Message));
            }
            catch (Win32Exception exception)
            {
                CommonMethods._TraceSource.TraceData(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, Properties.Resources.CommonEventLogFailed, message, exception.Message));
            }

            return false;
        }

        /// <summary>
        /// Null and whitespace paths throw. Every other failure returns false with errors whose
        /// first entry describes the step that failed. On success, errors is null rather than an
        /// empty array.
        /// </summary>
        public static bool TryReadContentLogFile(string filePath, out IContentLog contentLog, out string[] errors)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Empty or whitespace.", filePath);
            }

            try
            {
                var fileInfo = new FileInfo(filePath);
                // A missing file is reported through errors, not by an exception.
                if (!fileInfo.Exists)
                {
                    contentLog = null;
                    var error = string.Format(CultureInfo.InvariantCulture, "Content log file '{0}' was not found.", filePath);
                    errors = new[] { error };
                    return false;
                }

                // Parse the file contents..
                var xmlParseStopwatch = new Stopwatch();
                xmlParseStopwatch.Start();
                XDocument sourceDocument = null;
                try
                {
                    // Any parse failure returns two errors: a description that includes the path,
                    // then the parser's own message.
                    sourceDocument = XDocument.Load(filePath);
                }
                catch (Exception ex)
                {
                    contentLog = null;
                    var error = string.Format(CultureInfo.InvariantCulture, "XML from content log file '{0}' could not be parsed.", filePath);
                    errors = new[] { error, ex.Message };
                    return false;
                }

                xmlParseStopwatch.Stop();

                // Deserialize..
                var deserializeStopwatch = new Stopwatch();
                deserializeStopwatch.Start();
                ContentLog outputContentLog = null;

                // The serializer service is built per call with only the content log serializer
                // registered.
                ISerializerService serializer = new SerializerService(new ISerializer[] { new ContentLogSerializer() });

                string[] deserializationErrors;
                bool deserializeResult = serializer.TryDeserialize(sourceDocument, out outputContentLog, out deserializationErrors);
                deserializeStopwatch.Stop();
                if (deserializeResult)
                {
                    contentLog = outputContentLog;
                    errors = null;
                    return true;
                }
                else
                {
                    contentLog = null;
                    var error = string.Format(CultureInfo.InvariantCulture, "Failed to deserialize content log file '{0}'.", filePath);
                    // The deserializer's own messages follow the leading description, in their
                    // original order.
                    errors = new[] { error }.Concat(deserializationErrors).ToArray();
                    return false;
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var error = string.Format(CultureInfo.InvariantCulture, "Failed to read content log file '{0}'.", filePath);
                errors = new[] { error, ex.Message };
                contentLog = null;
                return false;
            }
        }

        #endregion
    }
}
