using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Sync.Manager.Shared;
using RestSharp;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for TaskPropertiesDialog.xaml
    /// </summary>
    public partial class TaskPropertiesDialog : Window
    {
        private const string MyData = "My Data";
        /// <summary>
        /// Paths on the data server use "||" for the root and "|" between levels. Data is a prefix
        /// of SubDataUsers and SubFolderWorkspaces, so the order of the checks in
        /// DataServerPathValidator decides which rule applies to a path.
        /// </summary>
        private const string Data = "||Data";
        private const string SubDataUsers = "||Data|Users";
        private const string SubFolderData = "Data";
        private const string Network = "||Network";
        private const string WorkspacesName = "Workspaces";
        private const string SubFolderWorkspaces = "||Data|Workspaces";
        
        /// <summary>
        /// These are static, so they are shared by every instance of this dialog. The next dialog
        /// opens its pickers at the folder last chosen in any instance.
        /// </summary>
        private static string DefaultFileSystemPath;
        private static BackboneDataPointer DefaultDataServerPath;
        private static InkFolderModel DefaultInkFolder;
        
        private RemoteBrowserClientModel _RemoteBrowserClientModelInstance;
        private OpenFolderDialog _DataServerFolderPicker;
        private OpenInkFolderDialog _InkFolderPicker;
        private string TitleAdd = Properties.Resources.TaskPropertyDlgTitleAddTask;
        private string TitleEdit = Properties.Resources.TaskPropertyDlgTitleEditTask;
        private Guid _TaskId;
        private SyncTaskDefinitionCore _TaskDefinition;
        private SyncServiceInstanceClientDataModel _SyncServiceModel;
        private DialogState state;
        private string _ApiKeyClipboardStr = string.Empty;
        private DsToFileSystemPathValidationRule _DsToFileSystemPathValidation = new DsToFileSystemPathValidationRule();
        private DataServerPathValidationRule _DsPathValidation = new DataServerPathValidationRule();

        /// <summary>
        /// The enum Dialog State which defines how the 
        /// Source or Destination properties to display to the user
        /// </summary>
        public enum DialogState
        {
            Add,
            Edit
        }

        /// <summary>
        /// Constructor for the TaskPropertiesDialog which initializes
        /// the Window and sets the SetupInkApiCommand
        /// </summary>
        public TaskPropertiesDialog()
        {
            InitializeComponent();
            // Define and setup the commands that the Task Properties needs
            CommandBindings.Add(new CommandBinding(SyncManagerCommands.SaveTaskDefinitionCommand, ExecutedSaveTaskDefinitionCommand, CanExecuteSaveTaskDefinitionCommand));
            CommandBindings.Add(new CommandBinding(SyncManagerCommands.Copy, ExecutedApiCopyCommand, CanExecuteApiCopyCommand));
            CommandBindings.Add(new CommandBinding(SyncManagerCommands.Paste, ExecuteApiPasteCommand, CanExecuteApiPasteCommand));
            CommandBindings.Add(new CommandBinding(SyncManagerCommands.TestInkConnectionCommand, ExecuteTestInkConnectionCommand, CanExecuteTestInkConnectionCommand));
        }
        /// <summary>
        /// Function to check that the system clipboard contains an ink
        /// API key
        /// </summary>
        /// <returns>bool where true is the clipboard contains an ink API key
        /// and false if it does not</returns>
        public bool ClipboardHasInkApiKey()
        {
            try
            {
                // only check for a string in the clipboard, no other formats
                string s = Clipboard.GetText().Trim();
                // the the str has a new line. it is not the api key
                if(s.Contains("\n") || s.Contains("\r"))
                {
                    return false;
                }
                // returns true if the length of the Ink API key is correct
                return ! string.IsNullOrEmpty(s) && s.Length == 342;
            }
            catch(System.Exception ex)
            { 
                // some error like access rights in the clipboard
                // The exception is discarded, not crashing the app. The command will fail anyway
                return false;
            }
        }
        /// <summary>
        /// Function that gets the ink API key from the clipboard
        /// </summary>
        /// <returns>the clipboard ink API as a string</returns>
        public string ClipboardInkApiData()
        {
            // The key check runs again here because the clipboard can change between CanExecute
            // and Execute. If it fails, the caller receives an empty string.
            if(ClipboardHasInkApiKey()) 
            {
                try
                {
                    return Clipboard.GetText().Trim();
                }
                catch (System.Exception)
                {
                    // some error like access rights in the clipboard
                    // The exception is discarded, not crashing the app. The command will fail anyway
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Function that clears both the Selected Folder and the
        /// InkFolders
        /// </summary>
        private void ClearSelections()
        { 
            // The fetched folder list and the stored folder or gallery name and id are cleared
            // together. This keeps ids from a previous key or URL from outliving it.
            _TaskDefinition.InkFolders.Clear();
            _SelectedFolderTextBlock.Text = string.Empty;
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            { 
                _TaskDefinition.InkSourceGallery.GalleryName = string.Empty;
                _TaskDefinition.InkSourceGallery.GalleryGuid = Guid.Empty;
            } 
            else
            {
                _TaskDefinition.InkFolderInfo.FolderName = string.Empty;
                _TaskDefinition.InkFolderInfo.FolderGuid = Guid.Empty;
            }

        }

        // called when the Paste command is executed
        void ExecuteApiPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The earlier selection is cleared before the new key is written. When GetData runs,
            // it then finds no stale folder or gallery id to match against the new listing.
            if(ClipboardHasInkApiKey())
            {
                // clear all settings as a new api key has been
                // pasted into the Clipboard
                ClearSelections();
                // apply the clipboard data to the Url and Api key textbox
                if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
                {
                    _APIGalleryKeyTextBox.Text = ClipboardInkApiData();
                }
                else
                {
                    _APIFolderKeyTextBox.Text = ClipboardInkApiData();
                }
                // gather the content
                // Performed asynchronously because the RestSharp
                // is synchronous call that would hang the dialog till the call is over
                GetData();            
            }
        }

        /// <summary>
        /// Async call to get the proper data back from the InkApi,
        /// either a Gallery with the Galleries or a Folder with a list
        /// of folders and files
        /// </summary>
        private async void GetData()
        {
            // GetGalleryData and GetFolderData are async void and are not awaited. Each one runs
            // up to its first await and then returns, so GetData finishes before the HTTP reply
            // arrives.
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                GetGalleryData();
            }
            else
            {
                GetFolderData();
            }
        }

        /// <summary>
        /// Function to make sure a partial URL for the HFS API
        /// is correctly defined
        /// </summary>
        /// <param name="inkAssembledUrl">string: url to that is being
        /// checked for complete and correct formation</param>
        /// <returns>string: string of complete url or empty url if
        /// </returns>
        private string CleanUpInkUrl(string inkAssembledUrl)
        {
            // a url to ink hfs is necessarily to call ink
            if (string.IsNullOrEmpty(inkAssembledUrl.Trim()))
            {
                // A blank or whitespace-only URL stays empty. GetFolderData and GetGalleryData
                // skip the request when the text is empty.
                return string.Empty;
            }

            if (! inkAssembledUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                if (inkAssembledUrl.Contains("://"))
                {
                    inkAssembledUrl = inkAssembledUrl.Substring(inkAssembledUrl.IndexOf("://") + 3);
                }
                inkAssembledUrl = "https://" + inkAssembledUrl;
            }

            if (inkAssembledUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                inkAssembledUrl = inkAssembledUrl.Substring(0, inkAssembledUrl.Length - 1);
            }

            if (!inkAssembledUrl.Contains("/api/") && !inkAssembledUrl.EndsWith(".Ink", StringComparison.OrdinalIgnoreCase))
            {
                inkAssembledUrl += ".ink";
            }

            return inkAssembledUrl;
        }

        /// <summary>
        /// Async funciton that creates all the necessary instance, strings and structure
        /// to call RestSharp to access an INK HFS API for folder and files.
        /// </summary>
        private async void GetFolderData()
        { 
            _TaskDefinition.InkFolders.Clear();
            // With an empty URL nothing is requested, and the folder list cleared just above stays
            // empty.
            if (!string.IsNullOrEmpty(_inkFolderURL.Text))
            {
                UpdateFolderStatus(MessageResources.InkConnecting);
                // create the url from the supplied URL
                var url  = CleanUpInkUrl(_inkFolderURL.Text);
                // Writing the cleaned URL back raises TextChanged, which stores it in
                // InkFolderInfo.Url as well.
                _inkFolderURL.Text = url;
                // assemble the URL of the call *FOLDER* into hfs
                if (! url.Contains("/api/"))
                {
                    url = String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", _inkFolderURL.Text, "/api/folders/v4/?parentfolder=fd3850eb-ecf8-41ab-b5f0-b15345fc2f01", "&fields=id,name,description&max=50");
                }

                // create the RestSharp client via this class from
                // that HFS call *URL HERE
                RestClient restClient = null;
                try
                {
                    restClient  = new RestClient(url);
                }
                catch(Exception ex)
                {
                    System.Windows.MessageBox.Show("Error initializing connection: " + ex.Message);
                    return;
                }
                restClient.Timeout = -1;
                // create the restsharp request type GET to the url with parameters
                var request = new RestRequest(Method.GET);
                // add the API KEY that the HFS instance has for this user
                request.AddHeader(MessageResources.InkAPIKey, _APIFolderKeyTextBox.Text);
                request.AddParameter(MessageResources.InkTextPlain, string.Empty, ParameterType.RequestBody);
                // This property is process-wide. Setting it before each call makes every later
                // ServicePointManager-based connection in the process use TLS 1.2 only.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // first call comes back; there might be more to come, which is signaled
                // by a continuation token in the returned data
                var restResponse = await restClient.ExecuteAsync<FolderRoot>(request); 
                // check for that ststus code returned.
                if (restResponse.StatusCode.Equals(HttpStatusCode.OK))
                { 
                    // get the folder contents from the deserialized response
                    if (restResponse.Data != null && restResponse.Data.Contents != null)
                    {
                        UpdateFolderStatus(MessageResources.InkConnected);
                        _TaskDefinition.InkFolders.Clear();
                        // get the saved folderGuid of the task definition
                        var id = _TaskDefinition.InkFolderInfo.FolderGuid;
                        string selectedFolderId = id.ToString();
                        List<FolderContent> resultList = restResponse.Data.Contents;
                        // Pagination is followed only after a successful first page. An empty or
                        // missing token means the first page was the whole result.
                        if (!string.IsNullOrEmpty(restResponse.Data.ContinuationToken))
                        {
                            // paginated data, needs more data grabs from the server
                            var continueToken = restResponse.Data.ContinuationToken;
                            // loop until all results are bound and the continuationtoken is empty meaning
                            // the server has delivered all the data
                            do
                            {
                                try
                                {
                                    // create the url for the next call
                                    string newUrl = String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", url, "&continue=", continueToken);
                                    // create the next call to the server for more data
                                    restClient = new RestClient(newUrl);
                                    restClient.Timeout = -1;
                                    request = new RestRequest(Method.GET);
                                    request.AddHeader(MessageResources.InkAPIKey, _APIFolderKeyTextBox.Text);
                                    request.AddParameter(MessageResources.InkTextPlain, string.Empty, ParameterType.RequestBody);
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                    restResponse = await restClient.ExecuteAsync<FolderRoot>(request); 
                                    // get the next continue token
                                    continueToken = restResponse.StatusCode.Equals(HttpStatusCode.OK) ? restResponse.Data.ContinuationToken : null;
                                    // if the data is sure (check with 200).
                                    // assemble the folders and files in a list<Processed> to be used later for
                                    // for display.
                                    if (restResponse.StatusCode.Equals(HttpStatusCode.OK))
                                    {
                                        if (restResponse.Data.Contents != null)
                                        {
                                            var folderList = restResponse.Data.Contents;
                                            // sort the folders and files based on name (not based on ascii format here)
                                            var sortedListOfFolders = folderList.OrderBy(f => f.Name).ToList();
                                            foreach (var folder in sortedListOfFolders)
                                            {
                                                resultList.Add(folder);
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // stop requesting further pages
                                    break;
                                }
                            } while (!string.IsNullOrEmpty(continueToken));
                        }
                        // Sort here
                        var sortedList = resultList.OrderBy(f => f.Name).ToList();
                        for (int b = 0; b < sortedList.Count; b++)
                        {
                            _TaskDefinition.InkFolders.Add(sortedList[b]);
                            // compare the id of the saved selected folder id and set the UI to show it
                            // was selected already
                            if (selectedFolderId.Equals(sortedList[b].Id, StringComparison.OrdinalIgnoreCase))
                            {
                                _SelectedFolderTextBlock.Text = sortedList[b].Name;
                            }
                        }
                        // update the Task Dialog UI to show the folders where retrieved successfully
                        UpdateFolderStatus(MessageResources.InkFoldersLoaded);
                    }
                    else
                    {
                        // folder was empty of data / is legal for some reason but not a problem
                        UpdateFolderStatus(MessageResources.InkNoFolders);
                    }
                }
                else
                {
                    // the API KEY for the ink server is wrong / either all set to false or probably an error
                    // on properly using the API KEY for the folder
                    UpdateFolderStatus(Properties.Resources.UnauthorizedInkResource);
                }
            }
        }
        /// <summary>
        /// Async function to make the call to Ink for a structured Gallery Data
        /// as a structue data (JSON file) and then converts into the SyncManager
        /// GalleryRoot structure to use within the SyncManager com module
        /// </summary>
        private async void GetGalleryData()
        {
            if (!string.IsNullOrEmpty(_inkGalleryURL.Text))
            {
                // format and get a proper URL for the HFS gallery call API
                var url = CleanUpInkUrl(_inkGalleryURL.Text);
                _inkGalleryURL.Text = url;
                // URL had not HFS gallery api command, give it that one
                if (!url.Contains("/api/galleries/"))
                {
                    // The gallery request asks for at most 500 entries, and this path reads no
                    // continuation token. Only the first page is listed.
                    url = string.Format("{0}{1}{2}", _inkGalleryURL.Text, "/api/galleries/v4/", "?fields=id,name,description&max=500");
                }
                // Set directly and through UpdateFolderStatus, so the status holds even if
                // SyncTaskType has changed in the meantime.
                TaskDefinition.InkSourceGallery.InkStatus = MessageResources.InkConnecting;
                this.UpdateFolderStatus(MessageResources.InkConnecting);
                try 
                { 
                    // use the RESTSharp class to get the data from the HFS gallery call.
                    var restClient = new RestClient(url);
                    restClient.Timeout = -1;
                    var request = new RestRequest(Method.GET);
                    // Need the API KEY that the HFS returns to secure the call
                    request.AddHeader(MessageResources.InkAPIKey, _APIGalleryKeyTextBox.Text);
                    request.AddParameter(MessageResources.InkTextPlain, string.Empty, ParameterType.RequestBody);
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var restResponse = await restClient.ExecuteAsync<GalleryRoot>(request);
                    // A non-OK status sets InkStatus to the unauthorized text. A save is then
                    // possible only through the SourceDataServer.Path and
                    // GalleryName check.
                    if (restResponse.StatusCode.Equals(HttpStatusCode.OK))
                    {
                        if(restResponse.Data.Contents != null)
                        {
                            TaskDefinition.InkSourceGallery.InkStatus = MessageResources.InkConnected; 
                            this.UpdateFolderStatus(MessageResources.InkConnected);
                            // The combo box's ItemsSource is bound to InkGalleries, so index i in
                            // sortedList is also index i in the combo.
                            _TaskDefinition.InkGalleries.Clear();
                            var resultList = restResponse.Data.Contents;
                            var sortedList = resultList.OrderBy(f => f.Name).ToList();
                            for (int i = 0; i < sortedList.Count; i++)
                            {
                                _TaskDefinition.InkGalleries.Add(sortedList[i]);
                                if (_TaskDefinition.InkSourceGallery != null)
                                {
                                    // get the gallery name
                                    if (_TaskDefinition.InkSourceGallery.GalleryGuid.ToString().Equals(sortedList[i].Id, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Setting SelectedIndex raises
                                        // _InkGalleryCombo_SelectionChanged. That handler writes
                                        // the URL, key, name, guid and description back into
                                        // InkSourceGallery.
                                        _InkGalleryCombo.SelectedIndex = i;
                                    }
                                }
                            }
                            TaskDefinition.InkSourceGallery.InkStatus = MessageResources.InkGalleriesLoaded;
                            this.UpdateFolderStatus(MessageResources.InkGalleriesLoaded);
                        }
                        else
                        {
                            this.UpdateFolderStatus(MessageResources.InkNoGalleries);
                            TaskDefinition.InkSourceGallery.InkStatus = MessageResources.InkNoGalleries;
                        }
                    }
                    else
                    {
                        this.UpdateFolderStatus(Properties.Resources.UnauthorizedInkResource);
                        TaskDefinition.InkSourceGallery.InkStatus = Properties.Resources.UnauthorizedInkResource;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Error initializing connection to Ink: " + ex.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Helper function to update the Dialog based on the current
        /// selections in the combo box for destination/source
        /// </summary>
        /// <param name="status">string: text that describes the
        /// current state of the selections</param>
        private void UpdateFolderStatus(string status)
        {
            // The status text is also stored on the model. CanExecuteSaveTaskDefinitionCommand
            // compares it with the resource strings to enable saving. Task types other than
            // Gallery and Folder ignore the call.
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                _TaskDefinition.InkSourceGallery.InkStatus = status;
                _InkGalleryStatus.Text = status;
            }
            else if (_TaskDefinition.SyncTaskType == TaskType.Folder)
            {
                _TaskDefinition.InkFolderInfo.InkStatus = status;
                _InkFolderStatus.Text = status;
            }
        }
        /// <summary>
        /// Function to test if the connection is valid
        /// </summary>
        /// <param name="isInkGallery">bool: if it is an Ink Gallery
        /// type</param>
        private async void TestConnection(bool isInkGallery)
        {
            // isInkGallery is not read here. GetData picks the request from the current
            // SyncTaskType instead.
            GetData();
        }
        /// <summary>
        /// Helper function to the decide if the menu and associated
        /// commands are active or disabled
        /// </summary>
        /// <param name="sender">object: caller responsible for the
        /// call</param>
        /// <param name="e">CanEecuteRoutedEventArgs: structure holding
        /// information</param>
        void CanExecuteApiPasteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ClipboardHasInkApiKey();
        }
        /// <summary>
        /// Determines where to enable or disable the copy button
        /// based on the presence of a task instance (single) and 
        /// whether the string instance that holds the text is valid
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">CanExecuteRoutedEventArgs: structure holding
        /// event data</param>
        void CanExecuteApiCopyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Figure where the command and copy clipboard button can be enabled
            if (_TaskDefinition != null)
            {
                // When _TaskDefinition is null, CanExecute keeps its default of false.
                if(_TaskDefinition.SyncTaskType == TaskType.Gallery)
                {
                    e.CanExecute = !string.IsNullOrEmpty(_APIGalleryKeyTextBox.Text);
                }
                else
                {
                    e.CanExecute = !string.IsNullOrEmpty(_APIFolderKeyTextBox.Text);
                }
            }
        }

        /// <summary>
        /// Handler for the Copy command
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">ExecutedRoutedEventArgs: structure containing
        /// event data</param>
        void ExecutedApiCopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// Function to set the SyncTask ID to the instance that
        /// is the task definition dialog
        /// </summary>
        public Guid TaskId
        {
            get { return _TaskId; }
            set { _TaskId = value; }
        }
        /// <summary>
        /// Function which gets the current selected Source/Destination
        /// selection from the UI and sets it to the class value for
        /// SyncTaskDefinition structure
        /// </summary>
        public SyncTaskDefinitionCore TaskDefinition
        {
            get { return _TaskDefinition; }
            set
            {
                // The order below matters. State must be set first for the title to gain the task
                // name. SyncServiceModel and TaskId must be set first because
                // ForceUpdateSourceBinding passes them into the name validation rule.
                _TaskDefinition = value;
                MainGrid.DataContext = _TaskDefinition;

                if (_TaskDefinition != null && state == DialogState.Edit)
                {
                    // This appends to the current Title. Assigning TaskDefinition twice in Edit
                    // state appends the name twice.
                    this.Title = string.Format("{0}: {1}", Title, _TaskDefinition.Name);
                }

                // Update the binding for the task definition
                ForceUpdateSourceBinding();
                // Check the settings here.
                CheckForInkFolderDefinition();
            }
        }

        /// <summary>
        /// Function to populate the Settings and connect to the Gallery and Folders
        /// for a specific Source or Destination that is supported
        /// </summary>
        private void CheckForInkFolderDefinition()
        {
            // call the Ink API/Load the settings depending on the current
            // selections in the SOurce/Destination combo box
            if (_TaskDefinition != null && _TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                // An automatic connection happens only for a fully defined saved gallery: a
                // non-empty guid, API key and URL.
                if ((_TaskDefinition.InkSourceGallery.GalleryGuid != Guid.Empty) && (!string.IsNullOrEmpty(_TaskDefinition.InkSourceGallery.ApiKey)) && (!string.IsNullOrEmpty(_TaskDefinition.InkSourceGallery.Url)))
                {
                    _SelectedFolderTextBlock.Text = _TaskDefinition.InkSourceGallery.GalleryName;
                    this.TestConnection(true);
                }
            }
            else if (_TaskDefinition != null && _TaskDefinition.SyncTaskType == TaskType.Folder)
            {
                // The same rule applies to folders: guid, key and URL must all be present before
                // the listing is fetched on load.
                if ((_TaskDefinition.InkFolderInfo.FolderGuid != Guid.Empty) && (!string.IsNullOrEmpty(_TaskDefinition.InkFolderInfo.ApiKey)) && (!string.IsNullOrEmpty(_TaskDefinition.InkFolderInfo.Url)))
                {
                    _SelectedFolderTextBlock.Text = _TaskDefinition.InkFolderInfo.FolderName;
                    this.TestConnection(false);
                }
            }
        }

        /// <summary>
        /// The SyncServiceModel used by this dialog
        /// This dialog use the model to understand where the SyncManager COM module is located
        /// <see cref="SyncServiceInstanceClientDataModel"/>
        /// </summary>
        public SyncServiceInstanceClientDataModel SyncServiceModel
        {
            get { return _SyncServiceModel; }
            set
            {
                _SyncServiceModel = value;
                // The remote browse button is shown only when the sync service instance runs
                // remotely.
                _RemoteBrowserClientModelInstance = _SyncServiceModel.RemoteBrowserModelInstance;
                if (_RemoteBrowserClientModelInstance.IsServiceInstanceRemote)
                {
                    _FileSystemPathRemoteButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _FileSystemPathRemoteButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Sets the state of the dialog, which defines its title
        /// and whether the direction can be changed
        /// </summary>
        public DialogState State
        {
            set
            {
                // state defaults to Add, the first enum value, if this setter is never called.
                state = value;
                switch (state)
                {
                    case DialogState.Add:
                        Title = TitleAdd;
                        _DirectionCombo.IsEnabled = true;
                        break;
                    case DialogState.Edit:
                        Title = TitleEdit;
                        // In Edit mode the direction is fixed, so a saved task keeps its type.
                        _DirectionCombo.IsEnabled = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Function to execute the special Save
        /// TaskDefintion command based on the settings
        /// in the UI
        /// </summary>
        /// <param name="sender">
        /// object: caller of this function
        /// </param>
        /// <param name="e">
        /// CanExecuteRoutedEventArgs: structure holding the data
        /// for the button click or menu choice that initiated the command execution
        /// </param>
        static void CanExecuteSaveTaskDefinitionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command handlers are static. The dialog is recovered from the sender, which is
            // the window that owns the CommandBinding.
            TaskPropertiesDialog dialog = sender as TaskPropertiesDialog;
            bool bRes = false;
            if (dialog != null)
            {
                // set pointers to the binding expressions of the UI textboxes/combobox controls to cleanly enable/disable the save button
                var task = BindingOperations.GetBindingExpressionBase(dialog._TaskNameTextBox, TextBox.TextProperty);
                var sourceFs = BindingOperations.GetBindingExpressionBase(dialog._FileSystemPathTextBox, TextBox.TextProperty);
                var sourceDataServer = BindingOperations.GetBindingExpressionBase(dialog._DataServerPathTextBox, TextBox.TextProperty);

                // check if it if the button should be enabled
                if (sourceDataServer == null || sourceFs == null || task == null)
                {
                    bRes = false;
                    e.CanExecute = false;
                    return;
                }
                // Check that the UI combo box for the task type is allowed
                // and that the necesary source and destination are set wiht the right types
                if (dialog.TaskDefinition.SyncTaskType == TaskType.Gallery)
                {
                    // For galleries, a data-server path and a gallery name must both be set.
                    bRes = ( (! string.IsNullOrEmpty(dialog.TaskDefinition.SourceDataServer.Path)) &&      // check the destination of the server folder has been chosen
                    (!string.IsNullOrEmpty(dialog.TaskDefinition.InkSourceGallery.GalleryName))                                   // check that the REST call was made and the gallery name was retrieved
                    );
                }
                else if (dialog.TaskDefinition.SyncTaskType == TaskType.Folder)
                {
                    // For folders, a "connected" status alone enables saving. A "folders loaded"
                    // status also needs a data-server path and a folder name.
                    bRes = (dialog.TaskDefinition.InkFolderInfo.InkStatus.Equals(MessageResources.InkConnected)) || (dialog.TaskDefinition.InkFolderInfo.InkStatus.Equals(MessageResources.InkFoldersLoaded) &&     // Folders from Ink are loaded
                                (!string.IsNullOrEmpty(dialog.TaskDefinition.SourceDataServer.Path)) &&                                                                                                   // and a DS Path to a folder on the data-server has been chosen
                                (!string.IsNullOrEmpty(dialog.TaskDefinition.InkFolderInfo.FolderName))                                                                                                   // and the folder in the list has been chosen
                                );
                }
                else
                {
                    var item = dialog.TaskDefinition;
                    if (item == null || item.SourceFileSystem == null || item.SourceDataServer == null)
                    {
                        bRes = false;
                    }
                    else
                    {
                        // avoid double calling the validate part - bug #14397-C18-CU2 
                        string fsPath = item.SourceFileSystem.Path;
                        string dsPath = item.SourceDataServer.Path;
                        bool isValidFsPath = dialog._DsToFileSystemPathValidation.Validate(fsPath, CultureInfo.InvariantCulture) == ValidationResult.ValidResult;
                        bool isValidDsPath = dialog._DsPathValidation.Validate(dsPath, CultureInfo.InvariantCulture) == ValidationResult.ValidResult;
                        // Saving is enabled only when none of the three bindings has an error and
                        // both paths pass their rules.
                        bRes = sourceDataServer.HasError || sourceFs.HasError || task.HasError || !isValidFsPath || !isValidDsPath ? false : true;
                    }
                }
            }
            e.CanExecute = bRes;
        }
        /// <summary>
        /// Function to run the save structure
        /// </summary>
        /// <param name="sender">
        /// object: caller of this function
        /// </param>
        /// <param name="e">
        /// CanExecuteRoutedEventArgs: structure holding the data
        /// for the button click or menu choice that initiated the command execution
        /// </param>
        static void ExecutedSaveTaskDefinitionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TaskPropertiesDialog _this = sender as TaskPropertiesDialog;
            // Setting DialogResult closes the modal window. The caller reads TaskDefinition
            // afterwards.
            _this.DialogResult = true;
        }
        /// <summary>
        /// Cancel button click cancels the edit 
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Force the validations the be re-checked as the Blind has it done after loading
        /// This is to make the Save button reflects the validation status correctly
        /// the data is partially loaded when validations are checked the first time
        /// </summary>
        private void ForceUpdateSourceBinding()
        {
            // A new TaskNameValidationRule is added on every call, so repeated TaskDefinition
            // assignments stack rules on the same binding.
            var binding = BindingOperations.GetBinding(_TaskNameTextBox, TextBox.TextProperty);
            // TaskView cannot be empty - bug #13595-C17SP1
            var taskNameValidationRule = new TaskNameValidationRule { Model = SyncServiceModel, TaskId = TaskId };
            binding.ValidationRules.Add(taskNameValidationRule);

            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                // Filling these boxes raises their TextChanged handlers, which write the same
                // values back into the model.
                _inkGalleryURL.Text = _TaskDefinition.InkSourceGallery.Url;
                _APIGalleryKeyTextBox.Text = _TaskDefinition.InkSourceGallery.ApiKey;
            }

            if (_TaskDefinition.SyncTaskType == TaskType.Folder)
            {
                _inkFolderURL.Text = _TaskDefinition.InkFolderInfo.Url;
                _APIFolderKeyTextBox.Text = _TaskDefinition.InkFolderInfo.ApiKey;
                // Setting IsChecked raises Checked or Unchecked, which write the same value back
                // into InkFolderInfo.IncludeSubfolders.
                _IncludeSubfoldersCheckBox.IsChecked = _TaskDefinition.InkFolderInfo.IncludeSubfolders;
            }
        }
        /// <summary>
        /// Setup a calld to the Folder Browser to display the Local file system
        /// Event handler for the Source/Destination File system
        /// folder browse button. Executes the Windows Folder selction
        /// dialog which allows for local folder browsing. Once the user
        /// chooses a folder to set the source/destination, this handler
        /// takes that value and sets the source/destination to that 
        /// value in the Task Properties
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">RoutedEventArgs: structure with event data
        /// </param>
        private void _FileSystemPathButton_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new FolderBrowserDialogEx();
            fbd.Description = Properties.Resources.SelectAFolder;
            fbd.ShowNewFolderButton = true;
            // The starting folder comes from the text box if it is non-empty, otherwise from the
            // last folder picked.
            fbd.SelectedPath = DefaultFileSystemPath;
            if (!string.IsNullOrEmpty(DefaultFileSystemPath))
            {
                fbd.SelectedPath = DefaultFileSystemPath;
            }
            if (!string.IsNullOrEmpty(_FileSystemPathTextBox.Text))
            {
                fbd.SelectedPath = _FileSystemPathTextBox.Text;
            }
            // show the windows forms folder picker
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // get/convert to a unc path
                string path = WNetHelper.ConvertPathToUnc(fbd.SelectedPath);
                UpadateLabel(path);
                // A UNC path needs network credentials. When no user name is stored, the network
                // access command is raised, but the path is still accepted.
                if (path.StartsWith("\\\\") && !IsNetworkAccessDefined())
                {
                    SyncManagerCommands.NetworkAccessInfo.Execute(null, this);
                }
                // check the service instance if is running elsewwhere
                if (_RemoteBrowserClientModelInstance.IsServiceInstanceRemote && path.Contains(':'))
                {
                    ShowPathWarning();
                }
                // set the path to textbox and binding
                _FileSystemPathTextBox.Text = path;
                DefaultFileSystemPath = path;

            }
        }
        /// <summary>
        /// Method to execuve the DataServerFolderPicker when the data in the 
        /// source/destination requires a "My Data" or otherwise Lattice Data Server
        /// folder path be chosen. This information is set in the task properties
        /// as a static path. Once the user chooses a folder, that path is set in the
        /// SyncTaskDefintion for that task
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">Event data</param>
        private void _DataServerPathButton_Click(object sender, RoutedEventArgs e)
        {
            _DataServerFolderPicker = new OpenFolderDialog();
            // Create OpenFolderDialog
            // Configure open folder dialog box
            // pass the lattice server connection
            _DataServerFolderPicker.Server = SyncServiceModel.Connection;
            // lets the dialog to scroll be the last path set by last execution
            _DataServerFolderPicker.InitialFolder = (DefaultDataServerPath == null) ?
                DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.SyncService) : DefaultDataServerPath.FullPath;
            // dialog will short list the folders that can be chosen from within the data server model
            _DataServerFolderPicker.SelectionValidator = DataServerPathValidator;
            // Show open folder dialog box
            bool? result = _DataServerFolderPicker.ShowDialog();

            // Process open folder dialog box results
            if (result == true)
            {
                // The picker has already applied DataServerPathValidator to the chosen folder.
                if (_DataServerFolderPicker.SelectedFolder != null)
                {
                    string selectedFolder = _DataServerFolderPicker.SelectedFolder.FullPath;
                    _TaskDefinition.SourceDataServer.Path = selectedFolder;
                    DefaultDataServerPath = _DataServerFolderPicker.SelectedFolder;
                }
            }
        }
        /// <summary>
        /// Function to setup the pointer to the folder to browse for the Data Server
        /// folder
        /// </summary>
        /// <param name="pointerToFolder">BackboneDataPointer: pointer to the folder 
        /// to browse</param>
        /// <returns>bool: true if pointer is valid</returns>
        private bool DataServerPathValidator(BackboneDataPointer pointerToFolder)
        {
            // The direction is read from the combo box, which may differ from the saved task type
            // while the user edits.
            TaskType currentTaskType = TaskType.none;
            // get the direction combo value
            if (_DirectionCombo.SelectedValue != null)
            {
                currentTaskType = (TaskType)_DirectionCombo.SelectedValue;
            }
            // The previous message is cleared so only the reason for this folder is shown.
            _DataServerFolderPicker.SetMessage(string.Empty);
            if ((pointerToFolder == null) || !pointerToFolder.IsValid || pointerToFolder.Type != PointerType.Folder)
                return false;
            BackboneDataFolder folder = SyncServiceModel.Connection.GetFolder(pointerToFolder);
            if (folder == null)
            {
                _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationPathIsNotFolder);
                return false;
            }
            // Folders under ||Network are never selectable.
            if (folder.Pointer.FullPath.StartsWith(Network, StringComparison.InvariantCultureIgnoreCase))
            {
                _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationPathIsSystemFolder);
                return false;
            }
            
            // Added secondary condition for Bug #18879-C18 to avoid double check for Path into that folder
            if (string.Compare(folder.Pointer.FullPath, SubFolderWorkspaces, true) == 0)
            {
                _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationPathIsSystemFolder);
                return false;
            }
            // A folder named "My Data" at any level is accepted by name, ignoring case, with no
            // permission checks.
            if (string.Compare(folder.Name, MyData, true) == 0)
            {
                return true;
            }
            if (folder.Pointer.FullPath.StartsWith(SubDataUsers, StringComparison.InvariantCultureIgnoreCase))
            {
                // Under Users, any remaining path that contains "data", ignoring case, is accepted
                // without permission checks. Example: "||Data|Users|u1|Data" leaves "|u1|Data",
                // which is accepted.
                string folderPath = folder.Pointer.FullPath.Replace(SubDataUsers, string.Empty);
                if (folderPath.ToLower().Contains(SubFolderData.ToLower()))
                {
                    return true;
                }
            }
            // Other folders under ||Data are allowed only on a path containing "workspaces".
            // Folders outside ||Data fall through to the permission checks.
            if (folder.Pointer.FullPath.StartsWith(Data, StringComparison.InvariantCultureIgnoreCase))
            {
                // Sync should be able to select workspace sub folders
                // proceed only when the folder is workspace folder
                if (!folder.Pointer.FullPath.ToLower().Contains(WorkspacesName.ToLower()))
                {
                    _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationPathIsSystemFolder);
                    return false;
                }
            }
            bool folderNotPermitted = !BackboneDataPermissions.IsNewItemPermitted(folder);
            if (folderNotPermitted)
            {
                _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationPathIsSystemFolder);
                return false;
            }

            // check if we have delete permission in order to use NtMove API
            // file system tasks skip this check
            if (currentTaskType == TaskType.FileSystem)
            {
                return true;
            }
            bool permitted = SyncServiceModel.Connection.CanAppendPublish(folder) && SyncServiceModel.Connection.CanDelete(folder.Pointer);
            if (!permitted)
            {
                _DataServerFolderPicker.SetMessage(Properties.Resources.DataServerPathValidationNoWritePermission);
            }
            return permitted;
        }
        /// <summary>
        /// Function to display a warning for when the user selects a path
        /// </summary>
        private void ShowPathWarning()
        {
            MessageBox.Show(this, Properties.Resources.TaskPropertyDlgPathWarning, "Sync Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Function to display a remote browse window that allows the destination
        /// System Service to browse the local file systems of other physical and virtual
        /// machines
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">RoutedEventArgs: structure with details of event</param>
        private void _FileSystemPathRemoteButton_Click(object sender, RoutedEventArgs e)
        {
            RemoteBrowseWindow dlg = new RemoteBrowseWindow();
            dlg.Owner = this;
            dlg.Browser.Model = _RemoteBrowserClientModelInstance;
            bool? result = dlg.ShowDialog();

            // Process open folder dialog box results
            if (result == true)
            {
                // The remote browser returns a path on the service machine, so it is stored
                // without UNC conversion or warnings.
                string selectedFolder = dlg.Browser.SelectedItem.FullPath;
                _FileSystemPathTextBox.Text = selectedFolder;
                DefaultFileSystemPath = selectedFolder;
            }
        }
        /// <summary>
        /// Function to update path description Label 
        /// when local or remote if more than one instance
        /// </summary>
        /// <param name="path">The supplied folder path</param>
        private void UpadateLabel(string path)
        {
            string targetMachine = string.Empty;

            if (path != null)
            {
                // local unc
                if (!path.StartsWith("\\\\"))
                {
                    // targetMachine is computed only for non-UNC paths and is not used after this
                    // point.
                    targetMachine = _RemoteBrowserClientModelInstance.GetServiceMachineName();
                }
            }
       }

        /// <summary>
        /// Check if the network username and password access information is defined
        /// in the Sync Manager settings
        /// </summary>
        /// <returns>bool: true if the information is defined</returns>
        private bool IsNetworkAccessDefined()
        {
            return CheckNetAccessDefinition(SyncServiceModel.GetNetworkAccessInfo());
        }

        /// <summary>
        /// Check if network crendentials label in the User Interface
        /// is defined
        /// </summary>
        /// <param name="nc">NetworkCredential: network credentials sets in
        /// the UI</param>
        /// <returns>bool: true if the credentials are set</returns>
        private bool CheckNetAccessDefinition(NetworkCredential nc)
        {
            if (nc == null)
                return false;

            // A credential counts as defined when it has a user name. The password is not checked.
            if (string.IsNullOrEmpty(nc.UserName))
                return false;

            return true;
        }
        /// <summary>
        /// Event handler to disable/enable the folder picker buttons when the
        /// user change the Source/Destination combo box
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">SelectionChangedEventArgs: structure with details
        /// about the event like what has been changed</param>
        private void _DirectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_DirectionCombo.SelectedValue != null)
            {
                TaskType type = (TaskType)_DirectionCombo.SelectedValue;
                // The file-system rule depends on the direction, so it must get the new type
                // before revalidating.
                _DsToFileSystemPathValidation.SyncTaskType = type;
                // Force revalidation
                var txt = _FileSystemPathTextBox.Text;
                if (!string.IsNullOrEmpty(txt))
                {
                    // Clearing and restoring the text pushes it through the binding again. This
                    // reruns validation against the new direction, and only for non-empty text.
                    _FileSystemPathTextBox.Text = string.Empty;
                    _FileSystemPathTextBox.Text = txt;
                }
                if (type.Equals(TaskType.Gallery) ||type.Equals(TaskType.Folder))
                {
                    // invalidate the tests for the folders and galleries
                    UpdateFolderStatus(MessageResources.InkNotConnected);
                }
            }
        }
        /// <summary>
        /// Prevent Keyboard events to avoid change comboBox selectedItem
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">TextCompositionEventArgs</param>
        private void _InkFolderCombo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var combo = sender as ComboBox;
            // Typing opens the drop-down. The event is not marked handled, so the text still
            // reaches the combo box.
            combo.IsDropDownOpen = true;
        }

        /// <summary>
        /// Prevent Keyboard events to avoid change comboBox selectedItem
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">TextCompositionEventArgs</param>
        private void _InkGalleryCombo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var combo = sender as ComboBox;
            combo.IsDropDownOpen = true;
        }
        /// <summary>
        /// Event handler for when the user changes the Ink Gallery Combo Box
        /// </summary>
        /// <param name="sender">object: caller of this function</param>
        /// <param name="e">SelectionChangedEventArgs: structure with details about
        /// the event that attached this event like what changed and what is the state
        /// of the selection</param>
        private void _InkGalleryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var itemChoosen = _InkGalleryCombo.SelectedValue;

            if (itemChoosen != null)
            {
                // Only a single newly added gallery is copied into the model. A cleared selection
                // leaves the stored gallery unchanged.
                if (e.AddedItems.Count == 1)
                {
                    var galleryContent = e.AddedItems[0] as GalleryContent; //gallery added value
                    if (galleryContent != null)
                    {
                        TaskDefinition.InkSourceGallery.Url = _inkGalleryURL.Text;
                        TaskDefinition.InkSourceGallery.ApiKey = _APIGalleryKeyTextBox.Text;
                        TaskDefinition.InkSourceGallery.GalleryName = galleryContent.Name;
                        // new Guid throws if the service returns an id that is not in a Guid
                        // format.
                        TaskDefinition.InkSourceGallery.GalleryGuid = new Guid(galleryContent.Id);
                        TaskDefinition.InkSourceGallery.GalleryDescription = galleryContent.Description;
                    }
                }
            }

        }

        private void CanExecuteTestInkConnectionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Testing needs both a URL and an API key for the current type.
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                e.CanExecute = !string.IsNullOrEmpty(_inkGalleryURL.Text) && !string.IsNullOrEmpty(_APIGalleryKeyTextBox.Text);
            }
            else
            {
                e.CanExecute = !string.IsNullOrEmpty(_inkFolderURL.Text) && !string.IsNullOrEmpty(_APIFolderKeyTextBox.Text);
            }
        }

        private void ExecuteTestInkConnectionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.TestConnection(_TaskDefinition.SyncTaskType == TaskType.Gallery);
        }

        private void _inkURL_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            // The handler writes to the model for the current task type, whichever box raised it.
            // Both URL boxes use it.
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                _TaskDefinition.InkSourceGallery.Url = txtBox.Text;
            }
            else
            {
                _TaskDefinition.InkFolderInfo.Url = txtBox.Text;
            }
        }

        private void _APIKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                _TaskDefinition.InkSourceGallery.ApiKey = txtBox.Text;
            }
            else
            {
                _TaskDefinition.InkFolderInfo.ApiKey = txtBox.Text;
            }
        }

        private void _IncludeSubfoldersCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _TaskDefinition.InkFolderInfo.IncludeSubfolders = true;
        }

        private void _IncludeSubfoldersCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _TaskDefinition.InkFolderInfo.IncludeSubfolders = false;
        }

        private void _SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            OpenInkFolderDialog dialog = new OpenInkFolderDialog(TaskDefinition);
            bool? result = dialog.ShowDialog();

            // Process open folder dialog box results
            if (result == true)
            {
                // The folder path is preferred, and the plain folder name is used when no path is
                // returned.
                var folderPath = (string.IsNullOrEmpty(dialog.SelectedInkFolder.FolderPath)) ? dialog.SelectedInkFolder.FolderName : dialog.SelectedInkFolder.FolderPath;
                _SelectedFolderTextBlock.Text = folderPath;
                if (TaskDefinition.SyncTaskType == TaskType.Gallery)
                {
                    TaskDefinition.InkSourceGallery.GalleryName = folderPath;
                    TaskDefinition.InkSourceGallery.GalleryGuid = dialog.SelectedInkFolder.Id;
                }
                else
                {
                    TaskDefinition.InkFolderInfo.FolderName = folderPath;
                    TaskDefinition.InkFolderInfo.FolderGuid = dialog.SelectedInkFolder.Id;
                }
            }            
        }

        private void _inkFolderURL_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                _TaskDefinition.InkSourceGallery.Url = txtBox.Text;
            }
            else
            { 
                _TaskDefinition.InkFolderInfo.Url = txtBox.Text;
            }
        }

        private void InkURL_LostFocus(object sender, RoutedEventArgs e)
        {
            // The URL is normalized when the box loses focus. The resulting TextChanged stores the
            // normalized value in the model.
            if (_TaskDefinition.SyncTaskType == TaskType.Gallery)
            {
                _inkGalleryURL.Text = CleanUpInkUrl(_inkGalleryURL.Text);
            }
            else
            {
                _inkFolderURL.Text = CleanUpInkUrl(_inkFolderURL.Text);
            }
        }
    }
}
