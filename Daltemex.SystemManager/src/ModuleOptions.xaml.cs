/*
 * Code-behind for an options form that edits global and local data pipe settings, log server
 * defaults, the inactivity timeout and data pipe client certificates for a backbone connection.
 * Assigning Connection replaces both DataPipeSettings objects and moves the local-server event
 * subscriptions from the old connection to the new one. Values move between controls and settings
 * only on demand. ForceRefreshOnUIDataBindings pulls settings into the controls, and
 * DoApplySettings pushes control values back and then persists the client certificates.
 * Certificate selection opens a modal dialog whose list is filled by the local server's
 * certificate-list event rather than by the request call itself, through the shared
 * _clientCertificates collection and the current selector view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Common.Backbone;
using Daltemex.Common.Backbone.X509Certificates;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.SystemManager.DataPipeSetting;
using Daltemex.Module;
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.SystemManager
{
	/// <summary>
	/// Interaction logic for ModuleOptions.xaml
	/// </summary>
	public partial class OptionsForm
    {
        #region Members

        /// <summary>
        /// Holds the global deployment settings, which ConnectionChanged replaces with a new object
        /// for each connection; DoApplySettings and DoShowSettings do nothing while it is null.
        /// </summary>
        public static readonly DependencyProperty DataPipeSettingsProperty =
            DependencyProperty.Register("DataPipeSettings", typeof(DataPipeSettings), typeof(OptionsForm),
                                        new UIPropertyMetadata(DataPipeSettingsPropertyChanged));
        /// <summary>
        /// Local counterpart of DataPipeSettingsProperty, built with
        /// DataPipeDeploymentType.LocalSettings on the same connection; DoApplySettings also
        /// requires it to be non-null.
        /// </summary>
        public static readonly DependencyProperty LocalDataPipeSettingsProperty =
            DependencyProperty.Register("LocalDataPipeSettings", typeof(DataPipeSettings), typeof(OptionsForm),
                                        new UIPropertyMetadata(LocalDataPipeSettingsPropertyChanged));

        /// <summary>
        /// Raised by OnConfigurationChanged after the default log server selection has been
        /// reapplied; it is null-checked there, so having no subscribers is allowed.
        /// </summary>
        public event EventHandler<SystemManagerConfigurationEvents> ConfigurationChangeTriggered;

        private readonly ApplicationInactivityConfigurationViewModel
            _appInactivityViewModel = new ApplicationInactivityConfigurationViewModel();

        private readonly ConfigurationShim _ConfigurationShim = new ConfigurationShim();

        /// <summary>
        /// Application config key read once in the constructor to set the minimum inactivity
        /// duration.
        /// </summary>
        private const string MinimumInactivityTimeoutAppConfigKeyName = "MinimumInactivityTimeout";
        private BackboneConnection _Connection;
        /// <summary>
        /// Item source for the certificate selector grid; the certificate-list handler rebuilds it
        /// on each reply and clears it when no selector view model exists or the event carries no
        /// array.
        /// </summary>
        private ObservableCollection<ClientCertificateViewModel> _clientCertificates =
            new ObservableCollection<ClientCertificateViewModel>();
        /// <summary>
        /// View model of the most recent certificate selector dialog, updated by the
        /// certificate-list handler and CommandManager_RequerySuggested; it is not reset when the
        /// dialog closes.
        /// </summary>
        private ClientCertificateSelectorViewModel _currentCertificateSelectorViewModel;

        private LocalBackboneServer _LocalServer;
        private MainForm _MainForm;

        #endregion

        #region Properties

        public ApplicationInactivityConfigurationViewModel AppInactivityViewModel
        {
            get { return _appInactivityViewModel; }
        }

        public ConfigurationShim ConfigurationShim
        {
            get { return _ConfigurationShim; }
        }

        /// <summary>
        /// Get/Set the connection
        /// </summary>
        public BackboneConnection Connection
        {
            get { return _Connection; }
            set
            {
                // Only a non-null value that differs from the current one by Equals triggers the
                // swap, and assigning null is ignored. ConnectionChanging must run while
                // _Connection still holds the old connection so its handlers can be removed from
                // it.
                if ((_Connection == null && value != null) ||
                    (value != null && !_Connection.Equals(value)))
                {
                    ConnectionChanging();
                    _Connection = value;
                    ConnectionChanged();
                }
            }
        }

        public DataPipeSettings DataPipeSettings
        {
            get { return GetValue(DataPipeSettingsProperty) as DataPipeSettings; }
            set { SetValue(DataPipeSettingsProperty, value); }
        }

        public DataPipeSettings LocalDataPipeSettings
        {
            get { return GetValue(LocalDataPipeSettingsProperty) as DataPipeSettings; }
            set { SetValue(LocalDataPipeSettingsProperty, value); }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Create the options form
        /// </summary>
        /// <param name="mainForm"></param>
        /// <param name="localServer"></param>
        public OptionsForm(MainForm mainForm, LocalBackboneServer localServer)
        {
            InitializeComponent();

            _MainForm = mainForm;
            _LocalServer = localServer;

            // Index 0 is "No", so the default logging choice starts as No.
            _DefaultLoggingComboBox.Items.Add("No");
            _DefaultLoggingComboBox.Items.Add("Yes");
            _DefaultLoggingComboBox.SelectedIndex = 0;

            // Assigns the shared LogServersHelper list to the shim before the collection-changed
            // handlers below are attached.
            SetLogServers();

            _LogServerComboBox.SizeChanged += LogServerComboBox_SizeChanged;

            // Both the shim's collection and the helper's collection are watched, and a change in
            // either copies the helper list into the shim again and reselects the default log
            // server.
            _ConfigurationShim.LogServers.CollectionChanged += LogServers_CollectionChanged;
            LogServersHelper.LogServers.CollectionChanged += LogServers_CollectionChanged;
            _ConfigurationShim.ServerChangeTriggered += _ConfigurationShim_ServerChangeTriggered;

            // The view model's current duration, truncated to whole minutes by the int cast, is
            // the default argument of the config lookup; for example, 20.7 minutes is passed as
            // 20.
            int prelearnedDuration = (int)_appInactivityViewModel.InactivityDurationInMinutes;
            _appInactivityViewModel.MinimumInactivityDurationInMinutes =
                ConfigurationManager.ApplicationConfig.GetValue(MinimumInactivityTimeoutAppConfigKeyName,
                                                                prelearnedDuration);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the user's edits from the global and local controls into their DataPipeSettings
        /// by calling UpdateSource on each binding, then persists both client certificates. Nothing
        /// is written if either settings object is null. An exception stops the remaining steps and
        /// is reported in a message box, and updates already made are not undone.
        /// </summary>
        public void DoApplySettings()
        {
            if (DataPipeSettings == null || LocalDataPipeSettings == null)
                return;
            try
            {
                // This control list mirrors ForceRefreshOnUIDataBindings; a field added to one
                // must be added to the other so that it is both shown and saved.
                BindingOperations.GetBindingExpressionBase(_UseSecuredDataPipe, ToggleButton.IsCheckedProperty).
                    UpdateSource();

                BindingOperations.GetBindingExpressionBase(_CheckBoxUseDataPipe, ToggleButton.IsCheckedProperty).
                    UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxClientIdentifier, TextBox.TextProperty).UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxAddress, TextBox.TextProperty).UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxPort, TextBox.TextProperty).UpdateSource();

                BindingOperations.GetBindingExpressionBase(_TextBoxSecondaryAddress, TextBox.TextProperty).UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxSecondaryPort, TextBox.TextProperty).UpdateSource();
                BindingOperations.GetBindingExpressionBase(_CheckBoxUseSecondary, ToggleButton.IsCheckedProperty).
                    UpdateSource();

                // Local DP
                BindingOperations.GetBindingExpressionBase(_UseSecuredLocalDataPipe, ToggleButton.IsCheckedProperty).
                    UpdateSource();

                BindingOperations.GetBindingExpressionBase(_CheckBoxUseLocalDataPipe, ToggleButton.IsCheckedProperty).
                    UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxLocalClientIdentifier, TextBox.TextProperty).
                    UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxLocalAddress, TextBox.TextProperty).UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxLocalPort, TextBox.TextProperty).UpdateSource();

                BindingOperations.GetBindingExpressionBase(_TextBoxLocalSecondaryAddress, TextBox.TextProperty).
                    UpdateSource();
                BindingOperations.GetBindingExpressionBase(_TextBoxLocalSecondaryPort, TextBox.TextProperty).
                    UpdateSource();
                BindingOperations.GetBindingExpressionBase(_CheckBoxLocalUseSecondary, ToggleButton.IsCheckedProperty).
                    UpdateSource();

                // Runs only after every binding update has succeeded, so a failed binding leaves
                // the stored certificates unchanged.
                EnsureClientCertificateSettingsPersistence();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"{Daltemex.SystemManager.Properties.Resources.DP3ConfigCouldNotBeRetrieved}\n{ex.Message}",
                    Daltemex.SystemManager.Properties.Resources.SystemManager, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reloads the controls from the settings, but only once DataPipeSettings exists. Unlike
        /// RefreshUI, it shows failures to the user instead of tracing them.
        /// </summary>
        public void DoShowSettings()
        {
            if (DataPipeSettings != null)
            {
                try
                {
                    ForceRefreshOnUIDataBindings();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(
                        string.Format("{0}\n{1}", Daltemex.SystemManager.Properties.Resources.DP3ConfigCouldNotBeRetrieved,
                                      exception.Message),
                        Daltemex.SystemManager.Properties.Resources.SystemManager, MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Asks each existing settings object to refresh itself; the controls are not touched here.
        /// </summary>
        public void Refresh()
        {
            if (DataPipeSettings != null)
            {
                DataPipeSettings.Refresh();
            }

            if (LocalDataPipeSettings != null)
            {
                LocalDataPipeSettings.Refresh();
            }
        }

        /// <summary>
        /// Update the user interface.
        /// </summary>
        public void RefreshUI()
        {
            // Runs without checking whether the settings exist, and any exception is only written
            // to the data manager trace.
            try
            {
                ForceRefreshOnUIDataBindings();
            }
            catch (Exception exception)
            {
                DataPipeSetting.DataManagerTraceSources.DataManagerTraceSource.TraceEvent(TraceEventType.Error, 0,
                                                                                           "{0}", exception);
            }
        }

        /// <summary>
        /// The same assignment also runs in LogServers_CollectionChanged whenever either watched
        /// collection changes.
        /// </summary>
        public void SetLogServers()
        {
            ConfigurationShim.LogServers = LogServersHelper.LogServers;
        }

        /// <summary>
        /// The default views control and the pass phrase control take their models from the caller
        /// as untyped data contexts, and this form does not read those models itself.
        /// </summary>
        public void SetModelForDefaultViews(object modelDefaultViews)
        {
            defaultViewsControl.DataContext = modelDefaultViews;
        }

        public void SetModelForPassPhrase(object passPhraseModel)
        {
            _PassPhraseControl.DataContext = passPhraseModel;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// While a certificate selector is open, each requery raises CanExecuteChanged on its OK,
        /// Cancel and Refresh commands, and the casts skip any command that is not a
        /// DelegateCommand&lt;object&gt;. For example, once the list arrives,
        /// RefreshRequestInProgress becomes false and this call lets Refresh become enabled again.
        /// </summary>
        private void CommandManager_RequerySuggested(object sender, EventArgs e)
        {
            if (_currentCertificateSelectorViewModel != null)
            {
                var command = _currentCertificateSelectorViewModel.OKCommand as DelegateCommand<object>;
                var oCommand = _currentCertificateSelectorViewModel.CancelCommand as DelegateCommand<object>;
                var rCommand = _currentCertificateSelectorViewModel.RefreshListCommand as DelegateCommand<object>;

                if (command != null)
                {
                    command.RaiseCanExecuteChanged();
                }

                if (oCommand != null)
                {
                    oCommand.RaiseCanExecuteChanged();
                }

                if (rCommand != null)
                {
                    rCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// This method is called when the 'connection'
        /// property changes and the form is connected to 
        /// a new backbone.
        /// </summary>
        private void ConnectionChanged()
        {
            //DataPipe settings
            if (_Connection == null)
                throw new ArgumentNullException("Connection Argument is null in OptionsFormModule !");

            // New global and local settings objects are built from the new connection, and
            // assigning them through the dependency properties lets bindings to them pick up the
            // new objects.
            DataPipeSettings = new DataPipeSettings(_Connection, DataPipeDeploymentType.GlobalSettings);
            LocalDataPipeSettings = new DataPipeSettings(_Connection, DataPipeDeploymentType.LocalSettings);

            // Handlers are attached to the new connection's local server, and ConnectionChanging
            // removes them from the previous server before the next swap.
            _Connection.LocalServer.LicenseInformationChanged += _LocalServer_LicenseInformationChanged;
            _Connection.LocalServer.ReceivedDataPipeClientCertificateList += _LocalServer_ReceivedDataPipeClientCertificateList;

            // Applies the license-based enable state right away instead of waiting for the next
            // license change.
            UpdateDataPipeSettingsControlEnableState();
        }

        /// <summary>
        /// Resets the outgoing settings objects and detaches from the old local server before
        /// _Connection is replaced. On the first assignment there is nothing to detach.
        /// </summary>
        private void ConnectionChanging()
        {
            if (DataPipeSettings != null)
            {
                DataPipeSettings.Reset();
            }

            if (LocalDataPipeSettings != null)
            {
                LocalDataPipeSettings.Reset();
            }

            if (_Connection != null)
            {
                _Connection.LocalServer.LicenseInformationChanged -= _LocalServer_LicenseInformationChanged;
                _Connection.LocalServer.ReceivedDataPipeClientCertificateList -= _LocalServer_ReceivedDataPipeClientCertificateList;
            }
        }

        /// <summary>
        /// Only the minute and second parts of the editor value form the container frequency; for
        /// example, a value of 1:02:30 gives 2 minutes 30 seconds, because the hour part is not
        /// read.
        /// </summary>
        private void ContainerFreqEdit_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TimeSpanEditor editor = sender as TimeSpanEditor;
            if (editor != null)
            {
                ConfigurationShim.FrequencyOfContainers = new TimeSpan(0, editor.Value.Minute, editor.Value.Second);
            }
        }

        private static void DataPipeSettingsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OptionsForm form = d as OptionsForm;
            form.DataPipeSettings = e.NewValue as DataPipeSettings;
        }

        /// <summary>
        /// Replaces the ClientCertificateVM of each non-null settings object with the certificate
        /// read from storage for it, which discards any selection that has not been persisted. It
        /// is called last in ForceRefreshOnUIDataBindings.
        /// </summary>
        private void EnsureClientCerficateViewModelIsReadFromStorage()
        {
            Action<DataPipeSettings> reset = a =>
            {
                if (a != null)
                {
                    ClientCertificateViewModel potentialClientCertificate = ClientCertificateRepository.GetClientCertificateFromStorage(a);
                    a.ClientCertificateVM = potentialClientCertificate;
                }
            };

            reset(DataPipeSettings);
            reset(LocalDataPipeSettings);
        }

        /// <summary>
        /// Counterpart of the storage read above. DoApplySettings calls it only after confirming
        /// that both settings objects are non-null.
        /// </summary>
        private void EnsureClientCertificateSettingsPersistence()
        {
            ClientCertificateRepository.PersistClientCertificate(DataPipeSettings);
            ClientCertificateRepository.PersistClientCertificate(LocalDataPipeSettings);
        }

        /// <summary>
        /// Pulls current settings values into the controls with UpdateTarget, the reverse of
        /// DoApplySettings, then reloads both client certificates from storage. Exceptions
        /// propagate to the caller, which decides whether to show or trace them.
        /// </summary>
        private void ForceRefreshOnUIDataBindings()
        {
            BindingOperations.GetBindingExpressionBase(this._UseSecuredDataPipe, ToggleButton.IsCheckedProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_CheckBoxUseDataPipe, ToggleButton.IsCheckedProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxClientIdentifier, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxAddress, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxPort, TextBox.TextProperty).UpdateTarget();

            BindingOperations.GetBindingExpressionBase(_TextBoxSecondaryAddress, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxSecondaryPort, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_CheckBoxUseSecondary, ToggleButton.IsCheckedProperty).UpdateTarget();


            // Local DP
            BindingOperations.GetBindingExpressionBase(this._UseSecuredLocalDataPipe, ToggleButton.IsCheckedProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_CheckBoxUseLocalDataPipe, ToggleButton.IsCheckedProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxLocalClientIdentifier, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxLocalAddress, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxLocalPort, TextBox.TextProperty).UpdateTarget();

            BindingOperations.GetBindingExpressionBase(_TextBoxLocalSecondaryAddress, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_TextBoxLocalSecondaryPort, TextBox.TextProperty).UpdateTarget();
            BindingOperations.GetBindingExpressionBase(_CheckBoxLocalUseSecondary, ToggleButton.IsCheckedProperty).UpdateTarget();

            EnsureClientCerficateViewModelIsReadFromStorage();
        }


        /// <summary>
        /// Returns the text before the first opening parenthesis with trailing spaces removed; for
        /// example, "HOST01 (primary)" becomes "HOST01", and a name without "(" is returned
        /// unchanged.
        /// </summary>
        private string GetJustComputerName(string name)
        {
            if (name.Contains("("))
            {
                return name.Substring(0, name.IndexOf("(")).TrimEnd();
            }

            return name;
        }

        private static void LocalDataPipeSettingsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OptionsForm form = d as OptionsForm;
            form.LocalDataPipeSettings = e.NewValue as DataPipeSettings;
        }

        /// <summary>
        /// Reapplies the default log server selection each time the combo box is resized.
        /// </summary>
        private void LogServerComboBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSelectedDefault();
        }

        private void LogServers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ConfigurationShim.LogServers = LogServersHelper.LogServers;
            UpdateSelectedDefault();
        }

        /// <summary>
        /// Reselects the default log server before notifying subscribers, so handlers see the
        /// updated combo box selection.
        /// </summary>
        private void OnConfigurationChanged(SystemManagerConfigurationEvents events)
        {
            UpdateSelectedDefault();
            this.ConfigurationChangeTriggered?.Invoke(this, events);
        }

        /// <summary>
        /// The button's DataContext tells which settings object, global or local, the chosen
        /// certificate is for; other senders or data contexts are ignored.
        /// </summary>
        private void SelectCertificateClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                DataPipeSettings dpSetting = button.DataContext as DataPipeSettings;
                if (dpSetting != null)
                {
                    SelectCertificateForDataPipeSetting(dpSetting);
                }
            }
        }

        /// <summary>
        /// Opens a modal certificate selector for one settings object. Each call creates a new view
        /// model and stores it in _currentCertificateSelectorViewModel so the certificate-list
        /// handler can update it, and the dialog grid shows the shared _clientCertificates
        /// collection. The list is requested before the dialog is shown, and the answer arrives
        /// through _LocalServer_ReceivedDataPipeClientCertificateList. Only an OK result with a
        /// ClientCertificateViewModel changes the settings' certificate, and a later show or
        /// refresh reloads the stored certificate over it.
        /// </summary>
        private void SelectCertificateForDataPipeSetting(DataPipeSettings settings)
        {
            if (settings == null)
                return;

            _currentCertificateSelectorViewModel = new ClientCertificateSelectorViewModel();
            ClientCertificateSelector selector = new ClientCertificateSelector();
            selector.SetSourceForClientCertificateGrid(_clientCertificates);
            selector.Owner = Window.GetWindow(this);
            selector.DataContext = _currentCertificateSelectorViewModel;

            // Subscribed only for the dialog's lifetime and removed after ShowDialog returns, so
            // requeries update the commands only while the selector is open.
            CommandManager.RequerySuggested += CommandManager_RequerySuggested;

            // The lambdas capture this local rather than the field, so they keep using this
            // dialog's view model even if the field is replaced.
            ClientCertificateSelectorViewModel viewModel = _currentCertificateSelectorViewModel;
            selector.SetSelectionAction(a =>
            {
                viewModel.SelectedCertificate = a;
            });

            // Refresh is disabled while a request is outstanding. The certificate-list handler
            // clears RefreshRequestInProgress, and its InvalidateRequerySuggested call lets the
            // button enable again. Without a connection the command does nothing.
            viewModel.RefreshListCommand = new DelegateCommand<object>(_ =>
            {
                if (_Connection != null)
                {
                    viewModel.ProgressMessage = Daltemex.SystemManager.Properties.Resources.CertSelectortFindingCertificates;
                    viewModel.ShowFindingProgress = true;
                    viewModel.RefreshRequestInProgress = true;
                    _Connection.LocalServer.RequestClientCertrificateList();
                }
            },
                                                                       _ =>
                                                                       {
                                                                           return !(viewModel.RefreshRequestInProgress);
                                                                       });

            // OK is allowed only after a certificate has been selected through the selection
            // action set above.
            viewModel.OKCommand = new DelegateCommand<object>(_ =>
            {
                selector.DialogResult = true;
                selector.Close();
            },
                                                               _ => { return viewModel.SelectedCertificate != null; });

            viewModel.CancelCommand = new DelegateCommand<object>(_ =>
            {
                selector.DialogResult = false;
                selector.Close();
            },
                                                                   _ => { return true; });


            // Starts the first certificate request before the dialog is shown, so the list begins
            // loading as the dialog opens.
            viewModel.RefreshListCommand.Execute(null);

            // Exceptions from showing the dialog or applying its result are traced and not
            // rethrown, so the cleanup below still runs after a failure.
            try
            {
                bool? result = selector.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    ClientCertificateViewModel cvm = viewModel.SelectedCertificate as ClientCertificateViewModel;

                    if (cvm != null)
                    {
                        settings.ClientCertificateVM = cvm;

                        DataManagerTraceSources.DataManagerTraceSource.TraceInformation(
                            "SelectCertificateForDataPipeSetting {0}", cvm.SubjectName);
                    }
                }
            }
            catch (Exception ex)
            {
                DataManagerTraceSources.DataManagerTraceSource.TraceEvent(TraceEventType.Error, 0, "Error {0}", ex);
                Trace
                    .TraceError("SelectCertificateForDataPipeSetting Error {0}", ex);

                // eat it all
            }

            // Cleanup removes the requery handler, owner, commands, selection action, grid source
            // and data context, which undoes the links set up above between the closed dialog, its
            // view model and this form.
            CommandManager.RequerySuggested -= CommandManager_RequerySuggested;
            selector.Owner = null;
            viewModel.RefreshListCommand = null;
            viewModel.OKCommand = null;
            viewModel.CancelCommand = null;
            selector.SetSelectionAction(null);
            selector.SetSourceForClientCertificateGrid(null);
            selector.DataContext = null;
        }

        /// <summary>
        /// Uses the same minute-and-second rule as the container frequency, applied here to the
        /// status check frequency.
        /// </summary>
        private void StatusCheckEdit_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TimeSpanEditor edit = sender as TimeSpanEditor;
            if (edit != null)
            {
                ConfigurationShim.FrequencyOfStatus = new TimeSpan(0, edit.Value.Minute, edit.Value.Second);
            }
        }

        /// <summary>
        /// A single license check on the local server decides the state of both the global and
        /// local sheets; without a connection the current state is kept.
        /// </summary>
        private void UpdateDataPipeSettingsControlEnableState()
        {
            if (_Connection != null)
            {
                bool canEnable = SystemModule.CanEnableDataPipeConfigurationChanges(_Connection.LocalServer);

                _globlaDataSheets.IsEnabled = canEnable;
                _localDataPipeSheets.IsEnabled = canEnable;
            }
        }

        /// <summary>
        /// Selects the first combo item whose second tuple value matches the default log server
        /// path, ignoring case. If no item matches, the selection stays unchanged.
        /// </summary>
        private void UpdateSelectedDefault()
        {
            var items = _LogServerComboBox.Items;

            for (int c = 0; c < items.Count; c++)
            {
                Tuple<string, string> realItem = items[c] as Tuple<string, string>;

                // A default path ending in the long log server name is also matched in its short
                // form; for example, "X\Daltemex Moxie Log Server" is compared as "X\Log Server".
                // This check runs before the exact comparison for the same item.
                if (ConfigurationShim.DefaultLogServerPath.EndsWith("Daltemex Moxie Log Server"))
                {
                    // Replace changes every occurrence of the long name in the path, not only the
                    // trailing one.
                    string fixedDefaultPath = ConfigurationShim.DefaultLogServerPath.Replace("Daltemex Moxie Log Server",
                                                                                            "Log Server");
                    if (realItem.Item2.Equals(fixedDefaultPath, StringComparison.OrdinalIgnoreCase))
                    {
                        _LogServerComboBox.SelectedIndex = c;
                        return;
                    }
                }

                if (realItem.Item2.Equals(ConfigurationShim.DefaultLogServerPath, StringComparison.OrdinalIgnoreCase))
                {
                    _LogServerComboBox.SelectedIndex = c;
                    return;
                }
            }

        }

        /// <summary>
        /// Reapplies the default selection when the shim reports a server change.
        /// </summary>
        private void _ConfigurationShim_ServerChangeTriggered(object sender, EventArgs e)
        {
            UpdateSelectedDefault();
        }

        /// <summary>
        /// Re-evaluates the enable state of the data pipe sheets whenever the license information
        /// changes.
        /// </summary>
        private void _LocalServer_LicenseInformationChanged(object sender, EventArgs e)
        {
            UpdateDataPipeSettingsControlEnableState();
        }

        /// <summary>
        /// Fills the shared certificate collection from the local server's reply and updates the
        /// selector's status. The requery invalidation comes first so the selector commands
        /// re-check their state even when the method returns early.
        /// </summary>
        private void _LocalServer_ReceivedDataPipeClientCertificateList(object sender, DPClientCertficateListEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
            // Without a selector view model or a certificate array, the collection is emptied and
            // RefreshRequestInProgress keeps its current value.
            if (_currentCertificateSelectorViewModel == null || e.Certificates == null)
            {
                _clientCertificates.Clear();
                return;
            }

            _currentCertificateSelectorViewModel.RefreshRequestInProgress = false;
            int count = e.Certificates.Length;

            // An empty array keeps the progress area visible with the no-certificate message. A
            // non-empty array hides the progress area and sets the message back to the finding
            // text for the next refresh.
            if (count == 0)
            {
                _currentCertificateSelectorViewModel.ShowFindingProgress = true;
                _currentCertificateSelectorViewModel.ProgressMessage =
                    Daltemex.SystemManager.Properties.Resources.CertSelectorNoCertificateFound;
            }
            else
            {
                _currentCertificateSelectorViewModel.ShowFindingProgress = false;
                _currentCertificateSelectorViewModel.ProgressMessage =
                    Daltemex.SystemManager.Properties.Resources.CertSelectortFindingCertificates;
            }

            // The collection is rebuilt on every reply, so certificates from an earlier reply do
            // not remain.
            _clientCertificates.Clear();
            foreach (CertificateRecord cert in e.Certificates)
            {
                _clientCertificates.Add(ClientCertificateRepository.GetVM(cert));
            }
        }

        /// <summary>
        /// Checking the secured option clears the open option, and unchecking it sets the open
        /// option again, so the two options stay opposite.
        /// </summary>
        private void _UseSecuredDataPipe_Checked(object sender, RoutedEventArgs e)
        {
            _UseOpenDataPipe.IsChecked = false;
        }

        private void _UseSecuredDataPipe_Unchecked(object sender, RoutedEventArgs e)
        {
            _UseOpenDataPipe.IsChecked = true;
        }

        /// <summary>
        /// Applies the same pairing to the local data pipe's secured and open options.
        /// </summary>
        private void _UseSecuredLocalDataPipe_Checked(object sender, RoutedEventArgs e)
        {
            _UseOpenLocalDataPipe.IsChecked = false;
        }

        private void _UseSecuredLocalDataPipe_Unchecked(object sender, RoutedEventArgs e)
        {
            _UseOpenLocalDataPipe.IsChecked = true;
        }

        #endregion
    }
}
