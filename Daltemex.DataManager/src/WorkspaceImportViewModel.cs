/*
 * Drives the dialog that picks an import package and a name for the new workspace. The package
 * file is checked asynchronously by a ZipFileValidator, whose completion is marshalled back to the
 * UI dispatcher. The name is stripped of illegal characters, checked against sibling workspaces in
 * the parent folder, and then checked on the server by resolving a workspace pointer for it.
 * IsOKEnabled reflects these checks. The view is closed with a positive result when the server
 * does not find the name, or when the user lacks write access. CancelClicked detaches from both
 * pending checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.DataManager.Properties;
using Daltemex.ZipUtil;

namespace Daltemex.DataManager
{
    public class WorkspaceImportViewModel : INotifyPropertyChanged
    {
        //stuff for validating mxd file
        private ZipFileValidator _ZipValidator;
        /// <summary>
        /// Set by the first cancellation and never reset in this class. While it is set, validation
        /// results no longer mark the package valid.
        /// </summary>
        private bool _IsCancelled;
        private BackboneConnection _Connection;
        /// <summary>
        /// The dispatcher onto which validation results are marshalled before they touch bindable
        /// properties.
        /// </summary>
        private Dispatcher _UiDispathcer;


        private bool _ImportPackageIsValid;
        private bool _WorkspaceNameIsValid;
        private BackboneDataPointer _NewWorkspacePointer;
        /// <summary>
        /// May be null. In that case name validation only updates the status properties and never
        /// closes a UI.
        /// </summary>
        private IGetWorkspaceNameView _View;

        private BackboneDataFolder _ParentFolder;
        private string _SuggestedNewName;
        private string _TitleWindow;
        private string _UserEnteredName;
        private string _FilePathImportPackage;
        private string _ImportPackageValidationStatusMsg;
        private string _WorkspaceNameValidationStatusMsg;
        private bool _IsOKEnabled;

        /// <summary>
        /// The parent folder, connection and dispatcher are required, but the view may be null.
        /// </summary>
        internal WorkspaceImportViewModel(BackboneDataFolder parentFolder, BackboneConnection connection,
            Dispatcher uIDispatcher, IGetWorkspaceNameView view)
        {
            if (parentFolder == null)
            {
                throw new ArgumentNullException("parentfolder");
            }

            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (uIDispatcher == null)
            {
                throw new ArgumentNullException("uIDispatcher");
            }

            _ParentFolder = parentFolder;
            _Connection = connection;
            _UiDispathcer = uIDispatcher;
            _View = view;
        }

        public BackboneDataFolder ParentFolder
        {
            get { return _ParentFolder; }
        }

        public string SuggestedNewName
        {
            get { return _SuggestedNewName; }
            set
            {
                // Setting a different suggestion also seeds UserEnteredName when the user has not
                // typed anything yet.
                if (String.Compare(_SuggestedNewName, value, StringComparison.InvariantCulture) != 0)
                {
                    _SuggestedNewName = value;
                    OnPropertyChanged("SuggestedNewName");
                    OnSuggestedNameChanged();
                }
            }
        }

        public string TitleWindow
        {
            get { return _TitleWindow; }
            set
            {
                if (String.Compare(_TitleWindow, value, StringComparison.InvariantCulture) != 0)
                {
                    _TitleWindow = value;
                    OnPropertyChanged("TitleWindow");
                }
            }
        }

        public string UserEnteredName
        {
            get { return _UserEnteredName; }
            set
            {
                // Ordinal comparison, so a change of letter case alone still counts as a change
                // and notifies.
                if (String.Compare(_UserEnteredName, value, StringComparison.Ordinal) != 0)
                {
                    _UserEnteredName = value;
                    OnPropertyChanged("UserEnteredName");
                }
            }
        }

        public string FilePathImportPackage
        {
            get { return _FilePathImportPackage; }
            set
            {
                // Case-insensitive comparison. A path that differs only in case is neither stored
                // nor announced, so the earlier spelling is kept.
                if (String.Compare(_FilePathImportPackage, value, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    _FilePathImportPackage = value;
                    OnPropertyChanged("FilePathImportPackage");
                }
            }
        }

        public string ImportPackageValidationStatusMsg
        {
            get { return _ImportPackageValidationStatusMsg; }
            set
            {
                if (
                    String.Compare(_ImportPackageValidationStatusMsg, value,
                        StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    _ImportPackageValidationStatusMsg = value;
                    OnPropertyChanged("ImportPackageValidationStatusMsg");
                }
            }
        }

        public string WorkspaceNameValidationStatusMsg
        {
            get { return _WorkspaceNameValidationStatusMsg; }
            set
            {
                if (
                    String.Compare(_WorkspaceNameValidationStatusMsg, value,
                        StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    _WorkspaceNameValidationStatusMsg = value;
                    OnPropertyChanged("WorkspaceNameValidationStatusMsg");
                }
            }
        }

        public bool IsOKEnabled
        {
            get { return _IsOKEnabled; }
            set
            {
                if (_IsOKEnabled != value)
                {
                    _IsOKEnabled = value;
                    OnPropertyChanged("IsOKEnabled");
                }
            }
        }

        public bool ImportPackageIsValid
        {
            get { return _ImportPackageIsValid; }
        }

        /// <summary>
        /// Validates the package at the current FilePathImportPackage, so that property must be set
        /// first.
        /// </summary>
        public void StartValidation()
        {
            StartImportFileValidationInternal();
        }

        public bool InvalidCharactersAreReplaced(string userTypedString, out string newString)
        {
            return InvalidCharactersAreReplacedInternal(userTypedString, out newString);
        }

        public void ValidateWorkspaceNameUniqness()
        {
            // UserEnteredName must be set before this call, because Trim on a null value throws.
            // The local duplicate check runs before any server request.
            string newNameToValidate = UserEnteredName.Trim();

            if (DataUtil.IsDuplicateWorkspaceName(_ParentFolder, newNameToValidate))
            {
                IsOKEnabled = false;
                _WorkspaceNameIsValid = false;
                WorkspaceNameValidationStatusMsg = Resources.InvalidFolderNameDuplicateFolderName;
            }
            else
            {
                // Any permission state other than NoWriteAccess starts the server check and keeps
                // OK disabled until a result arrives. With no write access, the server check is
                // skipped and the view is closed with true.
                if (_Connection.PermissionsState != PermissionsState.NoWriteAccess)
                {
                    // start the server  side validation by resolving the pointer
                    StartValidationOfWorkspace();
                    IsOKEnabled = false;
                    WorkspaceNameValidationStatusMsg = "Validating workspace uniqness...";
                }
                else
                {
                    if (_View != null)
                    {
                        // we will take the permissions in the data manager
                        _View.CloseUI(true);
                    }
                }
            }
        }

        public void CancelClicked()
        {
            EnsureWorkspaceNameIsCancelled();
            EnsureZipValidationIsCancelled();
        }

        public void Close()
        {
            //nothing needed right now.
        }

        private void OnSuggestedNameChanged()
        {
            // Only an empty or null entry is replaced, so text the user has already typed survives
            // later suggestions.
            if (string.IsNullOrEmpty(_UserEnteredName))
            {
                UserEnteredName = SuggestedNewName;
            }
        }

        private void StartValidationOfWorkspace()
        {
            string newNameToValidate = UserEnteredName.Trim();
            // Builds a single pointer path, such as ||Data|Workspaces|Projects for the name
            // Projects. Invariant culture keeps the format independent of locale.
            string[] pointerString =
            {
                string.Format(CultureInfo.InvariantCulture, "||Data|Workspaces|{0}", newNameToValidate)
            };

            // Detaches from any earlier pointer so that a late result for a previously checked
            // name cannot update the status.
            if (_NewWorkspacePointer != null)
            {
                _NewWorkspacePointer.PointerResolved -= _NewWorkspacePointer_PointerResolved;
            }

            // The outcome is taken from the PointerResolved event attached after this call
            // returns, not from the state of the returned pointer at this point.
            List<BackboneDataPointer> pointers = _Connection.ResolvePointersViaBatch(pointerString.ToList(), true);

            _NewWorkspacePointer = pointers[0];
            _NewWorkspacePointer.PointerResolved += _NewWorkspacePointer_PointerResolved;
        }

        private void _NewWorkspacePointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;

            ProcessPointerResolvedResponse(pointer, e);
        }

        private void ProcessPointerResolvedResponse(BackboneDataPointer pointer,
            PointerResolvedEventArgs results)
        {
            if (pointer == null)
            {
                return;
            }

            // Detaching here makes each pointer's handler run at most once.
            pointer.PointerResolved -= _NewWorkspacePointer_PointerResolved;

            if ((!pointer.IsValid) && (!results.UserHasNoReadAccess))
            {
                //if the data manager returns and says the pointer resolution failed and there is no permission failure, then the workspace
                // name is valid.
                _WorkspaceNameIsValid = true;
                WorkspaceNameValidationStatusMsg = Resources.WorkspaceNameIsValid;

                if (_View != null)
                {
                    _View.CloseUI(true);
                }
            }
            else
            {
                // Both branches mark the name invalid with the same message. IsOKEnabled stays
                // false, as ValidateWorkspaceNameUniqness set it.
                if (results.UserHasNoReadAccess)
                {
                    // no-read-access == cannot access the workspace and we shouldn't allow 
                    //  the user to create a new workspace with the same name
                    _WorkspaceNameIsValid = false;
                    WorkspaceNameValidationStatusMsg = Resources.WorkspaceAlreadyExists;
                }
                else
                {
                    //if the pointer resolution succeeded, it means that the workspace with a similar name already exists, 
                    //so set a flag to give proper validation status msg
                    _WorkspaceNameIsValid = false;
                    WorkspaceNameValidationStatusMsg = Resources.WorkspaceAlreadyExists;
                }
            }
        }

        private bool InvalidCharactersAreReplacedInternal(string userTypedString, out string newString)
        {
            // newString starts as the input, so the empty and no-change paths hand back the
            // original text.
            newString = userTypedString;
            WorkspaceNameValidationStatusMsg = string.Empty;

            // do not allow empty string 
            if (string.IsNullOrEmpty(userTypedString))
            {
                WorkspaceNameValidationStatusMsg = Resources.WorkspaceNameCantBeEmpty;
                IsOKEnabled = false;

                // Empty or null input returns true with OK disabled and newString unchanged.
                return true;
            }

            var builder = new StringBuilder(100);
            var foundBadChars = false;

            var badChars = BackboneDataPointer.IllegalCharacters;
            foreach (var c in userTypedString)
            {
                // Drops every character found in IllegalCharacters and every backslash. For
                // example, typing a\b gives ab and a true result.
                if ((!badChars.Contains(c)) && (c != '\\'))
                {
                    builder.Append(c);
                }
                else
                {
                    foundBadChars = true;
                }
            }

            if (foundBadChars)
            {
                newString = builder.ToString();
                _WorkspaceNameIsValid = false;
                // OK needs both a valid package and a non-empty result, so a name made only of
                // illegal characters leaves OK disabled.
                IsOKEnabled = _ImportPackageIsValid && !string.IsNullOrEmpty(newString);
                return true;
            }

            _WorkspaceNameIsValid = false;
            IsOKEnabled = _ImportPackageIsValid && !string.IsNullOrEmpty(newString);
            // False means nothing was removed and newString equals the input.
            return false;
        }


        /// <summary>
        /// Only detaches the handler, so a pointer result that arrives later is not processed.
        /// </summary>
        private void EnsureWorkspaceNameIsCancelled()
        {
            if (_NewWorkspacePointer != null)
            {
                _NewWorkspacePointer.PointerResolved -= _NewWorkspacePointer_PointerResolved;
            }
        }

        private void EnsureZipValidationIsCancelled()
        {
            // Marks the package invalid before cancelling. The _IsCancelled guard keeps Cancel
            // from being called twice when Cancel is clicked repeatedly.
            _ImportPackageIsValid = false;
            if (_ZipValidator != null)
            {
                _ZipValidator.ValidationCompleted -= zipValidator_ValidationCompleted;
                if (!_IsCancelled)
                {
                    _ZipValidator.Cancel();
                    _IsCancelled = true;
                }
            }
        }

        private void zipValidator_ValidationCompleted(object sender, ZipValidationEventArgs e)
        {
            var validator = sender as ZipFileValidator;
            if (validator != null)
            {
                // Detaching first means the handler runs at most once for this validator.
                validator.ValidationCompleted -= zipValidator_ValidationCompleted;
            }

            // Off the UI thread, the same handler is re-queued on the UI dispatcher at Background
            // priority and this call returns. The queued second run does the work.
            if (IsNotRunningOnDispatcher())
            {
                _UiDispathcer.BeginInvoke(new Action<object, ZipValidationEventArgs>(zipValidator_ValidationCompleted),
                    DispatcherPriority.Background, sender, e);
                return;
            }

            // Ignores completions from a validator that a newer StartImportFileValidationInternal
            // call has replaced.
            if (validator != null && validator != _ZipValidator)
            {
                return;
            }

            // Reset first so that a null result, an invalid result or any result after
            // cancellation leaves the package invalid.
            _ImportPackageIsValid = false;
            if (_IsCancelled == false)
            {
                if ((e != null) && (e.IsValid))
                {
                    ImportPackageValidationStatusMsg = Resources.ImportFileIsValid;
                    _ImportPackageIsValid = e.IsValid;
                    IsOKEnabled = e.IsValid;
                }
                else
                {
                    ImportPackageValidationStatusMsg = Resources.ImportFileIsNotValid;
                    IsOKEnabled = false;
                }
            }
        }

        /// <summary>
        /// A new validator is made on every call, and the earlier one is detached and cancelled.
        /// </summary>
        private void StartImportFileValidationInternal()
        {
            // An empty path fails immediately without creating a validator.
            if (!string.IsNullOrEmpty(FilePathImportPackage))
            {
                ImportPackageValidationStatusMsg = string.Format(CultureInfo.CurrentUICulture,
                    Resources.ValidatingImportFile, FilePathImportPackage);
                // The package stays invalid and OK stays disabled until the new validator's result
                // arrives.
                _ImportPackageIsValid = false;
                IsOKEnabled = false;
                if (_ZipValidator != null)
                {
                    // The replaced validator is detached before Cancel so that its completion
                    // cannot reach the handler. _IsCancelled is not set here, so a later
                    // CancelClicked can still cancel the new validator.
                    _ZipValidator.ValidationCompleted -= zipValidator_ValidationCompleted;
                    _ZipValidator.Cancel();
                }
                _ZipValidator = new ZipFileValidator(FilePathImportPackage);
                _ZipValidator.ValidationCompleted += zipValidator_ValidationCompleted;
                _ZipValidator.Validate();
            }
            else
            {
                ImportPackageValidationStatusMsg = Resources.ImportFileIsNotValid;
                IsOKEnabled = false;
            }
        }

        private bool IsNotRunningOnDispatcher()
        {
            try
            {
                // CheckAccess is true on the dispatcher's own thread. A Win32Exception is treated
                // as being on the UI thread, so the result is handled inline.
                return !_UiDispathcer.CheckAccess();
            }
            catch (Win32Exception) //For tests
            {
                return false;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        //helper method
        //OnPropertyChanged - to raise an INotifyPropertyChanged event   
        internal void OnPropertyChanged(string propertyName)
        {
            // The local copy guards against the last handler unsubscribing between the null check
            // and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
