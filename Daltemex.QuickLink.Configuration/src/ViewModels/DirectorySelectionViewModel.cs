/*
 * A wizard page where the user picks a media library folder and a sync folder, saves the changed
 * ones through DatabaseManager, and can undo those saves. The LoadedCommand handler reads the
 * stored folders into the Previous properties and fills empty selections from them, and
 * IsPathChanged compares against those values later. ExecuteOperation saves only folders that
 * differ and records which ones it wrote in IsLibraryLocationChanged and IsSyncLocationChanged;
 * RollbackOperation reads those flags to write the previous locations back. The permission command
 * checks a chosen directory against the shared credential and asks for a password when the
 * credential is not marked valid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Business.Exceptions;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Configuration.ViewModels.Dialogs;
using Daltemex.QuickLink.Configuration.Views;
using Daltemex.QuickLink.Configuration.Views.Dialogs;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

#pragma warning disable 1591

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class DirectorySelectionViewModel : BaseViewModel, IWizardPage
    {
        #region Members

        /// <summary>
        /// Credential used for permission checks; this page sets its Password and IsValid and
        /// passes it by ref to DirectoryPermissionManager.
        /// </summary>
        private CredentialInfo _credentialInfo;
        private ILogService _logService;
        private string _mediaLibraryLocation;
        private string _syncFolderLocation;

        #endregion

        /// <summary>
        /// Both folder selections stay null until the panel's loaded command fills them from the
        /// database.
        /// </summary>
        public DirectorySelectionViewModel(ref CredentialInfo credentialInfo)
        {
            _logService = new LogService();
            _credentialInfo = credentialInfo;
        }

        #region Public Properties

        /// <summary>
        /// Location stored in the database when the panel loaded; it is the baseline for
        /// IsPathChanged and the value RollbackOperation writes back.
        /// </summary>
        public string PreviousLibraryLocation { get; set; }

        public string PreviousSyncLocation { get; set; }

        public string MediaLibraryLocation
        {
            get { return _mediaLibraryLocation; }
            set
            {
                // Setting the same value again does nothing; a new value is kept only if the
                // directory exists, otherwise an error box is shown and the old value and its
                // notifications stay unchanged.
                if (_mediaLibraryLocation != value)
                {
                    if (IsPathValid(value, true))
                    {
                        _mediaLibraryLocation = value;
                        RaisePropertyChanged(() =>  MediaLibraryLocation);
                        // NextAllowed depends on both locations, so it is re-announced whenever
                        // either one changes.
                        RaisePropertyChanged(() => NextAllowed);
                    }
                }
            }
        }

        public string SyncFolderLocation
        {
            get { return _syncFolderLocation; }
            set
            {
                if (_syncFolderLocation != value)
                {
                    if (IsPathValid(value, true))
                    {
                        _syncFolderLocation = value;
                        RaisePropertyChanged(() => SyncFolderLocation);
                        RaisePropertyChanged(() => NextAllowed);
                    }
                }
            }
        }


        /// <summary>
        /// Each read returns a new command; the browse parameter is matched against "Media" or
        /// "Sync" by its string form, and the check parameter is the path to test.
        /// </summary>
        public ICommand BrowseDirectory
        {
            get { return new RelayCommand(OnBrowseDirectory) { IsEnabled = true }; }
        }

        public ICommand CheckPermissions
        {
            get { return new RelayCommand(OnCheckPermissions) { IsEnabled = true }; }
        }

        public ICommand LoadedCommand
        {
            get { return new DelegateCommand(OnPanelLoaded); }
        }

        #endregion


        public bool IsLibraryLocationChanged { get; private set; }
        public bool IsSyncLocationChanged { get; private set; }

        #region IWizardPage Members

        public bool NextAllowed
        {
            // Rechecks both folders without showing messages, so a folder deleted after it was
            // selected turns Next off; a null selection also gives false.
            get { return IsPathValid(MediaLibraryLocation, false) && IsPathValid(SyncFolderLocation, false); }
        }

        public bool PreviousAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// Media is saved before sync; if the sync save fails after a media save,
        /// IsLibraryLocationChanged stays true and false is returned, so RollbackOperation can
        /// still undo the media change.
        /// </summary>
        public override bool ExecuteOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();
            try
            {
                var databaseManager = new DatabaseManager();
                // Flags are reset first so they describe only this run, not an earlier one.
                IsLibraryLocationChanged = false;
                if (IsPathChanged(FolderType.Media))
                {
                    var updatedFolder = new MediaFolder {FolderLocation = MediaLibraryLocation, FolderType = FolderType.Media};
                    if (!databaseManager.SaveMediaFolder(updatedFolder))
                    {
                        messageCollection.Add(new OperationNotification
                        {
                            Message = string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderError, AppSettingResource.MediaLibrarySectionTitle),
                            MessageLevel = MessageType.Error
                        });
                        return false;
                    }
                    IsLibraryLocationChanged = true;
                }

                IsSyncLocationChanged = false;
                if (IsPathChanged(FolderType.Sync))
                {
                    var updatedFolder = new MediaFolder {FolderLocation = SyncFolderLocation, FolderType = FolderType.Sync};
                    if (!databaseManager.SaveMediaFolder(updatedFolder))
                    {
                        messageCollection.Add(new OperationNotification
                        {
                            Message = string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderError, AppSettingResource.SyncFolderSectionTitle),
                            MessageLevel = MessageType.Error
                        });
                        return false;
                    }
                    IsSyncLocationChanged = true;
                }

                // The success message is added even when neither folder differed and nothing was
                // saved.
                messageCollection.Add(new OperationNotification {Message = QLC.ConfigureFolderSuccess, MessageLevel = MessageType.Information});
                return true;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                messageCollection.Add(new OperationNotification {Message = exception.Message, MessageLevel = MessageType.Error});
                return false;
            }
        }

        /// <summary>
        /// The title line always comes first, followed by one tab-indented line for each folder
        /// that differs from its stored value.
        /// </summary>
        public override IEnumerable<string> RetrieveSummarySteps()
        {
            var result = new List<string> {QLC.ConfigureFolderSummaryTitle};
            if (IsPathChanged(FolderType.Media))
            {
                result.Add(string.Format(CultureInfo.CurrentCulture, "\t" + QLC.ConfigureFolderSetFolderTo, AppSettingResource.MediaLibrarySectionTitle, MediaLibraryLocation));
            }
            if (IsPathChanged(FolderType.Sync))
            {
                result.Add(string.Format(CultureInfo.CurrentCulture, "\t" + QLC.ConfigureFolderSetFolderTo, AppSettingResource.SyncFolderSectionTitle, SyncFolderLocation));
            }
            return result;
        }

        /// <summary>
        /// Undoes in reverse order, sync then media, and tries both even if the first save fails;
        /// any failure makes the result false.
        /// </summary>
        public override bool RollbackOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();
            var databaseManager = new DatabaseManager();
            bool errorOccurred = false;
            try
            {
                if (IsSyncLocationChanged)
                {
                    var updatedFolder = new MediaFolder {FolderLocation = PreviousSyncLocation, FolderType = FolderType.Sync};
                    if (!databaseManager.SaveMediaFolder(updatedFolder))
                    {
                        messageCollection.Add(new OperationNotification
                        {
                            Message = string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderError, AppSettingResource.SyncFolderSectionTitle),
                            MessageLevel = MessageType.Error
                        });
                        errorOccurred = true;
                    }
                    // The flag is cleared even when the restore failed, so a second rollback does
                    // not try that folder again.
                    IsSyncLocationChanged = false;
                }

                if (IsLibraryLocationChanged)
                {
                    var updatedFolder = new MediaFolder {FolderLocation = PreviousLibraryLocation, FolderType = FolderType.Media};
                    if (!databaseManager.SaveMediaFolder(updatedFolder))
                    {
                        messageCollection.Add(new OperationNotification
                        {
                            Message = string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderError, AppSettingResource.MediaLibrarySectionTitle),
                            MessageLevel = MessageType.Error
                        });
                        errorOccurred = true;
                    }
                    IsLibraryLocationChanged = false;
                }
                return !errorOccurred;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                messageCollection.Add(new OperationNotification {Message = exception.Message, MessageLevel = MessageType.Error});
                return false;
            }
        }

        #endregion


        public override bool HasOperations()
        {
            // Same comparison ExecuteOperation uses, so this is true exactly when ExecuteOperation
            // would save at least one folder.
            return IsPathChanged(FolderType.Media) || IsPathChanged(FolderType.Sync);
        }

        /// <summary>
        /// Only empty selections are filled, so returning to the page keeps the user's choices. The
        /// assignment goes through the setter: a stored folder that no longer exists shows an error
        /// and leaves the selection empty, and a null stored value is rejected without a message.
        /// </summary>
        private void OnPanelLoaded()
        {
            var dbManager = new DatabaseManager();
            PreviousLibraryLocation = dbManager.GetMediaFolder(FolderType.Media);
            PreviousSyncLocation = dbManager.GetMediaFolder(FolderType.Sync);

            if (string.IsNullOrEmpty(MediaLibraryLocation))
            {
                MediaLibraryLocation = PreviousLibraryLocation;
            }

            if (string.IsNullOrEmpty(SyncFolderLocation))
            {
                SyncFolderLocation = PreviousSyncLocation;
            }
        }

        #region View interactions

        /// <summary>
        /// Cancelling the dialog changes nothing; an unrecognised parameter throws only after the
        /// user has confirmed a folder. The chosen path still passes through the setter's existence
        /// check.
        /// </summary>
        private void OnBrowseDirectory(object mediaClassficiation)
        {
            if (mediaClassficiation == null)
            {
                throw new ArgumentNullException("mediaClassficiation");
            }
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var result = folderBrowserDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (mediaClassficiation.ToString().Equals("Media", StringComparison.OrdinalIgnoreCase))
                    {
                        MediaLibraryLocation = folderBrowserDialog.SelectedPath;
                    }
                    else if (mediaClassficiation.ToString().Equals("Sync", StringComparison.OrdinalIgnoreCase))
                    {
                        SyncFolderLocation = folderBrowserDialog.SelectedPath;
                    }
                    else
                    {
                        throw new ArgumentException("Media Classification received an invalid value", "mediaClassficiation");
                    }
                }
            }
        }

        private void OnCheckPermissions(object location)
        {
            if (location == null)
            {
                // A null location shows the "no path" message instead of running a check.
                MessageBox.Show(MainWindow.Instance, string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderNoPath, _credentialInfo.FullUserName),
                                QLC.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // When the credential cannot authenticate, no check runs and the "unknown permission"
            // message is shown.
            if (_credentialInfo.CanPerformAuthentication)
            {
                if (VerifyDirectorySecurity(location.ToString()))
                {
                    MessageBox.Show(MainWindow.Instance, string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderPermissionOK, _credentialInfo.FullUserName),
                                    QLC.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(MainWindow.Instance, string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderInsuficientPermission, _credentialInfo.FullUserName),
                                    QLC.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                MessageBox.Show(MainWindow.Instance, string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderUnknownPermission, _credentialInfo.FullUserName),
                                QLC.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Null or empty paths return false silently. Existence is tested with DirectoryInfo, and
        /// exceptions from building it, such as a malformed path, are logged and, when
        /// displayMessage is true, shown. Only the property setters pass true.
        /// </summary>
        private bool IsPathValid(string path, bool displayMessage)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                var pathInformation = new DirectoryInfo(path);
                if (!pathInformation.Exists)
                {
                    if (displayMessage)
                    {
                        MessageBox.Show(MainWindow.Instance, QLC.PathNotFoundMessage, QLC.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _logService.LogError(e, MethodBase.GetCurrentMethod());
                if (displayMessage)
                {
                    MessageBox.Show(MainWindow.Instance, e.Message, QLC.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Any value other than Media is treated as Sync.
        /// </summary>
        private bool IsPathChanged(FolderType folderClassification)
        {
            if (folderClassification == FolderType.Media)
            {
                return !ArePathEqual(PreviousLibraryLocation, MediaLibraryLocation);
            }
            return !ArePathEqual(PreviousSyncLocation, SyncFolderLocation);
        }


        /// <summary>
        /// Both null counts as equal and exactly one null as different. Otherwise both are
        /// lower-cased, given a trailing backslash and expanded by DirectoryInfo, so "C:\Media" and
        /// "c:\media\" match, and "C:\a\..\b" matches "C:\b".
        /// </summary>
        private bool ArePathEqual(string path1, string path2)
        {
            if (path1 == null && path2 == null)
            {
                return true;
            }
            if (path1 == null && path2 != null || path1 != null && path2 == null)
            {
                return false;
            }

            var dirInfo = new DirectoryInfo(AddTrailingSlash(path1.ToLowerInvariant()));
            var pathInfo = new DirectoryInfo(AddTrailingSlash(path2.ToLowerInvariant()));
            return dirInfo.FullName.Equals(pathInfo.FullName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only a backslash is checked: "C:\x" becomes "C:\x\", while null or empty is returned
        /// unchanged.
        /// </summary>
        private string AddTrailingSlash(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (path[path.Length - 1] != '\\')
                {
                    return path + '\\';
                }
            }
            return path;
        }

        /// <summary>
        /// Returns false when there is no user name. A credential already marked valid returns true
        /// without a prompt. Otherwise the password dialog is shown, and only an explicit true
        /// result stores the input and returns true; closing or cancelling gives false. IsValid is
        /// not changed here.
        /// </summary>
        private bool RetrievePassword()
        {
            bool result = false;

            if (string.IsNullOrEmpty(_credentialInfo.FullUserName))
            {
                return result;
            }

            if (!_credentialInfo.IsValid)
            {
                IPromptDialog viewModel = new PasswordDialogViewModel(string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderPasswordInputMessage, _credentialInfo.FullUserName));
                
                bool? dialogResult = new PasswordDialog(viewModel) {Owner = MainWindow.Instance}.ShowDialog();
                if (dialogResult != null && (bool) dialogResult)
                {
                    _credentialInfo.Password = viewModel.GetUserInput();
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Loops until a check finishes or the user cancels the password prompt. Trace: IsValid
        /// false leads to a prompt, the entered password sets retry, and the check runs; an
        /// impersonation failure marks the credential invalid, so the next pass prompts again.
        /// </summary>
        private bool VerifyDirectorySecurity(string path)
        {
            bool result;
            bool retry = false;
            while (true)
            {
                if (_credentialInfo.IsValid || retry)                
                {
                    try
                    {
                        // Cleared before the check so that a failed attempt falls back to
                        // prompting instead of retrying with the same password.
                        retry=false;
                        // The path gets a trailing backslash, and the credential goes by ref so
                        // the manager can update it.
                        result = DirectoryPermissionManager.VerifyDirectorySecurity(AddTrailingSlash(path), ref _credentialInfo);
                        return result;
                    }
                    catch (UserImpersonationException)
                    {
                        MessageBox.Show(MainWindow.Instance, string.Format(CultureInfo.CurrentCulture, QLC.ConfigureFolderInvalidCredential, _credentialInfo.FullUserName),
                                        QLC.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        _credentialInfo.IsValid = false;
                    }
                    catch (Exception exception)
                    {
                        _logService.LogError(exception, MethodBase.GetCurrentMethod());
                        // Errors other than impersonation failures are logged and passed up to the
                        // command.
                        throw;
                    }
                }
                else
                {
                    if (!RetrievePassword())
                    {
                        break;
                    }
                    retry = true;
                }
            }
            // Reached only when the user declines to enter a password.
            return false;         
        }

        #endregion
    }
}
