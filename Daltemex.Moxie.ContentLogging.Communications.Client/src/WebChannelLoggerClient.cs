namespace Daltemex.Moxie.ContentLogging.Communications.Client
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Net.Security;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Threading;

    using Daltemex.Common;
    using Daltemex.Moxie.ContentLogging.Communications.Common;
    using Daltemex.Moxie.ContentLogging.IO;
    using Daltemex.Moxie.ContentLogging.Storage.FileSystem;

    /// <summary>
    /// Represents CommunicationLogger client
    /// </summary>
    public sealed class WebChannelLoggerClient : ICommunicationLoggerClient
    {
        /// <summary>
        /// max buffer size
        /// </summary>
        private const int MaxReadBufferSize = 65000; 

        /// <summary>
        /// obfuscate to hide
        /// </summary>
        private const string EP2 = "KEY_PART_2_PLACEHOLDER";

        /// <summary>
        /// obfuscate to hide
        /// </summary>
        private const string EP4 = "KEY_PART_4_PLACEHOLDER";

        /// <summary>
        /// obfuscate to hide
        /// </summary>
        private const string EP3 = "KEY_PART_3_PLACEHOLDER";

        /// <summary>
        /// obfuscate to hide
        /// </summary>
        private const string EP1 = "KEY_PART_1_PLACEHOLDER";

        /// <summary>
        /// channel factory
        /// </summary>
        private WebChannelFactory<ICommunicationLoggerServer> _channelFactory;

        /// <summary>
        /// channel that is currently being used
        /// </summary>
        private ICommunicationLoggerServer _currentChannel;

        /// <summary>
        /// is disposed flag
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// cancelletion source
        /// </summary>
        private readonly CancellationTokenSource _TokenSource = new CancellationTokenSource();

        /// <summary>
        /// forest name
        /// </summary>
        private readonly string _forest;
        
        /// <summary>
        ///  domain name
        /// </summary>
        private readonly string _domain;
        
        /// <summary>
        ///  client identifier
        /// </summary>
        private readonly string _clientIdentifier;
        
        /// <summary>
        ///  password, plaintext when constructed, encrypted when 
        /// SetupData is executed in the body of the constructor
        /// </summary> 
        private string _passphrase;

        /// <summary>
        /// Certificate thumbprint
        /// </summary>
        private static string _thumbprint;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebChannelLoggerClient" /> class.
        /// </summary>
        /// <param name="factory">wcf channel factory</param>
        /// <param name="forest">forest name</param>
        /// <param name="domain">domain name</param>
        /// <param name="clientIdentifier">client identifier</param>
        /// <param name="passphrase">passphrase</param>
        public WebChannelLoggerClient(WebChannelFactory<ICommunicationLoggerServer> factory, string forest, string domain, string clientIdentifier, string passphrase)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            if (clientIdentifier == null)
            {
                throw new ArgumentNullException("clientIdentifier");
            }

            if (forest == null)
            {
                throw new ArgumentNullException("forest");
            }

            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            // Only clientIdentifier must be non-blank. An empty forest or domain is accepted and
            // ends up in the storage path and the encrypted payload.
            if (string.IsNullOrWhiteSpace(clientIdentifier) || string.IsNullOrEmpty(clientIdentifier))
            {
                throw new ArgumentException(" is empty or white spaces", "clientIdentifier");
            }

            _forest = forest;
            _domain = domain;
            _clientIdentifier = clientIdentifier;

            if (string.IsNullOrEmpty(_passphrase))
            {
                this.SetupData(passphrase);
            }

            // The factory is stored after the passphrase setup. If decryption throws there,
            // construction fails before any channel can be created.
            _channelFactory = factory;
        }

        /// <summary>
        /// intializes data
        /// </summary>
        /// <param name="passphrase"> password</param>
        private void SetupData(string passphrase)
        {   
            // An empty or null passphrase leaves _passphrase empty, so all calls use the
            // non-secure server operations.
            if (!string.IsNullOrEmpty(passphrase))
            {
                this.EncryptPassword(passphrase);
            }
        }

        /// <summary>
        /// Gets or sets file storage path.
        /// </summary>
        public string FileStoragePath { get; set; }

        /// <summary>
        /// Gets or sets file storage name.
        /// </summary>
        public string StatusFileName { get; set; }

        /// <summary>
        /// Releases the unmanaged resources used by the client and optionally releases the
        /// managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(bool) has no unmanaged work, so suppressing finalization only avoids a
            // needless finalizer pass.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// uploads file 
        /// </summary>
        /// <param name="filePath">physical file path</param>
        public void UploadContainer(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("empty or white spaces", "filePath");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadContainerFileInternal(filePath);
        }

        /// <summary>
        /// uploads file 
        /// </summary>
        /// <param name="filePath">physical file path</param>
        /// <param name="ct">cancellation token</param>
        public void UploadContainer(string filePath, CancellationToken ct)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("empty or white spaces", "filePath");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadContainerFileInternal(filePath, ct);
        }


        /// <summary>
        /// Upload container file to server
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        public void UploadContainer(string fileName, Stream sourceStream)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("empty or white spaces", "fileName");
            }

            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadContainerFileInternal(fileName, sourceStream);
        }

        /// <summary>
        /// Upload container file to server
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        /// <param name="ct">cancellation token</param>

        public void UploadContainer(string fileName, Stream sourceStream, CancellationToken ct)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("empty or white spaces", "fileName");
            }

            if (sourceStream == null)
            { 
                throw new ArgumentNullException("sourceStream");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadContainerFileInternal(fileName, sourceStream);
        }

        /// <summary>
        /// get the current status file from the service
        /// </summary>
        /// <param name="filePath">physical file path</param>
        public void GetStatus(out string filePath)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            // filePath is the saved status file, or an empty string if the fetch or save failed.
            filePath = this.GetStatusFileInternal();
        }

        /// <summary>
        /// deletes the status file from the server
        /// </summary>
        public void DeleteStatus()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.DeleteStatusFileInternal();
        }


        /// <summary>
        /// uploads status file 
        /// </summary>
        /// <param name="filePath">physical file path</param>
        public void UploadStatusRequest(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadStatusRequestInternal(filePath);
        }

        /// <summary>
        /// uploads status file 
        /// </summary>
        /// <param name="filePath">physical file path</param>
        /// <param name="ct">cancellation token</param>
        public void UploadStatusRequest(string filePath, CancellationToken ct)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("empty or white spaces", "filePath");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadStatusRequestFileInternal(filePath, ct);
        }

        /// <summary>
        /// Upload status request file to server
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        public void UploadStatusRequest(string fileName, Stream sourceStream)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("empty or white spaces", "fileName");
            }

            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            // No token is supplied, so the instance's own source is used. That source is disposed
            // when the instance is disposed.
            this.UploadStatusRequestFileInternal(fileName, sourceStream, _TokenSource.Token);
        }

        /// <summary>
        /// Upload status request file to server
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        /// <param name="ct">cancellation token</param>
        public void UploadStatusRequest(string fileName, Stream sourceStream, CancellationToken ct)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("empty or white spaces", "fileName");
            }
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }
            if (_isDisposed)
            {
                throw new ObjectDisposedException("object instance was disposed");
            }

            this.UploadStatusRequestFileInternal(fileName, sourceStream, ct);
        }

        /// <summary>
        /// uploads status file in internal operation
        /// </summary>
        /// <param name="filePath">physical file path</param>
        private void UploadStatusRequestInternal(string filePath)
        {
            // No token is supplied, so the instance's own source is used. That source is disposed
            // when the instance is disposed.
            this.UploadStatusRequestFileInternal(filePath, _TokenSource.Token);
        }

        /// <summary>
        /// upload status request file in internal operation
        /// </summary>
        /// <param name="filePath">physical file path</param>
        /// <param name="ct">cancellation token</param>
        private void UploadStatusRequestFileInternal(string filePath, CancellationToken ct)
        {
            // Cancellation is checked only before the work starts. A transfer that is already
            // under way is not interrupted.
            if (ct.IsCancellationRequested)
            {
                return;
            }

            var fi = new FileInfo(filePath);
            if (!fi.Exists)
            {
                throw new FileNotFoundException("file not found", filePath);
            }

            Stream sourceStream = null;
            try
            {
                string fileName = fi.Name;
                // FileShare.Read lets other readers open the file during the upload. The buffer is
                // MaxReadBufferSize, which is 65000 bytes.
                sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, MaxReadBufferSize);
                this.UploadStatusRequestFileInternal(fileName, sourceStream, ct);
            }
            finally
            {
                if (sourceStream != null)
                {
                    // The stream is closed even when the upload throws. The caller's path-based
                    // overloads never own the stream after this method returns.
                    sourceStream.Close();
                }
            }
        }


        /// <summary>
        /// Upload status file to server in internal operation
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        /// <param name="ct">cancellation token</param>
        private void UploadStatusRequestFileInternal(string fileName, Stream sourceStream, CancellationToken ct)
        {
            // Cancellation is checked only before the channel is created.
            if (ct.IsCancellationRequested)
            {
                return;
            }

            ICommunicationLoggerServer channel = this.GetACommnunicationChannel();
            // The scope makes WebOperationContext.Current refer to this channel's call. That is
            // why the HTTP response status can be read on 494 after the call returns.
            using (new OperationContextScope((IContextChannel)channel))
            {
                try
                {
                    WebOperationContext.Current.Attach(OperationContext.Current);
                    if (string.IsNullOrEmpty(_passphrase))
                    {
                        channel.UploadStatusRequest(fileName, sourceStream);
                    }
                    else
                    {
                        channel.UploadStatusRequestSecure(fileName, sourceStream, _forest, _domain, _clientIdentifier, _passphrase);
                    }
                    
                    // This must be read inside the scope. Once the scope is disposed, the response
                    // context of this call is no longer current.
                    IncomingWebResponseContext incomingResponse = WebOperationContext.Current.IncomingResponse;
                    CommunicationsTraces.CommunicationTrace.TraceInformation("Client: Receive Response HTTP/{0} {1} ", (int)incomingResponse.StatusCode, incomingResponse.StatusDescription);

                }
                catch (ProtocolException ex)
                {
                    // The ProtocolException is traced and rethrown, so the caller sees the failure.
                    CommunicationsTraces.CommunicationTrace.TraceInformation("Error: {0}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Upload container file to server
        /// </summary>
        /// <param name="filePath">physical file path</param>
        private void UploadContainerFileInternal(string filePath)
        {
            var fi = new FileInfo(filePath);
            if (!fi.Exists)
            {
                throw new FileNotFoundException("file not found", filePath);
            }

            Stream sourceStream = null;

            try
            {
                string fileName = fi.Name;
                sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, MaxReadBufferSize);
                this.UploadContainerFileInternal(fileName, sourceStream);
            }
            finally
            {
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
            }
        }

        /// <summary>
        /// uploads file in internal operation
        /// </summary>
        /// <param name="filePath">physical file path</param>
        /// <param name="ct">cancellation token</param>
        private void UploadContainerFileInternal(string filePath, CancellationToken ct)
        {
            // Cancellation is checked only before the file is opened.
            if (ct.IsCancellationRequested)
            {
                return;
            }

            var fi = new FileInfo(filePath);
            if (!fi.Exists)
            {
                throw new FileNotFoundException("file not found", filePath);
            }

            Stream sourceStream = null;
            try
            {
                string fileName = fi.Name;
                sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, MaxReadBufferSize);
                this.UploadContainerFileInternal(fileName, sourceStream);
            }
            finally
            {
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
            }
        }

        /// <summary>
        /// Upload container file to server in internal operation
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sourceStream">stream for the file</param>
        private void UploadContainerFileInternal(string fileName, Stream sourceStream)
        {
            ICommunicationLoggerServer channel = this.GetACommnunicationChannel();
            using (new OperationContextScope((IContextChannel)channel))
            {
                try
                {
                    WebOperationContext.Current.Attach(OperationContext.Current);
                    
                    if (string.IsNullOrEmpty(_passphrase))
                    {
                        channel.UploadContainer(fileName, sourceStream);
                    }
                    else
                    {
                        channel.UploadContainerSecure(fileName, sourceStream, _forest, _domain, _clientIdentifier, _passphrase);
                    }

                    IncomingWebResponseContext incomingResponse = WebOperationContext.Current.IncomingResponse;
                    CommunicationsTraces.CommunicationTrace.TraceInformation("Client: Receive Response HTTP/{0} {1} ", (int)incomingResponse.StatusCode, incomingResponse.StatusDescription);
                }
                catch (ProtocolException ex)
                {
                    // The ProtocolException is traced and rethrown, so the caller sees the failure.
                    CommunicationsTraces.CommunicationTrace.TraceInformation("Error: {0}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// get the status file from the server and stores it locally
        /// </summary>
        /// <returns>status file path on the client</returns>
        private string GetStatusFileInternal()
        {
            string fp = null;
            ICommunicationLoggerServer channel = this.GetACommnunicationChannel();
            try
            {
                Stream sourceStream;
                
                if (string.IsNullOrEmpty(_passphrase))
                {
                    sourceStream = channel.GetStatus(_forest, _domain, _clientIdentifier);
                }
                else
                {
                    sourceStream = channel.GetStatusSecure(_forest, _domain, _clientIdentifier, _passphrase);
                }
              
                // MarkFileAsWritting sets fp to the path to write to. The stream is saved there
                // and then marked final, so readers of StatusFileName do not see a partly written
                // file.
                FileStatusManager.MarkFileAsWritting(GetFileStoragePath(), StatusFileName, out fp);

                var fs = new FileStreamSaver(fp, sourceStream);
                fs.DoSaveOperation();

                FileStatusManager.MarkFileAsFinal(fp, true);

                // The path is built again from the storage folder. GetFileStoragePath checks or
                // creates the folder on each call.
                string sfPath = Path.Combine(GetFileStoragePath(), StatusFileName);

                return sfPath;
            }
            catch (Exception)
            {
                // Do nothing
            }

            // Any failure while fetching or saving ends here, so GetStatus hands back an empty
            // string instead of throwing.
            return string.Empty;
        }

        /// <summary>
        /// encodes plain text as base 64
        /// </summary>
        /// <param name="plainText"> text we want to encode</param>
        /// <returns>encoded plain text</returns>
        private static string Base64Encode(string plainText)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
        
        /// <summary>
        /// calls delete status file on the service
        /// </summary>
        private void DeleteStatusFileInternal()
        {
            ICommunicationLoggerServer channel = this.GetACommnunicationChannel();
            if (string.IsNullOrEmpty(_passphrase))
            {
                channel.DeleteStatus(_forest, _domain, _clientIdentifier);
            }
            else
            {
                channel.DeleteStatusSecure(_forest, _domain, _clientIdentifier, _passphrase);
            }
        }
        
        /// <summary>
        /// gets a communications channel
        /// </summary>
        /// <returns>a comm channel</returns>
        private ICommunicationLoggerServer GetACommnunicationChannel()
        {
            // close the current channel.
            this.TryTransitionToClosedChannel(_currentChannel as IClientChannel);
            // A new channel is created for every operation, and the previous one is disposed
            // first. At most one channel is held in _currentChannel.
            var channel = _channelFactory.CreateChannel();
            _currentChannel = channel;
            return channel;
        }

        /// <summary>
        /// Try to close the channel
        /// </summary>
        /// <param name="channel">target client channel</param>
        private void TryTransitionToClosedChannel(IClientChannel channel)
        {
            // Once the instance is disposed, channels are not disposed again. Dispose closes the
            // last channel before it sets the flag.
            if (_isDisposed)
            {
                return;
            }

            if (channel != null)
            {
                channel.Dispose();
            }
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        /// <param name="disposing">indicates where to dispose managed resource</param>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (_TokenSource != null)
                {
                    // The token source is disposed here. After that, the overloads that use
                    // _TokenSource.Token cannot be called, and the disposed check in each public
                    // method stops them first.
                    _TokenSource.Dispose();
                }

                this.TryTransitionToClosedChannel(_currentChannel as IClientChannel);
                if (_channelFactory != null)
                {
                    _channelFactory = null;
                }

                // The flag is set only on the disposing path. The public Dispose always passes
                // true, so a second call returns immediately.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Gets or creates a storage folder
        /// On the Client, we store the content/logs/status under the FileStoragePath folder.
        /// FileStoragePath\Forest\Domain\Client
        /// 
        /// The FileStoragePath folder is a user configurable initialization parameter. If the folder does 
        /// not exist (first time use), it will be created dynamically. The FileStoragePath typically 
        /// coincides with the folder the WCF client is uploading and downloads files from
        /// </summary>
        /// <returns>folder path</returns>
        private string GetFileStoragePath()
        {
            // The unconverted path is the default. It is replaced by the file-system-safe names
            // when the converter succeeds. If the folder cannot be ensured, the bare
            // FileStoragePath is returned instead.
            string path = this.FileStoragePath + Path.DirectorySeparatorChar + _forest + Path.DirectorySeparatorChar + _domain + Path.DirectorySeparatorChar + _clientIdentifier;
            var nameConverter = new FileSystemSafeNameConverter();

            string safeForest, safeDomain, safeClientIdentifier;
            string[] aliases;
            if (nameConverter.TryGetSafeActiveDirectoryFolderNames(_forest, out safeForest, _domain, out safeDomain, _clientIdentifier, out safeClientIdentifier, out aliases))
            {
                path = this.FileStoragePath + Path.DirectorySeparatorChar + safeForest + Path.DirectorySeparatorChar + safeDomain + Path.DirectorySeparatorChar + safeClientIdentifier;
            }

            if (EnsureStorageFolder(path))
            {
                return path;
            }

            // Return the default path
            return this.FileStoragePath;
        }

        private static bool EnsureStorageFolder(string path)
        {
            bool created = false;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // This returns true both when the folder already existed and when it was just
                // created.
                created = true;
            }
            catch (ArgumentException)
            {
                created = false;
            }
            catch (NotSupportedException)
            {
                created = false;
            }
            catch (PathTooLongException)
            {
                created = false;
            }
            catch (UnauthorizedAccessException)
            {
                created = false;
            }
            catch (DirectoryNotFoundException)
            {
                created = false;
            }
            catch (IOException)
            {
                // The IOException handler comes after the more specific DirectoryNotFoundException
                // and PathTooLongException handlers, as C# requires.
                created = false;
            }

            return created;
        }

        /// <summary>
        /// Sets the passphrase
        /// </summary>
        /// <param name="passphrase">pass phrase</param>
        private void EncryptPassword(string passphrase)
        {
            string dpassphrase = this.DecryptPassword(passphrase);
            // The decrypted passphrase must end with " [thumbprint]". For example, "secret
            // [AB12CD]" gives the thumbprint "AB12CD". If " [" is absent, LastIndexOf returns -1,
            // so this takes Substring(1) and the Substring on 807 then throws
            // ArgumentOutOfRangeException.
            _thumbprint = dpassphrase.Substring(dpassphrase.LastIndexOf(" [", StringComparison.OrdinalIgnoreCase) + 2);
            // Cuts at the first "]" after " [". If there is no "]", IndexOf returns -1 and
            // Substring(0, -1) throws.
            _thumbprint = _thumbprint.Substring(0, _thumbprint.IndexOf("]", StringComparison.OrdinalIgnoreCase));

            // LastIndexOf is used, so a passphrase that itself contains " [" keeps that part. Only
            // the final bracketed group is treated as the thumbprint.
            dpassphrase = dpassphrase.Substring(0, dpassphrase.LastIndexOf(" [", StringComparison.OrdinalIgnoreCase));

            // The key is assembled in the same part order as in DecryptPassword. Both methods must
            // keep that order so the same key is used.
            var epass1 = ToSecureStringInternal(EP2 + EP3 + EP1 + EP4);
            // Binds the passphrase to this site. "secret" for forest F, domain D and client C
            // becomes "secret,F,D,C" before encryption. Changing the separator or the order
            // changes what the server receives.
            var epassFull = ToSecureStringInternal(string.Format(
                CultureInfo.InvariantCulture,
                "{0},{1},{2},{3}",
                dpassphrase,
                _forest,
                _domain,
                _clientIdentifier));
            try
            {
                var encryted = Secure.EncryptSecure(epassFull, epass1);
                // The encrypted string is UTF-8 encoded and then Base64 encoded. From here on a
                // non-empty _passphrase makes every call use the Secure server operations.
                _passphrase = WebChannelLoggerClient.Base64Encode(encryted);
            }
            finally
            {
                epass1.Dispose();
                epassFull.Dispose();
            }
        }

        /// <summary>
        /// Gets decrypted passphrase
        /// </summary>
        /// <param name="text">encrypted passphrase</param>
        /// <returns>decrypted passphrase</returns>
        private string DecryptPassword(string text)
        {
            // Same key order as EncryptPassword. Both SecureStrings are disposed in the finally
            // block even when decryption throws.
            var pass1 = ToSecureStringInternal(EP2 + EP3 + EP1 + EP4);
            var passedUp = ToSecureStringInternal(text);
            try
            {
                var decrypted = Secure.DecryptSecure(passedUp, pass1);
                return decrypted;
            }
            finally
            {
                pass1.Dispose();
                passedUp.Dispose();
            }
        }

        /// <summary>
        /// Converts to a secure string
        /// </summary>
        /// <param name="source">source string</param>
        /// <returns>secure string</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Passing responsibility to caller.")]
        private static SecureString ToSecureStringInternal(string source)
        {
            // Null, empty or whitespace input gives an empty SecureString rather than null. The
            // caller owns the result and must dispose it.
            if (string.IsNullOrWhiteSpace(source))
            {
                return new SecureString();
            }

            var secure = new SecureString();
            foreach (char c in source.ToCharArray())
            {
                secure.AppendChar(c);
            }

            return secure;
        }

        /// <summary>
        /// validates whether the certificate is from the server
        /// this function will match the certificate received on the server to the certificate
        /// information sent when ssl connection setup with server see article: http://msdn.microsoft.com/en-us/library/office/dd633677(v=exchg.140).aspx
        /// </summary>
        /// <param name="cert"> certificate</param>
        /// <param name="error">error</param>
        /// <returns>true if valid; otherwise, false</returns>
        private static bool LogInfo(X509Certificate cert, SslPolicyErrors error)
        {
            bool validSubject = cert.Subject.IndexOf("O=Daltemex Corporation", StringComparison.OrdinalIgnoreCase) > -1 && cert.Subject.IndexOf("OU=Daltemex Moxie Log Server", StringComparison.OrdinalIgnoreCase) > -1;
            // A certificate is rejected here only when the subject does not match and there are
            // also policy errors. Every other case is decided by the thumbprint match alone.
            if (validSubject == false && error != SslPolicyErrors.None)
            {
                return false;
            }
 
            // This requires that some instance has set _thumbprint through a passphrase. The
            // comparison ignores case because GetCertHashString returns upper-case hex.
            var validThumbprint = _thumbprint.Equals(cert.GetCertHashString(), StringComparison.OrdinalIgnoreCase);
            return validThumbprint;
        }

        /// <summary>
        /// Call back here to intercept SSL connection on the client
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="cert">certificate</param>
        /// <param name="chain">certificate chain</param>
        /// <param name="error">error</param>
        /// <returns>true or false</returns>
        public static bool IncreaseConnectionCount(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // The signature matches RemoteCertificateValidationCallback, so this can be assigned
            // as the process-wide server certificate validation callback. sender and chain are not
            // used.
            return LogInfo(cert, error);
        }
    }

}
