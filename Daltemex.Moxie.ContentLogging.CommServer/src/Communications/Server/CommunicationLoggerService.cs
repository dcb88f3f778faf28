using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;

using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.CommServer.Processors;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Storage.FileSystem;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.ContentLogging.CommServer.Properties;

namespace Daltemex.Moxie.ContentLogging.Communications.Server
{
    /// <summary>
    /// Represents WCF Service that will be used to receive status request, provide status and 
    /// receive log container uploaded by client
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CommunicationLoggerService : ICommunicationLoggerServer
    {
        private const string EP3 = "EP3_PLACEHOLDER";
        private const string EP1 = "EP1_PLACEHOLDER";
        private const string EP4 = "EP4_PLACEHOLDER";
        private const string EP2 = "EP2_PLACEHOLDER";

        private string _DefaultFileStoragePath;
        private string _DefaultStatusFileName;

        /// <summary>
        /// returns and sets logservercommunication configuration information
        /// </summary>
        public ILogServerCommunicationConfiguration LogServerConfig { get; set; }

        
        private IStorageSpaceWatcherService _AvailableSpaceMonitorService;
        private bool _TraceStatus = false;
        private readonly object _LockObject = new object();
        private string _clientData = string.Empty;

        
        /// <summary>
        /// This is the constructor of the Communication logger service, 
        /// It accepts instance of a AvailableSpaceMonitorService and reads the TraceCommunicationStatus application setting
        /// </summary>
        /// <param name="availableSpaceMonitorService"></param>
        public CommunicationLoggerService(IStorageSpaceWatcherService availableSpaceMonitorService)
        {
            if (availableSpaceMonitorService == null) throw new ArgumentNullException("availableSpaceMonitorService");

            _AvailableSpaceMonitorService = availableSpaceMonitorService;

            try
            {
                System.Configuration.Configuration appConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                if (appConfig != null)
                {

                    var settings = appConfig.AppSettings.Settings;
                    if (settings != null && settings.AllKeys.Contains("TraceCommunicationStatus"))
                        {
                            var value = System.Configuration.ConfigurationManager.AppSettings["TraceCommunicationStatus"];
                            bool tryBool;
                            if (bool.TryParse(value, out tryBool)) _TraceStatus = tryBool;
                        }
                }
            }
            catch (Exception)
            { }
            

        }

        /// <summary>
        /// This property returns the Path where all uploaded container files are stored. 
        /// </summary>
        public string FileStoragePath
        {
            get
            {
                if (CommunicationServiceCacheConfigHolder.CacheConfig != null)
                    return CommunicationServiceCacheConfigHolder.CacheConfig.CacheLocation;

                return _DefaultFileStoragePath;
            }
        }

        /// <summary>
        /// Returns the Status file name that will be provided to Status Request.
        /// </summary>
        public string StatusFileName
        {
            get
            {
                if (CommunicationServiceCacheConfigHolder.StatusFileName != null)
                    return CommunicationServiceCacheConfigHolder.StatusFileName;

                return _DefaultStatusFileName;
            }
        }

        /// <summary>
        /// Gets/Sets the singleton instance of AvailableSpaceMonitorService, value can't be null. 
        /// In case of Set, value can't be null
        /// </summary>
        public IStorageSpaceWatcherService SpaceMonitor
        {
            get { return _AvailableSpaceMonitorService; }
            set
            {
                if (value == null) throw new InvalidOperationException("space monitor value can't be null");
                _AvailableSpaceMonitorService = value;
            }
        }

        /// <summary>
        /// deprecated
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileContents"></param>
        public void UploadContainer(string fileName, Stream fileContents)
        {
            UploadContainerSecure(fileName, fileContents, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// This method is implementation of ICommunicationLoggerServer.UploadContainerSecure
        /// If the passphrase is valid the uploaded container is saved to the file storage,
        /// otherwise a fault is returned to the caller.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileContents"></param>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientId"></param>
        /// <param name="passphrase"></param>
        public void UploadContainerSecure(string fileName, Stream fileContents, string forest, string domain, string clientId, string passphrase)
        {
            if (PassphraseIsValid(forest, domain, clientId, passphrase))
            {
                UploadContainerFileInternal(fileName, fileContents);
            }
            else
            {
                LogServerFault fault = new LogServerFault { Message = "Invalid Passphrase" };
                HandleFaultOnRequest(fault, HttpStatusCode.InternalServerError);
                EventLog.WriteEntry("Daltemex Log Service", "Invalid Passphrase for " + clientId);
            }
        }

        /// <summary>
        /// Test if the passphrase is valid
        /// </summary>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientId"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        private bool PassphraseIsValid(string forest, string domain, string clientId, string passphrase)
        {
            //an empty passphrase is accepted only when no client certificate is configured, since then there is nothing to validate against
            if (string.IsNullOrEmpty(passphrase))
                return LogServerConfig == null || string.IsNullOrEmpty(LogServerConfig.ClientCertificate);

            var decryptedPassphrase = DecryptPassphrase(passphrase);
            var parts = decryptedPassphrase.Split(',');
            if (parts.Length > 3)
            {
                //the first part is the signature
                var signature = DecryptData(LogServerConfig.ClientCertificate);
                signature = signature.Substring(0, signature.LastIndexOf(" [", StringComparison.OrdinalIgnoreCase));
                if (!parts[0].Equals(signature,  StringComparison.Ordinal)) return false;

                // the second part is the forest
                if (!parts[1].Equals(forest, StringComparison.OrdinalIgnoreCase)) return false;

                // the third part is the domain
                if (!parts[2].Equals(domain, StringComparison.OrdinalIgnoreCase)) return false;

                // the fourth part is the clientId
                if (!parts[3].Equals(clientId, StringComparison.OrdinalIgnoreCase)) return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// This is the implementation of the ICommunicationLoggerServer.GetStatus
        /// Returns the status file stored for the client identified by forest, domain and client identifier.
        /// </summary>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientIdentifier"></param>
        /// <returns></returns>
        public Stream GetStatus(string forest, string domain, string clientIdentifier)
        {
            EnsureRequesterInfoTracking("GetStatus");
            return GetStatusSecure(forest, domain, clientIdentifier, string.Empty);
        }

        /// <summary>
        /// This is the implementation of the ICommunicationLoggerServer.GetStatusSecure
        /// If the passphrase is valid, returns the status file stored for the client identified by forest, domain and client identifier.
        /// </summary>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientIdentifier"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        public Stream GetStatusSecure(string forest, string domain, string clientIdentifier, string passphrase)
        {
            if (PassphraseIsValid(forest, domain, clientIdentifier, passphrase))
            {
                EnsureRequesterInfoTracking("GetStatusSecure");
                return GetStatusInternal(forest, domain, clientIdentifier);
            }

            LogServerFault fault = new LogServerFault { Message = "Invalid Passphrase" };
            HandleFaultOnRequest(fault, HttpStatusCode.InternalServerError);

            EventLog.WriteEntry("Daltemex Log Service", "Invalid Passphrase");
            return null;

        }

        /// <summary>
        /// Delete Status
        /// </summary>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientIdentifier"></param>
        public void DeleteStatus(string forest, string domain, string clientIdentifier)
        {
            DeleteStatusSecure(forest, domain, clientIdentifier, string.Empty);
        }

        /// <summary>
        /// Delete Status secure
        /// </summary>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientIdentifier"></param>
        /// <param name="passphrase"></param>
        public void DeleteStatusSecure(string forest, string domain, string clientIdentifier, string passphrase)
        {
            if (PassphraseIsValid(forest, domain, clientIdentifier, passphrase))
            {
                DeleteStatusInternal(forest, domain, clientIdentifier, passphrase);
            }
            else
            {
                LogServerFault fault = new LogServerFault { Message = "Invalid Passphrase" };
                HandleFaultOnRequest(fault, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Uploads the status request file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileContents"></param>
        public void UploadStatusRequest(string fileName, Stream fileContents)
        {
            UploadStatusRequestSecure(fileName, fileContents, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Uploads the status request file after validating the passphrase
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileContents"></param>
        /// <param name="forest"></param>
        /// <param name="domain"></param>
        /// <param name="clientIdentifier"></param>
        /// <param name="passphrase"></param>
        public void UploadStatusRequestSecure(string fileName, Stream fileContents, string forest, string domain, string clientIdentifier, string passphrase)
        {
            if (PassphraseIsValid(forest, domain, clientIdentifier, passphrase))
            {
                SaveStatusRequestFileInternal(fileName, fileContents);
            }
            else
            {
                LogServerFault fault = new LogServerFault { Message = "Invalid Passphrase" };
                HandleFaultOnRequest(fault, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns true or false if the computer can accept CLA request or not
        /// If there is no space available to store Files, Service will return false. 
        /// It also return the instance of LogServerFault with the explanation why it can't accept the Request
        /// </summary>
        /// <param name="reasonFault"></param>
        /// <returns></returns>
        private bool CanAcceptCLARequests(out LogServerFault reasonFault)
        {
            bool retVal = false;
            reasonFault = null;
            if (_AvailableSpaceMonitorService != null)
            {
                retVal = _AvailableSpaceMonitorService.IsSpaceAvailable;
            }

            if (!retVal)
            {
                reasonFault = new LogServerFault();
                reasonFault.Message = Resources.MinimumPercentAvailableDiskMessage;
            }

            return retVal;
        }

        /// <summary>
        /// Generic method for Setting Fault and thowing exception with StatusCode
        /// </summary>
        /// <param name="fault"></param>
        /// <param name="statusCode"></param>
        private static void HandleFaultOnRequest(LogServerFault fault, HttpStatusCode statusCode)
        {
            throw new WebFaultException<LogServerFault>(fault, statusCode);
        }

        private void SaveStatusRequestFileInternal(string fileName, Stream fileContents)
        {
            lock (_LockObject)
            {
                LogServerFault retVal = null;
                try
                {
                    var saverOperation = new StatusRequestStreamSaver(FileStoragePath, fileName, fileContents);
                    if (!saverOperation.DoSaveOperation())
                    {
                        retVal = new LogServerFault() { Message = Resources.FileSaveFailedMessage };
                        HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);
                    }

                    if (_TraceStatus)
                        CommunicationsTraces.CommunicationTrace.TraceInformation("Service: Received file {0} with {1} bytes", fileName, saverOperation.TotalBytesRead);
                }
                catch (Exception exception)
                {
                    if (retVal == null) retVal = new LogServerFault() { Message = exception.Message };
                    HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);

                    if (exception is OutOfMemoryException)
                    {
                        // An OutOfMemory condition is rethrown to ensure the 
                        // the process does not get trapped in leaky state.
                        throw;
                    }
                }
            }
        }

        private void UploadContainerFileInternal(string fileName, Stream fileContents)
        {
            FileStreamSaver saverOperation = null;
            string containerTimeStamp = null;
            lock (_LockObject)
            {
                LogServerFault retVal = null;
                if (!CanAcceptCLARequests(out retVal))
                    HandleFaultOnRequest(retVal, HttpStatusCode.ServiceUnavailable);

                try
                {
                    var fileStoragePath = GetFileStoragePath(fileName);
                  
                    FileStatusManager.MarkFileAsWritting(fileName, out containerTimeStamp);

                    //call FileStreamSaver
                    saverOperation = new FileStreamSaver(fileStoragePath, containerTimeStamp, fileContents);
                    if (!saverOperation.DoSaveOperation())
                    {
                        retVal = new LogServerFault() { Message = Resources.FileSaveFailedMessage };
                        HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);
                    }

                    FileStatusManager.MarkFileAsFinal(fileStoragePath, containerTimeStamp, true);

                    //call IncreaseNumberOfUploadedContainers
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.NumberOfUploadedContainers, 1);

                    if (_TraceStatus)
                        CommunicationsTraces.CommunicationTrace.TraceInformation("Service: Received file {0} with {1} bytes", fileName, saverOperation.TotalBytesRead);
                }
                catch (Exception exception)
                {
                    if (retVal == null) retVal = new LogServerFault() { Message = exception.Message };
                    HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);

                    if (exception is OutOfMemoryException)
                    {
                        // An OutOfMemory condition is rethrown to ensure the 
                        // the process does not get trapped in leaky state.
                        throw;
                    }
                }
            }
        }

        private string GetFileStoragePath(string fileName)
        {
            string effectiveFileStoragePath = null;
            string forest;
            string remoteComputerName; 
            string toRoperation; 
            string processOwner; 
            string[] pids;

            ActiveDirectoryFileNameConverter converter = new ActiveDirectoryFileNameConverter();
            if (converter.TryDeconvert(fileName.Substring(fileName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1), out forest, out remoteComputerName, out toRoperation, out processOwner, out pids))
            {
                var now = DateTime.UtcNow;
                int year = now.Year;
                int month = now.Month;
                int day = now.Day;
                int hour = now.Hour;
                int minute = now.Minute;
                int second = now.Second;

                var containerFolderStructure = "Containers";

                var candidateFolder = Path.Combine(FileStoragePath,
                    containerFolderStructure,
                    year.ToString(CultureInfo.InvariantCulture), 
                    month.ToString("D2", CultureInfo.InvariantCulture), 
                    day.ToString("D2", CultureInfo.InvariantCulture), 
                    hour.ToString("D2", CultureInfo.InvariantCulture), 
                    minute.ToString("D2", CultureInfo.InvariantCulture),
                    second.ToString("D2", CultureInfo.InvariantCulture));

                if (EnsureStorageFolder(candidateFolder))
                {
                    effectiveFileStoragePath = candidateFolder;
                }

            }

            return effectiveFileStoragePath ?? FileStoragePath;
        }

        private static bool EnsureStorageFolder(string path)
        {
            var retVal = false;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                retVal = true;
            }
            catch (ArgumentException)
            {
                retVal = false;
            }
            catch (NotSupportedException)
            {
                retVal = false;
            }
            catch (PathTooLongException)
            {
                retVal = false;
            }
            catch (UnauthorizedAccessException)
            {
                retVal = false;
            }
            catch (DirectoryNotFoundException)
            {
                retVal = false;
            }
            catch (IOException)
            {
                retVal = false;
            }

            return retVal;
        }

        private void EnsureRequesterInfoTracking(string serviceOpName)
        {
            if (_TraceStatus)
            {
                lock (_LockObject)
                {
                    var oc = OperationContext.Current;
                    var wc = WebOperationContext.Current;
                    var processor = new RequesterInfoProcessor();
                    processor.ExtractInfoAboutRequester(oc, wc, serviceOpName);
                }
            }
        }

        private static SecureString ToSecureStringInternal(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return new SecureString();

            var secureString = new SecureString();
            foreach (var chr in source.ToCharArray())
            {
                secureString.AppendChar(chr);
            }
            return secureString;
        }

        private Stream GetStatusInternal(string forest, string domain, string clientIdentifier)
        {
            LogServerFault retVal = null;
            Stream result = null;
            lock (_LockObject)
            {
                try
                {
                    var processor = new GetStatusProcessor(FileStoragePath, StatusFileName);
                    result = processor.LocateStatusFileForClient(forest, domain, clientIdentifier);
                }
                catch (Exception exception)
                {
                    if (retVal == null) retVal = new LogServerFault() { Message = exception.Message };
                    HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);

                    if (exception is OutOfMemoryException)
                    {
                        // An OutOfMemory condition is rethrown to ensure the 
                        // the process does not get trapped in leaky state.
                        throw;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Convert a decode base 64 string to UTF8 plain text
        /// </summary>
        /// <param name="base64EncodedData"></param>
        /// <returns></returns>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

       
        private void DeleteStatusInternal(string forest, string domain, string clientIdentifier, string passphrase)
        {
            LogServerFault retVal = null;
            lock (_LockObject)
            {
                try
                {
                    var processor = new GetStatusProcessor(FileStoragePath, StatusFileName);
                    processor.DeleteStatusFileForClient(forest, domain, clientIdentifier);
                }
                catch (Exception exception)
                {
                    if (retVal == null) retVal = new LogServerFault() { Message = exception.Message };
                    HandleFaultOnRequest(retVal, HttpStatusCode.InternalServerError);

                    if (exception is OutOfMemoryException)
                    {
                        // An OutOfMemory condition is rethrown to ensure the 
                        // the process does not get trapped in leaky state.
                        throw;
                    }
                }
            }
        }

        private string DecryptPassphrase(string text)
        {
            var cipherText = ToSecureStringInternal(Base64Decode(text));
            var passPhrase = ToSecureStringInternal(string.Format(@"{0}{1}{2}{3}", EP2, EP3, EP1, EP4));
            try
            {
                var retVal = Daltemex.Common.Secure.DecryptSecure(cipherText, passPhrase);
                return retVal;
            }
            finally
            {
                passPhrase.Dispose();
                cipherText.Dispose();
            }
        }

        private string DecryptData(string text)
        {
            var cipherText = ToSecureStringInternal(text);
            var passPhrase = ToSecureStringInternal(string.Format(@"{0}{1}{2}{3}", EP2, EP3, EP1, EP4));
            try
            {
                return Daltemex.Common.Secure.DecryptSecure(cipherText, passPhrase);
            }
            finally
            {
                passPhrase.Dispose();
                cipherText.Dispose();
            }
        }
    }
}
