namespace CustomBootstrapperMoxie
{
    using CustomBootstrapperShared;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using CustomBootstrapperMoxie.Properties;

    /// <summary>
    /// This is a model class that implements handling that is specific to the install progress page.
    /// </summary>
    public class InstallProgressViewModel : INotifyPropertyChanged
    {
        private readonly ComponentsViewModel _componentViewModel;
        private readonly MainViewModel _mainViewModel;
        private List<InstallComponent> _featuresAndPackagesTobeInstalled;
        private List<InstallComponent> _featuresAndPackagesTobeInstalledTemp;
        private int _numberApprovedLanchApps;

        /// <summary>
        /// The WPF PropertyChanged event
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// The install complete event.
        /// </summary>
        public event EventHandler InstallationCompleted;

        /// <summary>
        /// An event that is handled by top level class to be notified that something about "this" object changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        private int _overallProgress;
        private int _executeProgress;
        private string _progressMessage;

        private Visibility _executeProgressVisible;
        private Visibility _extractProgressVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallProgressViewModel" /> class.
        /// </summary>
        /// <param name="componentViewModel">The component model.</param>
        /// <param name="mainViewModel">The main model.</param>
        /// <exception cref="ArgumentNullException">
        /// Argument cannot be null: componentViewModel
        /// or
        /// Argument cannot be null: mainViewModel.
        /// </exception>
        public InstallProgressViewModel(ComponentsViewModel componentViewModel, MainViewModel mainViewModel)
        {
            if (componentViewModel == null)
            {
                throw new ArgumentNullException("componentViewModel");
            }

            if (mainViewModel == null)
            {
                throw new ArgumentNullException("mainViewModel");
            }

            this._componentViewModel = componentViewModel;
            this._mainViewModel = mainViewModel;

            this.WireupBootstrapperPlanAndApplyEvents();

            _featuresAndPackagesTobeInstalledTemp = new List<InstallComponent>();

            ExtractProgressVisible = Visibility.Visible;
            ExecuteProgressVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Gets or sets the features and packages TOBE installed.
        /// </summary>
        /// <value>
        /// The features and packages TOBE installed.
        /// </value>
        public List<InstallComponent> FeaturesAndPackagesTobeInstalled
        {
            get
            {
                return _featuresAndPackagesTobeInstalled;
            }

            set
            {
                _featuresAndPackagesTobeInstalled = value;

                // Post-install tools are added as extra rows after the planned features and
                // packages. They start as NotInstalled and are later found by name, through
                // GetRunningApplication and the launch methods.
                if (_featuresAndPackagesTobeInstalled.Exists(item => item.Name.Equals(Resources.DataServer, StringComparison.InvariantCultureIgnoreCase)))
                {
                    _featuresAndPackagesTobeInstalled.Add(new InstallComponent(Resources.DataServerConfiguration, Resources.DataServerConfigurationDisplayName, Resources.DataServerConfigurationDisplayName, InstallState.NotInstalled));
                }

                // The connection row depends on any feature being selected at all, not on a
                // particular list entry, so it appears whenever FeaturesToBeInstalled is
                // non-empty.
                if (_componentViewModel.FeaturesToBeInstalled.Any())
                {
                    _featuresAndPackagesTobeInstalled.Add(new InstallComponent(Resources.DataServerConnection, Resources.DataServerConnectionDisplayName, Resources.DataServerConnectionDisplayName, InstallState.NotInstalled));
                }

                if (_featuresAndPackagesTobeInstalled.Exists(item => item.Name.Equals(Resources.LogServer, StringComparison.InvariantCultureIgnoreCase)))
                {
                    _featuresAndPackagesTobeInstalled.Add(new InstallComponent(Resources.LogServerConfiguration, Resources.LogServerConfigurationDisplayName, Resources.LogServerConfigurationDisplayName, InstallState.NotInstalled));
                }

                OnPropertyChanged("FeaturesAndPackagesTobeInstalled");
            }
        }

        /// <summary>
        /// Gets or sets the overall progress.
        /// </summary>
        /// <value>
        /// The overall progress.
        /// </value>
        public int OverallProgress
        {
            get
            {
                return _overallProgress;
            }

            set
            {
                if (_overallProgress != value)
                {
                    _overallProgress = value;
                    this.OnPropertyChanged("OverallProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the execute progress.
        /// </summary>
        /// <value>
        /// The execute progress.
        /// </value>
        public int ExecuteProgress
        {
            get
            {
                return _executeProgress;
            }

            set
            {
                if (_executeProgress != value)
                {
                    _executeProgress = value;
                    this.OnPropertyChanged("ExecuteProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress message.
        /// </summary>
        /// <value>
        /// The progress message.
        /// </value>
        public string ProgressMessage
        {
            get
            {
                return _progressMessage;
            }

            set
            {
                if (_progressMessage != value)
                {
                    _progressMessage = value;
                    this.OnPropertyChanged("ProgressMessage");
                }
            }
        }

        public Visibility ExecuteProgressVisible
        {
            get
            {
                return _executeProgressVisible;
            }
            set
            {
                _executeProgressVisible = value;
                OnPropertyChanged("ExecuteProgressVisible");
            }
        }

        public Visibility ExtractProgressVisible
        {
            get
            {
                return _extractProgressVisible;
            }
            set
            {
                _extractProgressVisible = value;
                OnPropertyChanged("ExtractProgressVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether moxie install error occured.
        /// </summary>
        /// <value>
        /// <c>true</c> if moxie install error occured otherwise <c>false</c>.
        /// </value>
        public bool IsMoxieInstallErrorOccured { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is failed to elevate.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is failed to elevate. otherwise <c>false</c>.
        /// </value>
        public bool IsFailedToElevate { get; set; }

        /// <summary>
        /// Event arguments to handle after an approved exe has finished launching
        /// </summary>
        /// <param name="sender">Reference to object raising event</param>
        /// <param name="e">LaunchApprovedExeCompleteEventArgs</param>
        private void Bootstrapper_LaunchApprovedExeComplete(object sender, LaunchApprovedExeCompleteArgs e)
        {
            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "LaunchApprovedExeComplete " + e.ProcessId);

            try
            {
                //get the process ID to find the process name
                Process p = Process.GetProcessById(e.ProcessId);
                string appName = p.ProcessName;

                //get the actual application to track if UAC was needed
                InstallComponent installComponent = GetRunningApplication(appName);

                if (installComponent != null)
                {
                    //set the app to installing
                    installComponent.InstallState = InstallState.Installing;
                }

                // Blocks this engine callback until the launched tool exits, so the next tool is
                // not started until this one has finished.
                p.WaitForExit();

                if (installComponent != null)
                {
                    //set the app to installed once it is complete
                    installComponent.InstallState = InstallState.Installed;
                }

                //remove the finished application so we do not attempt to install it again
                _featuresAndPackagesTobeInstalled.Remove(installComponent);

                //decrement the count of approved apps
                _numberApprovedLanchApps--;
            }
            catch (Exception processGetException)
            {
                _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "failed to obtain process for the application : " + processGetException.Message);

                // The process has already gone, so the tool that ran is the first row left in launch order.
                InstallComponent launchedComponent = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConfiguration, StringComparison.InvariantCultureIgnoreCase))
                    ?? _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConnection, StringComparison.InvariantCultureIgnoreCase))
                    ?? _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureLogServerConfiguration, StringComparison.InvariantCultureIgnoreCase));

                if (launchedComponent != null)
                {
                    launchedComponent.InstallState = InstallState.Installed;
                    _featuresAndPackagesTobeInstalled.Remove(launchedComponent);
                    _numberApprovedLanchApps--;
                }
            }

            //launch the next app already approved
            LaunchNextAppWithoutUac();

            //if there are no apps remaining to be approved, signal install is complete
            if (_numberApprovedLanchApps == 0)
            {
                this.OnInstallationCompleted();
            }
        }

        /// <summary>
        /// Event arguments to handle before an approved exe starts to launch
        /// </summary>
        /// <param name="sender">Reference to object raising event</param>
        /// <param name="e">LaunchApprovedExeBeginEventArgs</param>
        private void Bootstrapper_LaunchApprovedExeBegin(object sender, LaunchApprovedExeBeginArgs e)
        {
            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "LaunchApprovedExeBegin");
        }

        /// <summary>
        /// the	ExecutePackageComplete event handler
        /// </summary>
        /// <param name="sender">
        /// sender.
        /// </param>
        /// <param name="e">
        /// args.
        /// </param>
        private void Bootstrapper_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            // Setting Cancel here asks the engine to stop after this package. The row below is
            // still marked Installed.
            if (this._mainViewModel.IsUserCancelled)
            {
                e.Result = Result.Cancel;
            }

            if (e.PackageId.Equals(Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
            {
                // The Moxie package has no single row. Every row whose display name contains the
                // Moxie resource text is updated together.
                List<InstallComponent> component = _featuresAndPackagesTobeInstalled.FindAll(item => item.DisplayName.Contains(Resources.Moxie));

                foreach (InstallComponent item in component)
                {
                    item.InstallState = InstallState.Installed;
                }
            }
            else
            {
                // Every other executed package id must match a row by Name, with an exact,
                // case-sensitive comparison. Find returns null when nothing matches, and the
                // property access would then throw.
                _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(e.PackageId)).InstallState = InstallState.Installed;
            }
        }

        /// <summary>
        /// the ExecutePackageBegin event handler
        /// </summary>
        /// <param name="sender">
        /// sender.
        /// </param>
        /// <param name="e">
        /// args.
        /// </param>
        private void Bootstrapper_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            if (this._mainViewModel.IsUserCancelled)
            {
                e.Result = Result.Cancel;
            }

            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Execute PackageBegin for: " + e.PackageId);

            if (e.PackageId.Equals(Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
            {
                List<InstallComponent> component = _featuresAndPackagesTobeInstalled.FindAll(item => item.DisplayName.Contains(Resources.Moxie));

                foreach (InstallComponent item in component)
                {
                    item.InstallState = InstallState.Installing;
                }
            }
            else
            {
                // Same rule as in ExecutePackageComplete: the package id must match a row by exact
                // Name.
                _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(e.PackageId)).InstallState = InstallState.Installing;
            }
        }

        /// <summary>
        /// The plan complete event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Plan Complete event arguments.</param>
        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "PlanComplete event handler");

            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, " Features to be installed");

            _featuresAndPackagesTobeInstalledTemp.AddRange(_componentViewModel.FeaturesToBeInstalled);
            _featuresAndPackagesTobeInstalledTemp.AddRange(_componentViewModel.PackagesToBeInstalled);

            // The setter below appends the configuration entries to this same list object in
            // place, so each PlanComplete adds to what earlier runs already left here, including
            // those appended entries.
            this.FeaturesAndPackagesTobeInstalled = _featuresAndPackagesTobeInstalledTemp;

            // A non-negative status is the HRESULT success range. On failure the list is still
            // built, but Apply is not started.
            if (e.Status >= 0)
            {
                // Remove event hanlder of checked/unchecked of tree view
                _componentViewModel.UnRegisterforCheckedEvent();

                IntPtr mainWindowHandle = IntPtr.Zero;

                try
                {
                    // Have to freeze the UI thread here until methods complete, otherwise our child process (if spawned) will steal focus and change our Z-order
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        // EnsureHandle creates the native window handle if it does not exist yet.
                        // Apply needs it as the parent window for elevation prompts.
                        mainWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
                        {
                            mainWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();
                        });
                    }

                    // Apply sits inside the try, so if the handle cannot be obtained, Apply is
                    // never called. Only the log entry and the message below then show the
                    // failure.
                    _mainViewModel.Bootstrapper.Engine.Apply(mainWindowHandle);
                }
                catch (Exception withMainWindowHandleException)
                {
                    _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "failed to obtain window handle for apply : " + withMainWindowHandleException.Message);
                }

                // The extraction message is shown until the first ExecuteProgress replaces it with
                // a per-component message.
                ProgressMessage = Resources.ExtractingFilesMessage;
            }
        }

        /// <summary>
        /// The ExecuteProgress event handler
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Execute progress event arguments.</param>
        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            string displayName;

            // The Moxie package has no single matching row, so its id is shown as the display
            // name.
            if (e.PackageId.Equals(Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
            {
                displayName = e.PackageId;
            }
            else
            {
                // The lookup here is case-insensitive, unlike the one in the package
                // begin/complete handlers. A missing row throws on DisplayName.
                displayName = this.FeaturesAndPackagesTobeInstalled.Find(item => item.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).DisplayName;
            }

            ProgressMessage = String.Format(CultureInfo.CurrentCulture, Resources.InstallingComponentMessage, displayName);
            // The first execute progress switches the page from the extraction bar to the execute
            // bar. This happens again on every callback, with no change after the first.
            ExtractProgressVisible = Visibility.Hidden;
            ExecuteProgressVisible = Visibility.Visible;

            ExecuteProgress = e.ProgressPercentage;
            OverallProgress = e.OverallPercentage;

            // The cancel request is checked after the UI has already been updated, so the last
            // percentages stay visible.
            if (this._mainViewModel.IsUserCancelled)
            {
                e.Result = Result.Cancel;
            }
        }

        /// <summary>
        /// Called when Bootstrapper progress completes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Apply complete event arguments</param>
        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Later plan or progress callbacks must not rebuild the list or move the bars once
            // apply is done. The package and launch handlers stay attached, because the tools
            // still report through LaunchApprovedExe.
            _mainViewModel.Bootstrapper.PlanComplete -= Bootstrapper_PlanComplete;
            _mainViewModel.Bootstrapper.ExecuteProgress -= Bootstrapper_ExecuteProgress;

            // This is a plain, case-sensitive substring test on the install path. A true value
            // routes the tools through the engine's approved-exe launch. A false value starts them
            // directly and waits for each one.
            bool installedInProgramFiles = _componentViewModel.InstallFolder.Contains("\\Program Files");
            // The folder name comes from a resource format, with the install folder as argument 0.
            // The tools are launched from there, so they are skipped when it does not exist.
            string toolsDirectoryAfterInstall = string.Format(CultureInfo.InvariantCulture, Resources.ToolsDirectory, _componentViewModel.InstallFolder);

            //make sure the install all succeeded (as during uninstall and other cases this could happen), elevate failed, the apply was not cancelled and that the tools directory exists since we need that for the new apps to be launched from
            //some are post install executables (like Data Server Configuration and Data Server Connection) so the tools need to exist
            if (!IsFailedToElevate && !IsMoxieInstallErrorOccured && !_mainViewModel.IsUserCancelled && Directory.Exists(toolsDirectoryAfterInstall))
            {
                LaunchApps(installedInProgramFiles);
            }
            else
            {
                _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "failed to install or user cancelled : do not run any config apps and signal install is complete");
                // Every failure or cancel path still raises completion, so the page never waits
                // for tools that will not run.
                this.OnInstallationCompleted();
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copy event to Listener so there would not be null exception if listener is null
            PropertyChangedEventHandler listener = _PropertyChanged;

            if (listener != null)
            {
                listener(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets up the event handlers for the Bootstrapper that this View Model needs to respond too.
        /// </summary>
        private void WireupBootstrapperPlanAndApplyEvents()
        {
            // These are attached in the constructor, so the view model has to exist before
            // planning starts.
            _mainViewModel.Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
            _mainViewModel.Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
            _mainViewModel.Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;

            _mainViewModel.Bootstrapper.ExecutePackageBegin += Bootstrapper_ExecutePackageBegin;
            _mainViewModel.Bootstrapper.ExecutePackageComplete += Bootstrapper_ExecutePackageComplete;

            _mainViewModel.Bootstrapper.LaunchApprovedExeBegin += Bootstrapper_LaunchApprovedExeBegin;
            _mainViewModel.Bootstrapper.LaunchApprovedExeComplete += Bootstrapper_LaunchApprovedExeComplete;
        }

        /// <summary>
        /// Gets the running application that matches on the exe name
        /// </summary>
        /// <param name="appName">name of the application</param>
        /// <returns>component matching the application</returns>
        private InstallComponent GetRunningApplication(string appName)
        {
            // Only the three known tool executables map to rows. Any other process name gives
            // null.
            InstallComponent appToRun = null;

            if (appName.Equals(Resources.DataServerConfigurationExe, StringComparison.InvariantCultureIgnoreCase))
            {
                appToRun = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConfiguration, StringComparison.InvariantCultureIgnoreCase));
            }
            else if (appName.Equals(Resources.DataServerConnectionExe, StringComparison.InvariantCultureIgnoreCase))
            {
                appToRun = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConnection, StringComparison.InvariantCultureIgnoreCase));
            }
            else if (appName.Equals(Resources.LogServerConfigurationExe, StringComparison.InvariantCultureIgnoreCase))
            {
                appToRun = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureLogServerConfiguration, StringComparison.InvariantCultureIgnoreCase));
            }

            return appToRun;
        }

        /// <summary>
        /// Launches the apps.
        /// </summary>
        /// <param name="canLaunchWithoutUac">if set to <c>true</c>, launch each app directly otherwise launch each app through UAC.</param>
        private void LaunchApps(bool canLaunchWithoutUac)
        {
            // Figure out how many post install apps need to run (this will determine how install complete event signalled)
            InstallComponent dataServerConfiguration = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConfiguration, StringComparison.InvariantCultureIgnoreCase));

            if (dataServerConfiguration != null)
            {
                this._numberApprovedLanchApps++;
            }

            InstallComponent dataServerConnection = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConnection, StringComparison.InvariantCultureIgnoreCase));

            if (dataServerConnection != null)
            {
                this._numberApprovedLanchApps++;
            }

            InstallComponent logServerConfiguration = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureLogServerConfiguration, StringComparison.InvariantCultureIgnoreCase));

            if (logServerConfiguration != null)
            {
                this._numberApprovedLanchApps++;
            }

            // With no tool rows present, for example when nothing that adds them was selected,
            // completion is raised right away.
            if (_numberApprovedLanchApps == 0)
            {
                // If there are no post install apps to run, we're done
                _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "No additional config apps to run. Signal install complete");

                this.OnInstallationCompleted();
            }
            else
            {
                //do the launching of the next app without UAC because it's been approved in that way, this will call the next app to launch as well until there are no more
                if (canLaunchWithoutUac)
                {
                    // Only the first tool is started here. Each LaunchApprovedExeComplete removes
                    // the finished row and starts the next, until none remain.
                    LaunchNextAppWithoutUac();
                }
                else //launch each application that is under Program Files since they will need to accept UAC
                {
                    // In this branch each tool runs synchronously, one after another, on the
                    // calling thread. Installing and Installed are set around a blocking call, so
                    // the interim state may never be drawn.
                    if (dataServerConfiguration != null)
                    {
                        //set the app to running
                        dataServerConfiguration.InstallState = InstallState.Installing;

                        this.ProgressMessage = Resources.DataServerConfigurationDisplayName;

                        this.LaunchApplication(false, ExternalApplications.DataServerConfiguration);

                        //set the app to installed once the process finishes
                        dataServerConfiguration.InstallState = InstallState.Installed;
                    }

                    if (dataServerConnection != null)
                    {
                        //set the app to installing
                        dataServerConnection.InstallState = InstallState.Installing;

                        this.ProgressMessage = Resources.DataServerConnectionDisplayName;

                        this.LaunchApplication(false, ExternalApplications.DataServerConnection);

                        //set the app to installed once the process finishes
                        dataServerConnection.InstallState = InstallState.Installed;
                    }

                    if (logServerConfiguration != null)
                    {
                        //set the app to installing
                        logServerConfiguration.InstallState = InstallState.Installing;

                        this.ProgressMessage = Resources.LogServerConfigurationDisplayName;

                        this.LaunchApplication(false, ExternalApplications.LogServerConfiguration);

                        //set the app to installed once the process finishes
                        logServerConfiguration.InstallState = InstallState.Installed;
                    }

                    _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Signal install complete");

                    // Completion here does not use the counter, because all tools have already
                    // exited by this point.
                    this.OnInstallationCompleted();
                }
            }
        }

        /// <summary>
        /// Launches the next app without UAC.
        /// </summary>
        private void LaunchNextAppWithoutUac()
        {
            // Lookup order sets the launch order. A row removed after its tool finishes makes the
            // next lookup fall through to the following tool.
            InstallComponent dataServerConfiguration = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConfiguration, StringComparison.InvariantCultureIgnoreCase));

            if (dataServerConfiguration != null)
            {
                ProgressMessage = Resources.DataServerConfigurationDisplayName;
                LaunchApplication(true, ExternalApplications.DataServerConfiguration);
            }
            else
            {
                InstallComponent dataServerConnection = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureDataServerConnection, StringComparison.InvariantCultureIgnoreCase));

                if (dataServerConnection != null)
                {
                    ProgressMessage = Resources.DataServerConnectionDisplayName;
                    LaunchApplication(true, ExternalApplications.DataServerConnection);
                }
                else
                {
                    InstallComponent logServerConfiguration = _featuresAndPackagesTobeInstalled.Find(item => item.Name.Equals(Resources.MoxieFeatureLogServerConfiguration, StringComparison.InvariantCultureIgnoreCase));

                    if (logServerConfiguration != null)
                    {
                        ProgressMessage = Resources.LogServerConfigurationDisplayName;
                        LaunchApplication(true, ExternalApplications.LogServerConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Launches the external application.
        /// </summary>
        /// <param name="executable">The executable.</param>
        /// <param name="arguments">The arguments.</param>
        private void LaunchExternalApplication(string executable, string arguments)
        {
            _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Launching " + executable);

            // A missing executable is skipped without any log entry besides "Launching", and the
            // caller then marks the row Installed anyway.
            if (File.Exists(executable))
            {
                try
                {
                    using (Process process = Process.Start(executable, arguments))
                    {
                        if (process != null)
                        {
                            // Waits without a timeout, so a tool that never exits holds up the
                            // install page.
                            process.WaitForExit();

                            int returnValue = process.ExitCode;
                        }
                    }
                }
                catch (Exception)
                {
                    _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Failed to launch " + executable);
                }
            }
        }

        /// <summary>
        /// Launches the application.
        /// </summary>
        /// <param name="canLaunchWithoutUac">If set to <c>true</c> the native API to launch an app will be used, otherwise launch via the shell (start) process.</param>
        /// <param name="application">The application to launch.</param>
        private void LaunchApplication(bool canLaunchWithoutUac, ExternalApplications application)
        {
            string key = string.Empty;
            string exeName = string.Empty;
            string arguments = string.Empty;

            switch (application)
            {
                case ExternalApplications.DataServerConnection:
                    key = Resources.ApprovedDataServerConnection;
                    exeName = Resources.DataServerConnectionExe;
                    break;

                case ExternalApplications.DataServerConfiguration:
                    // The Enterprise and other install types differ only in the log line and the
                    // arguments below. Both use the same key and executable.
                    if (_mainViewModel.ClientPackage.InstallType == InstallType.Enterprise)
                        _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Data Server Configuration for Enterprise");
                    else
                        _mainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Data Server Configuration for Commercial");

                    key = Resources.ApprovedDataServerConfiguration;
                    exeName = Resources.DataServerConfigurationExe;
                    // Non-Enterprise installs add "/c" to the data server configuration arguments.
                    // The other tools get no arguments.
                    arguments = _mainViewModel.ClientPackage.InstallType == InstallType.Enterprise ? "/d /install" : "/d /install /c";
                    break;
                case ExternalApplications.LogServerConfiguration:
                    key = Resources.ApprovedLogServerConfiguration;
                    exeName = Resources.LogServerConfigurationExe;
                    break;
            }

            if (canLaunchWithoutUac)
            {
                // The key names an approved executable declared in the bundle, and the elevated
                // engine starts it. IntPtr.Zero gives it no parent window, and the result arrives
                // later through LaunchApprovedExeComplete.
                _mainViewModel.Bootstrapper.Engine.LaunchApprovedExe(IntPtr.Zero, key, arguments);
            }
            else
            {
                // The full path comes from a resource format, with the install folder as argument
                // 0 and the executable name as argument 1.
                string pathname = string.Format(CultureInfo.InvariantCulture, Resources.Executable, _componentViewModel.InstallFolder, exeName);
                this.LaunchExternalApplication(pathname, arguments);
            }
        }

        /// <summary>
        /// Called when the installation is complete
        /// </summary>
        protected void OnInstallationCompleted()
        {
            // Can fire from several paths: the apply failure or cancel path, no tools to run, the
            // synchronous path, or the last approved launch.
            if (InstallationCompleted != null)
            {
                this.InstallationCompleted(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// The external applications that can be launched from the installer
    /// </summary>
    public enum ExternalApplications
    {
        /// <summary>
        /// The data server connection
        /// </summary>
        DataServerConnection,

        /// <summary>
        /// The data server configuration
        /// </summary>
        DataServerConfiguration,

        /// <summary>
        /// The log server configuration
        /// </summary>
        LogServerConfiguration
    }
}
