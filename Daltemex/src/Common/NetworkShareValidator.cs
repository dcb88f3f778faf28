/*
 * Checks on a background thread whether the stored credentials can reach a remote computer or a
 * UNC folder, and reports the outcome through RequestCompleted. Each public Validate method starts
 * a BackgroundWorker whose work step runs GetFileShare or GetUNCPath. Those methods log in through
 * NetworkShareAccesser, probe the path, and leave the verdict in _ResultArgs and in the
 * ConnectionValid, UncPathConnected and StatusMessage properties. The completion handler then
 * raises the event with that verdict. The open connection is kept in networkShare, disposed at the
 * start of each run, and released by Dispose.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace Daltemex.Common
{
    public class NetworkShareValidator
    {
        /// <summary>
        ///     Event raised when network share request is completed.
        /// </summary>
        public event EventHandler<FileSystemPathValidatorEventArgs> RequestCompleted
        {
            add { _RequestCompleted += value; }
            remove { _RequestCompleted -= value; }
        }

        private delegate void ValidatePathRequest(string path, NetworkCredential nc);


        /// <summary>
        ///     Event raised when network share request is completed.
        /// </summary>
        private event EventHandler<FileSystemPathValidatorEventArgs> _RequestCompleted;

        /// <summary>
        /// Connection from the last successful Access call. It stays open after a check until the
        /// next run or Dispose.
        /// </summary>
        private NetworkShareAccesser networkShare;
        private NetworkCredential _networkCredential;

        /// <summary>
        /// Verdict written by the worker thread and read by the completion handler. It is reset to
        /// (false, false, empty) whenever a validation starts.
        /// </summary>
        private FileSystemPathValidatorEventArgs _ResultArgs;

        private string _uncPath;

        /// <summary>
        /// Two directory separator characters, the leading \\ of a UNC path on Windows.
        /// </summary>
        private string UNCPrefix = new string(System.IO.Path.DirectorySeparatorChar, 2);


        public NetworkCredential Credentials
        {
            get { return _networkCredential; }
        }

        /// <summary>
        /// Set by the worker at the end of a check, before RequestCompleted is raised.
        /// </summary>
        public bool ConnectionValid
        {
            get;
            internal set;   
                 
        }

        public bool UncPathConnected
        {
            get;
            internal set;
        }

        /// <summary>
        /// GetUNCPath reads this field when the worker runs, so a change applies to the next
        /// validation.
        /// </summary>
        public string Path
        {
            get { return _uncPath; }
            set { _uncPath = value; }
        }


        public string StatusMessage
        {
            get;
            internal set;
        }

        public NetworkShareValidator(string uncPath, NetworkCredential networkCredential)
        {
            _uncPath = uncPath;
            _networkCredential = networkCredential;
        }

        /// <summary>
        /// Kept private so that every instance gets a path and credentials.
        /// </summary>
        private NetworkShareValidator ()
        {}


        /// <summary>
        /// Closes the connection left open by the last check. A later validation opens a new one.
        /// </summary>
        public void Dispose()
        {
            if (networkShare != null)
            {
                networkShare.Dispose();
                networkShare = null;
            }
        }


        /// <summary>
        /// RequestCompleted gets a fresh copy of the verdict. BackgroundWorker raises the
        /// completion on the context that called RunWorkerAsync.
        /// </summary>
        public void ValidateNetworkShareAndPath()
        {
            _ResultArgs = new FileSystemPathValidatorEventArgs(false, false, string.Empty);

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                          GetUNCPath(_uncPath, _networkCredential);
            };
            bw.RunWorkerCompleted += (sender, e) =>
                { 
                     if (_RequestCompleted != null)
                         _RequestCompleted(this,  new FileSystemPathValidatorEventArgs(_ResultArgs.ConnectionValid, _ResultArgs.UncPathValid, _ResultArgs.Message));
                }; 
            bw.RunWorkerAsync();
        } 

        /// <summary>
        /// Uses only the current process identity. Directory.Exists reports a missing folder or
        /// denied access as false, and the catch turns any other failure into false as well.
        /// </summary>
        public static bool WeHaveUNCAccess(string uncPath)
        {
            try
            {
                return Directory.Exists( uncPath );
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike ValidateNetworkShareAndPath, the event receives the _ResultArgs instance itself
        /// rather than a copy. GetFileShare logs in with _networkCredential from the constructor.
        /// </summary>
        public void ValidateNetworkShareComputer(string computer, NetworkCredential nc)
        {
            _ResultArgs = new FileSystemPathValidatorEventArgs(false, false, string.Empty);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                GetFileShare(computer, nc);
            };
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (_RequestCompleted != null)
                    _RequestCompleted(this, _ResultArgs);
            };
            bw.RunWorkerAsync();
        }

        private void GetFileShare(string computer, NetworkCredential nc)
        {
            if (networkShare != null)
            {
                networkShare.Dispose();
                networkShare = null;
            }

            bool bNetworkShareAccess = false;
            bool bPathIsValid = false;

            try
            {
                string user;
                string domain;
                // Splits the stored user name into domain and user. With no domain, the domainless
                // Access overload is used.
                NetworkShareAccesser.GetDomainAndUser(_networkCredential.UserName, out domain, out user);
                if (!String.IsNullOrEmpty(domain))
                {
                    networkShare = NetworkShareAccesser.Access(computer, domain, user, SecureHelper.SecureStringToString(_networkCredential.SecurePassword));
                }
                else
                {
                    networkShare = NetworkShareAccesser.Access(computer, user, SecureHelper.SecureStringToString(_networkCredential.SecurePassword));
                }
                bNetworkShareAccess = true;
                // Login has succeeded, so the connection counts as valid even if the server root
                // \\computer\ is not found. That case reports (true, false, "Connected").
                bPathIsValid = Directory.Exists(string.Format(@"\\{0}\", computer));
                _ResultArgs = new FileSystemPathValidatorEventArgs(true, bPathIsValid, "Connected");
            }
            catch (Exception ex)
            {
                //This will tell us if the computer is even visible on the network
                try
                {
                     // Login failed, so list the server's folders under the current identity to
                     // tell whether the computer is reachable anyway.
                     var computerFiles = Directory.EnumerateDirectories(string.Format(@"\\{0}\", computer));
                     if (computerFiles.Count() > 0)
                     {
                         bPathIsValid = true;
                     }
                }
                catch (Exception exx)
                {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, exx.Message);
                }

                // If the listing also threw, its message is overwritten here by the first login
                // error. If the listing found folders, access counts as granted.
                if (!bPathIsValid)
                {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, bPathIsValid, ex.Message);
                }
                else
                {
                   bNetworkShareAccess = true;
                }
            }

                // A reachable server always ends as (true, true, "Connected"). Example: login
                // fails, the listing finds three folders, and both flags become true.
                if (bNetworkShareAccess)
                {
                    if (bPathIsValid)
                    {
                        _ResultArgs = new FileSystemPathValidatorEventArgs(true, true, "Connected");
                    }

                }

            // Copied on the worker thread, so the properties already hold the verdict when
            // RequestCompleted fires.
            ConnectionValid = _ResultArgs.ConnectionValid;
            UncPathConnected = _ResultArgs.UncPathValid;
            StatusMessage = _ResultArgs.Message;
        }

        private void GetUNCPath(string path, NetworkCredential nc)
        {
            if (networkShare != null)
            {
                networkShare.Dispose();
                networkShare = null;
            }

            bool bNetworkShareAccess = false;
            bool bPathIsValid        = false;
            
            try
            {

                    string user;
                    string domain;
                    NetworkShareAccesser.GetDomainAndUser(_networkCredential.UserName, out domain, out user);
                    string computer;
                    // The login target is the computer named in _uncPath.
                    NetworkShareAccesser.GetComputerFromUncPath(_uncPath, out computer);
                    if (!String.IsNullOrEmpty(domain))
                    {
                        networkShare = NetworkShareAccesser.Access(computer, domain, user, SecureHelper.SecureStringToString(_networkCredential.SecurePassword));
                    }
                    else
                    {
                        //no domain.  We need to treat this login differently
                        networkShare = NetworkShareAccesser.Access(computer, user, SecureHelper.SecureStringToString(_networkCredential.SecurePassword));
                    }
                    bNetworkShareAccess = true;
                    // After a successful login, the path counts as valid only if
                    // FolderHasWriteAccess reports it writable.
                    bPathIsValid = NetworkShareAccesser.FolderHasWriteAccess(_uncPath);
                }
            catch (Exception ex)
            {
               //This is because the computer is running on the same credentials as the User we are passing in.  It is OK so keep going
               try
               {
                   // Login failed, so check the folder under the current identity. On this branch
                   // the folder only has to exist to count as valid; write access is not tested.
                   bPathIsValid = Directory.Exists(_uncPath);
               }
               catch (Exception e)
               {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, e.Message);
                    // Returns before the property updates at the end. ConnectionValid,
                    // UncPathConnected and StatusMessage keep their earlier values while the event
                    // reports this error.
                    return;
               }
               if (!bPathIsValid)
               {
                   _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, ex.Message);
               }
               else
               {
                   bNetworkShareAccess = true;
               }
            }

            // With access and a valid path, the result is "Connected" if the folder exists and
            // "Folder does not Exist" otherwise. Without access, the login error set in the catch
            // stands.
            if (bNetworkShareAccess && bPathIsValid != false)
            {
                try
                {
                    if (Directory.Exists(_uncPath))
                    {
                        _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, true, "Connected");
                    }
                    else
                    {
                        _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, "Folder does not Exist");
                    }
                }
                catch (Exception ex)
                {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, ex.Message);
                }
            }
            else if (bNetworkShareAccess)
            {
                // The folder may exist but have failed the write check; it is then reported as
                // "Access Denied" rather than missing.
                if (!Directory.Exists(_uncPath))
                {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, "Folder does not Exist");
                }
                else
                {
                    _ResultArgs = new FileSystemPathValidatorEventArgs(bNetworkShareAccess, false, "Access Denied");
                }
            }

            ConnectionValid  = _ResultArgs.ConnectionValid;
            UncPathConnected = _ResultArgs.UncPathValid;
            StatusMessage    = _ResultArgs.Message;
        }
    
        /// <summary>
        /// Raises the event synchronously on the calling thread with the given arguments.
        /// </summary>
        private void OnRequestCompleted(FileSystemPathValidatorEventArgs args)
        {
            if (_RequestCompleted != null)
                _RequestCompleted(this, args);
        }
    }
}
