using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using Daltemex.Moxie.ContentLogging.Status;

namespace Daltemex.Moxie.ContentLogging.Packaging
{
    /// <summary>
    /// Finds *.contentlog files anywhere under the root directory and turns them into records of a
    /// requested status. It only works between StartService and StopService.
    /// </summary>
    public class ContentLogFileSystemRepositoryService : IClaRepositoryService
    {
        private static readonly TraceSource _TraceSource = new TraceSource( "Daltemex ContentLogFileSystemRepositoryService" );

        private const string _ExpectedExtension = "*.contentlog";

        private readonly string _RootDirectory;
        private  bool _CanRun;

        private readonly IContentLogFileStatusManager _ContentLogFileStatusManager;

        public ContentLogFileSystemRepositoryService(string rootDirectory, IContentLogFileStatusManager statusManager)
        {
            if (rootDirectory == null)
            {
                throw new ArgumentNullException("rootDirectory");
            }

            if(string.IsNullOrWhiteSpace(rootDirectory))
            {
                throw new ArgumentException("rootDirectory string is empty or whitespace");
            }

            if (statusManager == null)
            {
                throw new ArgumentNullException("statusManager");
            }

            _RootDirectory = rootDirectory;

            // A failure to create the directory is ignored here. A missing directory shows up
            // later as a DirectoryNotFoundException during the search.
            if( !Directory.Exists( rootDirectory ) )
            {
                try
                {
                    Directory.CreateDirectory( rootDirectory );
                }

                catch( Exception )
                {
                }
                
            }

            _ContentLogFileStatusManager = statusManager;
        }

        /// <summary>
        /// Calling this a second time without StopService in between throws. Calling StopService
        /// while stopped does nothing.
        /// </summary>
        public void StartService()
        {
            if( _CanRun )
            {
                throw new ArgumentException("Repository service is already running");
            }

             _CanRun = true;

        }

        public void StopService()
        {
            if( _CanRun )
            {
                _CanRun = false;
            }
        }

        /// <summary>
        /// Returns false with a message when the service is not started, when count is 0 or less,
        /// when status is None, when the search fails, or when no valid records were found. It
        /// never returns an empty array.
        /// </summary>
        public bool TryGetNextLogs(int count, ContentLogStatus ofStatus, out ContentLogRecord[] logRecords, out string[] errors )
        {
            if(!_CanRun)
            {
                logRecords = null;

                errors = new[]{"Cannot perform this method as the start method has not being invoked."};

                return false;
            }

            if (count <= 0)
            {
                errors = new[] { "Cannot perform this method as the number of items to look for is not greater than 0. " };
                logRecords = null;
                return false;
            }

            if( ofStatus == ContentLogStatus.None )
            {
                errors = new[] {"Cannot perform this method as the contentLogStatus of logs to look for is invalid."};

                logRecords = null;

                return false;
            }

            string[] filesFound;
            string[] findErrors;

            var findSuccess = TryFindLogsOfStatus( count, ofStatus, out filesFound, out findErrors );

            if( !findSuccess )
            {
                logRecords = null;

                errors = findErrors;

                return false;
            }

            var generatedContentLogRecords = new List<ContentLogRecord>();

            if (filesFound!=null)
            {
              
                // create contentLog objects
                foreach (var fileFound in filesFound)
                {

                    Guid guid;

                    // parse and ensure that the guid is valid, this should help in cases where a file was added that does not have the correct extension and it has being added with no hassle
                    var success = _ContentLogFileStatusManager.TryGetItemGuid(fileFound, out guid);

                    // create content log record from file, and add it to list
                    if (success)
                    {
                        var fileInfo = new FileInfo(fileFound);

                        // Note that the creation date is in utc, and also that to get the status again , requires the guid-thus we have to make sure that the file like this-  always exist in the file system
                        DateTime createdDateTime = fileInfo.CreationTimeUtc;

                        // The status is taken from the request, not read again from the file,
                        // because the search has already filtered by it.
                        var status = ofStatus;

                        // Both counts start at 0, and the added time is the file's creation time
                        // in UTC.
                        generatedContentLogRecords.Add(new ContentLogRecord(guid, fileFound,status,createdDateTime, 0, 0));
                    }
                    else
                    {
                        var log = string.Format(CultureInfo.InvariantCulture, "trying to get status of invalid guid of '{0}', The file system traverser should not even have picked this up!.", fileFound);

                        _TraceSource.TraceData(TraceEventType.Error, 0, log);
                    }
                    
                }

            }

            // indicate to caller nothing was found instead of sending an empty array
            if( generatedContentLogRecords.Count == 0 )
            {
                logRecords = null;

                // Getting no records counts as a failure, so callers have to treat false as
                // covering both "nothing found" and real errors.
                errors = new[] {"The contentLogStatusRecords" };

                return false;
            }

            logRecords = generatedContentLogRecords.ToArray();

            errors = null;

            return true;

        }

        /// <summary>
        /// Collects up to count full paths of the matching files. An empty result comes back as
        /// null with a true return. Errors partway through still return the files found so far, but
        /// with false.
        /// </summary>
        private bool TryFindLogsOfStatus(int count, ContentLogStatus ofStatus, out string[] foundFiles, out string[] errors )
        {
            var foundFilesAsStrings = new List<string>();

            try
            {
                // If the stop command was given then it must be terminated as soon as possible ( the caller can take the remainder of the data i thiese cirumstances )
                // likewise if the object was deleted forcibly  not through a stop service as the directory to this service does not exist anymore - this could have been done through the ui for instance- then that must also be respected.

                if( count <= 0 )
                {
                    foundFiles = null;

                    errors = new[]{ string.Format( CultureInfo.InvariantCulture, "The number of files trying to find cannot be less than or equal to 0." ) };

                    return false;
                }

                var directoryinfo = new DirectoryInfo(_RootDirectory);

                // The files are enumerated lazily, so a stop request or a directory deleted during
                // the walk is noticed between files.
                foreach( var fileInfo in directoryinfo.EnumerateFiles( _ExpectedExtension, SearchOption.AllDirectories ) )
                {

                    // Names starting with "$" are temporary copies that share their log's guid.
                    // For new logs they are skipped so the temporary copy is not picked in place
                    // of the real log.
                    if (ofStatus == ContentLogStatus.NewContentLog && fileInfo.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                    {
                        // we could have made for a generic implementation or the get next log by providing a predicate or func which will be the second condition(what to compare the status with )but given it ia possibility
                        // GUID name could be set on the file name ,    temporary contentlogs would share the same guid as its corresponding contentlog, and the first newlog file found may just be the temporary contentlog not the contentlogypu actually
                        // need - continue to the next file

                        continue;
                    }


                    // When stopped partway through, this returns true with whatever was found so
                    // far, and errors is still set. Callers have to check errors even when the
                    // result is true.
                    if (!_CanRun)
                    {
                        if( foundFilesAsStrings.Count == 0 )
                        {
                            foundFiles = null;
                        }
                        else
                        {
                            foundFiles = foundFilesAsStrings.ToArray();
                        }

                        errors = new[] { "The stop procedure has being called, can no longer run" };

                       
                        return true;
                    }


                    // New logs are found by their file name only, without asking the status
                    // manager. Every other status is checked through QueryStatus, once per file.
                    if( ofStatus == ContentLogStatus.NewContentLog || _ContentLogFileStatusManager.QueryStatus( fileInfo.FullName ) == ofStatus )
                    {
                        var proceedToAdd = ofStatus != ContentLogStatus.NewContentLog;

                        if(ofStatus == ContentLogStatus.NewContentLog)
                        {
                            var tempFileName = string.Empty;

                            try
                            {
                                tempFileName = Path.GetFileNameWithoutExtension(fileInfo.FullName);

                                var assumedGuid = Guid.Empty;

                                // A file name that does not parse leaves the guid empty, and the
                                // file is then skipped.
                                Guid.TryParse(tempFileName, out assumedGuid);

                                proceedToAdd = assumedGuid != Guid.Empty;

                            }
                            catch (ArgumentException)
                            {
                                proceedToAdd = false;
                            }
                        }
                       
                        if(proceedToAdd)
                        {
                            foundFilesAsStrings.Add(fileInfo.FullName);
                        }
                       
                    }



                    // Checked after every file, so the search stops as soon as exactly count
                    // matches are found.
                    if (foundFilesAsStrings.Count == count)
                    {
                        foundFiles = foundFilesAsStrings.ToArray();
                        errors = null;
                        return true;
                    }

                    
                }

                if( foundFilesAsStrings.Count == 0 )
                {
                    foundFiles = null;
                    errors = null;
                    return true;

                }
                else
                {
                    foundFiles = foundFilesAsStrings.ToArray();
                    errors = null;
                    return true;
                }

                
            }
            catch( DirectoryNotFoundException ex )
            {
                if( foundFilesAsStrings.Count == 0 )
                {
                    foundFiles = null;
                }
                else
                {
                    foundFiles = foundFilesAsStrings.ToArray();
                }

                var log = string.Format( CultureInfo.InvariantCulture, "The internal file system traverser has encountered a Directory not found exception ,{0}", ex.ToString() );

                _TraceSource.TraceData(TraceEventType.Error, 0, log );

                errors=new [] {ex.ToString()};

                return false;

            }
            catch( System.Security.SecurityException ex )
            {
                if( foundFilesAsStrings.Count == 0)
                {
                    foundFiles = null;

                }
                else
                {
                    foundFiles = foundFilesAsStrings.ToArray();
                }

                var log = string.Format( CultureInfo.InvariantCulture, "The internal file system traverser has encountered a security exception,{0}", ex.ToString() );

                _TraceSource.TraceData(TraceEventType.Error, 0, log);

                errors = new[] { ex.ToString() };

                return false;

                
            }

            catch( Exception ex )
            {
                if( foundFilesAsStrings.Count == 0 )
                {
                    foundFiles = null;
                }
                else
                {
                    foundFiles = foundFilesAsStrings.ToArray();
                }

                var log = string.Format( CultureInfo.InvariantCulture, "The internal file system traverser has encountered a general exception ,{0}", ex.ToString() );

                _TraceSource.TraceData(TraceEventType.Error, 0, log);

                errors = new[] { ex.ToString() };

                return false;
            }
           
        }
    }
}
