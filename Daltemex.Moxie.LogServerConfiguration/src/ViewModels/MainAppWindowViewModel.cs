/*
 * Drives a wizard-style configuration window. It tracks which step is current, swaps that step's
 * control and header text, and sets the visibility and enabled state of the Back, Next, Cancel and
 * Done buttons for each step. GoToNextView and GoToPreviousView move through a fixed ring of six
 * steps, entered once from the retrieval step. The Finished command serializes the shared
 * ConfigOptions instance and hands the text to the repository singleton. The Help command opens a
 * compiled help file in a separate viewer process, and Cancel terminates that viewer, whose
 * reference is static and shared by every instance.
 */
using Daltemex.Controls.Commands;
using Daltemex.Moxie.ContentLogging.Configuration.Converters;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;
using Daltemex.Moxie.Serialization;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    /// <summary>
    /// View model for the primary, global window
    /// </summary>
    public class MainAppWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Name of the help file, looked up in the directory of the executing assembly by
        /// HelpCommandExecute.
        /// </summary>
        private const string ChmHelpFileNanme = @"Moxie Installation Guide.chm";
        /// <summary>
        /// Topic selector appended to the help file path so the viewer opens at that page; the
        /// '::/' prefix is the compiled-help syntax for a path inside the file.
        /// </summary>
        private const string DefaultTopic = @"::/30871.html";
        /// <summary>
        /// Exposed unchanged through the static ServiceName property.
        /// </summary>
        private const string LogServerServiceName = "Daltemex Moxie Log Server";
        /// <summary>
        /// Viewer executable started with the help path as its argument; no directory is given, so
        /// Process.Start resolves it through the normal system search.
        /// </summary>
        private const string ProcessHelpFileName = @"hh.exe";
        /// <summary>
        /// One viewer is tracked for the whole process. HelpCommandExecute sets it, and
        /// CancelCommandExecute clears it only after a successful kill.
        /// </summary>
        private static Process _HelpProcessReference = null;
        private IPEndPoint _existingEndPoint;

        #region Backing Members

        private bool _backButtonVisible;
        private bool _cancelButtonVisible;
        private DelegateCommand<string> _CancelCommand;
        /// <summary>
        /// Current wizard step and the key both navigation switches read; CurrentView holds the
        /// control built for it.
        /// </summary>
        private ViewOption _currentSubView;
        private UserControl _CurrentView;
        private bool _doneButtonVisible;
        private DelegateCommand<string> _FinishedCommand;
        private string _headerText;
        private DelegateCommand<string> _HelpCommand;
        private bool _nextButtonIsEnabled;
        private bool _nextButtonVisible;

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [back button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [back button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool BackButtonVisible
        {
            get
            {
                return _backButtonVisible;
            }
            set
            {
                _backButtonVisible = value;
                // NotifyPropertyChanged receives an empty name, which under the
                // INotifyPropertyChanged convention tells bindings that every property changed.
                // With no equality check, each assignment triggers a full refresh, even of the
                // same value. CancelButtonVisible, CurrentSubView, DoneButtonVisible, HeaderText
                // and NextButtonVisible do the same, so one step change raises several full
                // refreshes.
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [cancel button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [cancel button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool CancelButtonVisible
        {
            get
            {
                return _cancelButtonVisible;
            }
            set
            {
                _cancelButtonVisible = value;
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
        }

        /// <summary>
        /// Gets or sets the current sub view.
        /// </summary>
        /// <value>
        /// The current sub view.
        /// </value>
        public ViewOption CurrentSubView
        {
            get
            {
                return _currentSubView;
            }
            set
            {
                _currentSubView = value;
                // Setting the step alone changes neither CurrentView nor the buttons; the
                // navigation methods set all of them together.
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the current view.
        /// </summary>
        /// <value>
        /// The current view.
        /// </value>
        public UserControl CurrentView
        {
            get
            {
                return _CurrentView;
            }
            set
            {
                _CurrentView = value;
                NotifyPropertyChanged(nameof(CurrentView));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [done button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [done button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool DoneButtonVisible
        {
            get
            {
                return _doneButtonVisible;
            }
            set
            {
                _doneButtonVisible = value;
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets the finished command.
        /// </summary>
        /// <value>
        /// The finished command.
        /// </value>
        public ICommand FinishedCommand
        {
            get
            {
                return _FinishedCommand;
            }
        }

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        /// <value>
        /// The header text.
        /// </value>
        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                _headerText = value;
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets the help command.
        /// </summary>
        /// <value>
        /// The help command.
        /// </value>
        public ICommand HelpCommand
        {
            get
            {
                return _HelpCommand;
            }
        }

        /// <summary>
        /// Gets the help process reference.
        /// </summary>
        /// <value>
        /// The help process reference.
        /// </value>
        public static Process HelpProcessReference
        {
            get
            {
                return _HelpProcessReference;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [next button is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [next button is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool NextButtonIsEnabled
        {
            get
            {
                return _nextButtonIsEnabled;
            }
            set
            {
                _nextButtonIsEnabled = value;
                // Notified by its own name, unlike the visibility flags.
                NotifyPropertyChanged(nameof(NextButtonIsEnabled));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [next button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [next button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool NextButtonVisible
        {
            get
            {
                return _nextButtonVisible;
            }
            set
            {
                _nextButtonVisible = value;
                NotifyPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public static string ServiceName
        {
            get
            {
                return LogServerServiceName;
            }
        }

        #endregion
        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="MainAppWindowViewModel" /> class.
        /// </summary>
        public MainAppWindowViewModel()
        {
            // Starts on the retrieval step with Next shown but disabled and Cancel visible, so the
            // button stays inert until NextButtonIsEnabled is set to true from outside this
            // constructor.
            CurrentSubView = ViewOption.RetrieveLogServerConfiguration;
            CurrentView = GetViewControl.GetView(ViewOption.RetrieveLogServerConfiguration);
            HeaderText = Headers.RetrieveLogServerConfiguration;
            NextButtonVisible = true;
            NextButtonIsEnabled = false;
            CancelButtonVisible = true;
            BackButtonVisible = false;
            DoneButtonVisible = false;

            // Commands
            _FinishedCommand = new DelegateCommand<string>(s => FinishedCommandExecute());
            // Each command takes a string parameter that its lambda ignores, and all three targets
            // are static methods.
            _HelpCommand = new DelegateCommand<string>(s => HelpCommandExecute());
            _CancelCommand = new DelegateCommand<string>(s => CancelCommandExecute());
        }
        /// <summary>
        /// Kills the tracked help viewer if there is one. If Kill throws one of the three caught
        /// exceptions, the reference stays set, because it is cleared only after Kill returns;
        /// HelpCommandExecute copes with a stale reference by checking HasExited.
        /// </summary>
        private static void CancelCommandExecute()
        {
            if (_HelpProcessReference != null)
            {
                try
                {
                    _HelpProcessReference.Kill();
                    _HelpProcessReference = null;
                }
                catch (Win32Exception)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (NotSupportedException)
                {
                }
            }
        }

        /// <summary>
        /// Sends the configuration, then blocks the calling thread for one second. For a command
        /// bound to a button, that is the UI thread, so the window does not respond during that
        /// second.
        /// </summary>
        private static void FinishedCommandExecute()
        {
            SendNewConfigurationToLogServer();
            Thread.Sleep(TimeSpan.FromSeconds(1));
        }
        #endregion
        #region Underlying Context Methods
        /// <summary>
        /// Goes to next view.
        /// </summary>
        public void GoToNextView()
        {
            // A step with no case here leaves everything unchanged. This method does not read
            // NextButtonIsEnabled, so callers decide whether advancing is allowed.
            switch (CurrentSubView)
            {
                // Back is hidden on arrival at the communication step, and no case in either
                // method returns to the retrieval step, so that step appears only at construction.
                case ViewOption.RetrieveLogServerConfiguration:
                    {
                        CurrentSubView = ViewOption.LoggingServerCommunication;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingServerCommunication);
                        HeaderText = Headers.LoggingServerCommunication;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = false;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.LoggingServerCommunication:
                    {
                        // The forward order is communication, cache disk, SQL info and structure,
                        // create or update database, SQL general operation, then logging
                        // configuration. Each middle step shows Back, Next and Cancel, with Next
                        // enabled.
                        CurrentSubView = ViewOption.LoggingServerCacheDisk;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingServerCacheDisk);
                        HeaderText = Headers.LoggingServerCacheDisk;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.LoggingServerCacheDisk:
                    {
                        CurrentSubView = ViewOption.SqlInfoAndStructure;
                        CurrentView = GetViewControl.GetView(ViewOption.SqlInfoAndStructure);
                        HeaderText = Headers.SqlInfoAndStructure;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.SqlInfoAndStructure:
                    {
                        CurrentSubView = ViewOption.CreateOrUpdateSqlDb;
                        CurrentView = GetViewControl.GetView(ViewOption.CreateOrUpdateSqlDb);
                        HeaderText = Headers.CreateOrUpdateSqlDb;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.CreateOrUpdateSqlDb:
                    {
                        CurrentSubView = ViewOption.SqlGeneralOperation;
                        CurrentView = GetViewControl.GetView(ViewOption.SqlGeneralOperation);
                        HeaderText = Headers.SqlGeneralOperation;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.SqlGeneralOperation:
                    {
                        // On the final step Next is hidden and disabled and Done is shown, so
                        // FinishedCommand becomes the way forward.
                        CurrentSubView = ViewOption.LoggingConfiguration;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingConfiguration);
                        HeaderText = Headers.LoggingConfiguration;
                        NextButtonVisible = false;
                        NextButtonIsEnabled = false;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = true;
                        break;
                    }
                // Advancing past the final step wraps to the communication step with Back hidden,
                // the same state as arriving from the retrieval step.
                case ViewOption.LoggingConfiguration:
                    {
                        CurrentSubView = ViewOption.LoggingServerCommunication;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingServerCommunication);
                        HeaderText = Headers.LoggingServerCommunication;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = false;
                        DoneButtonVisible = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Goes to previous view.
        /// </summary>
        public void GoToPreviousView()
        {
            // Mirror of GoToNextView over the same six steps; the retrieval step has no case, so
            // calling this while it is current changes nothing.
            switch (CurrentSubView)
            {
                case ViewOption.LoggingConfiguration:
                    {
                        CurrentSubView = ViewOption.SqlGeneralOperation;
                        CurrentView = GetViewControl.GetView(ViewOption.SqlGeneralOperation);
                        HeaderText = Headers.SqlGeneralOperation;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.SqlGeneralOperation:
                    {
                        CurrentSubView = ViewOption.CreateOrUpdateSqlDb;
                        CurrentView = GetViewControl.GetView(ViewOption.CreateOrUpdateSqlDb);
                        HeaderText = Headers.CreateOrUpdateSqlDb;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.CreateOrUpdateSqlDb:
                    {
                        CurrentSubView = ViewOption.SqlInfoAndStructure;
                        CurrentView = GetViewControl.GetView(ViewOption.SqlInfoAndStructure);
                        HeaderText = Headers.SqlInfoAndStructure;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                case ViewOption.SqlInfoAndStructure:
                    {
                        CurrentSubView = ViewOption.LoggingServerCacheDisk;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingServerCacheDisk);
                        HeaderText = Headers.LoggingServerCacheDisk;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
                // Returning to the communication step hides Back, matching the forward arrival.
                case ViewOption.LoggingServerCacheDisk:
                    {
                        CurrentSubView = ViewOption.LoggingServerCommunication;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingServerCommunication);
                        HeaderText = Headers.LoggingServerCommunication;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = false;
                        DoneButtonVisible = false;
                        break;
                    }
                // Going back from the communication step wraps to the logging configuration step,
                // but with Next visible and enabled and Done hidden, which differs from the state
                // GoToNextView sets for that step. Since Back is hidden on the communication step,
                // this case is reached only by a direct call.
                case ViewOption.LoggingServerCommunication:
                    {
                        CurrentSubView = ViewOption.LoggingConfiguration;
                        CurrentView = GetViewControl.GetView(ViewOption.LoggingConfiguration);
                        HeaderText = Headers.LoggingConfiguration;
                        NextButtonVisible = true;
                        NextButtonIsEnabled = true;
                        CancelButtonVisible = true;
                        BackButtonVisible = true;
                        DoneButtonVisible = false;
                        break;
                    }
            }
        }

        #endregion
        #region Commands

        /// <summary>
        /// Starts the viewer only when no viewer is tracked or the tracked one has exited, so
        /// repeated Help commands do not open a second window. If the file is absent, no start is
        /// attempted.
        /// </summary>
        private static void HelpCommandExecute()
        {
            try
            {
                // Assembly.Location is the full path of the loaded assembly file, and
                // GetDirectoryName strips the file name from it.
                string productDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string helpFilePath = Path.Combine(productDirectory, ChmHelpFileNanme);
                if (File.Exists(helpFilePath))
                {
                    if (_HelpProcessReference == null || _HelpProcessReference.HasExited)
                    {
                        // The topic is appended after the existence check, since File.Exists
                        // reports false for a path carrying the '::/' suffix. For example,
                        // <dir>\Moxie Installation Guide.chm becomes <dir>\Moxie Installation
                        // Guide.chm::/30871.html.
                        helpFilePath += DefaultTopic;
                        // Process.Start can return null when no new process is started, which the
                        // check below then reports.
                        _HelpProcessReference = Process.Start(ProcessHelpFileName, helpFilePath);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (Win32Exception)
            {
            }
            catch (FileNotFoundException)
            {
            }

            // A failure is reported only when no process is tracked, so a missing file with an
            // earlier viewer reference still held shows nothing. RunningAsDialog chooses between a
            // message box and a trace line.
            if (_HelpProcessReference == null)
            {
                if (RunningAsApplication.RunningAsDialog)
                {
                    MessageBox.Show("Could not open the help file");
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Could not open the help file");
                }
            }
        }

        /// <summary>
        /// Same serialization steps as the save view model, but for a configuration passed in by
        /// the caller. Errors are joined one per line and traced, and the out string is returned
        /// regardless of success.
        /// </summary>
        private static string PrepareStringToPersit(ILogServerConfiguration config)
        {
            ISerializerService serializer = ModelUtilities.GetSerializerService();

            string newRawConfiguration = null;
            string[] errors = null;
            bool success = ModelUtilities.TrySerializeToString(serializer, config, out newRawConfiguration, out errors);

            if (!success)
            {
                string error = string.Empty;

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                foreach (string err in errors)
                {
                    sb.AppendLine(err);
                }

                error = sb.ToString();

                LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceEvent(TraceEventType.Error, 0, error);
            }

            return newRawConfiguration;
        }

        private static void SendNewConfigurationToLogServer()
        {
            string[] messages = null;

            try
            {
                // Reads the process-wide options instance that LoggingServerCommunicationViewModel
                // writes into, so the values it last stored are the ones sent.
                Model.ConfigOptions rawOptions = Model.ConfigOptions.ConfigurationOptions;
                ILogServerConfiguration adaptedOptions = Model.ModelUtilities.Adapt(rawOptions);

                string newRawConfiguration = PrepareStringToPersit(adaptedOptions);

                // The serialized text goes to the repository singleton even after a failed
                // serialization. Any exception from adaptation, serialization or this call lands
                // in the catch below.
                QuasiApplicationController.SingletonRepository.UpdateLogServerConfiguration(newRawConfiguration);
            }
            catch (Exception ex)
            {
                // Every exception is reported and then swallowed, except OutOfMemoryException.
                // That one is rethrown after reporting, so it leaves FinishedCommandExecute before
                // its one-second sleep.
                if (RunningAsApplication.RunningAsDialog)
                {
                    MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }

                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
            finally
            {
                if (messages != null)
                {
                    string output = string.Join("\r\n", messages);

                    if (RunningAsApplication.RunningAsDialog)
                    {
                        MessageBox.Show(output, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine(output);
                    }
                }
            }
        }

        #endregion
    }
}
