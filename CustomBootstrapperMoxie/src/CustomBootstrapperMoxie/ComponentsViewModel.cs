/*
 * Runs the component-selection page of a WiX Burn bootstrapper. It builds a two-branch tree of
 * installable components and listens to the engine's detect events to mark each item as installed,
 * upgradable or absent. Later it turns the user's ticks into feature and package requests at plan
 * time. The constructor picks the tree layout from the InstallType engine variable and subscribes
 * every detect and plan handler. DetectComplete then drops two of the detect handlers and starts
 * listening for checkbox changes. Each change recomputes prerequisites, whether installing is
 * allowed, and a running disk-space total in requiredSpace, which the planning handlers share with
 * the detected package list.
 */
namespace CustomBootstrapperMoxie
{
    using Microsoft.Deployment.WindowsInstaller;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using CustomBootstrapperShared;

    /// <summary>
    /// Property setters raise PropertyChanged with the property's name so WPF bindings on the page
    /// refresh; most setters raise it on every assignment, the command and progress setters only
    /// when the value differs.
    /// </summary>
    public class ComponentsViewModel : INotifyPropertyChanged
    {
        private const string VCPlusRedist13 = "Microsoft Visual C++ 2013 x64 Additional Runtime";
        /// <summary>
        /// Version prefix handed to the shared redistributable check for the 2013 runtime, paired
        /// with true as the second argument.
        /// </summary>
        private const string VCPlusRedistVer2013 = "12.";
        /// <summary>
        /// One-element read-only list holding the root view model, so a tree view can bind to a
        /// collection whose only top entry is the root.
        /// </summary>
        private readonly ReadOnlyCollection<ComponentSelectionViewModel> _firstGeneration;
        /// <summary>
        /// View-model wrapper over _Root. Children[0] is the Moxie components branch and
        /// Children[1] the data suite branch; much of this class indexes those two positions
        /// directly, so any tree layout must keep them first and in that order.
        /// </summary>
        private readonly ComponentSelectionViewModel _MoxieRoot;
        /// <summary>
        /// Set only in DetectBegin, and only when the client package requires the media player;
        /// while true, DetectComplete keeps installation disabled.
        /// </summary>
        private bool IsMediaPlayerRequiredAndNotInstalled;
        private ICommand _BrowseCommand;
        /// <summary>
        /// Filled in DetectRelatedMsiPackage with the installed product's features and their
        /// states; Dictionary.Add throws if the same feature name is added twice.
        /// </summary>
        private Dictionary<string, Microsoft.Deployment.WindowsInstaller.InstallState> _FeatureList;
        /// <summary>
        /// Summary list of what will be installed: cached prerequisite components plus one entry
        /// per ticked feature added at plan time. The page can read it through
        /// FeaturesToBeInstalled.
        /// </summary>
        private List<InstallComponent> _FeaturesTobeInstalled;
        private String _InstallFolder;
        private Boolean _IsInstallFolderBrowseable;
        private MainViewModel _MainViewModel;
        /// <summary>
        /// Created once, the first time the 2019 runtime is detected as missing, and then reused.
        /// DeterminePrerequisites re-adds and removes this same instance as ticks change.
        /// </summary>
        private InstallComponent _MicroSoftCPrerequisiteComponent;
        /// <summary>
        /// Same pattern as the 2019 component, for the 2013 runtime.
        /// </summary>
        private InstallComponent _MicroSoftC2013PrerequisiteComponent;

        // Retrieve the preresquisites detected and available to be installed
        private List<string> _MoxiePrerequisites;
        private ICommand _NextCommand;
        private Int32 _OverallProgress;
        /// <summary>
        /// One Package per package that reaches the common bookkeeping in DetectPackageComplete.
        /// PlanPackageBegin looks up a package's detected state here by name.
        /// </summary>
        private List<Package> _PackageList;
        /// <summary>
        /// Packages that PlanPackageBegin requests as Present because they were detected Absent and
        /// their item is ticked; also used to find the folder name for the INSTALLDIR variable.
        /// </summary>
        private List<InstallComponent> _PackagesTobeInstalled;
        /// <summary>
        /// Bound list of prerequisite messages. After detection it never stays empty: the "none"
        /// resource message is added when nothing was found.
        /// </summary>
        private ObservableCollection<String> _Prerequisites;
        private ICommand _PreviousCommand;
        private String _SpaceAvailable;
        private String _SpaceRequired;

        /// <summary>
        /// Starts Hidden in the constructor; nothing else in this class changes it.
        /// </summary>
        private Visibility _ProgressVisible;

        private Component _Root;

        private InstallComponent _SqlCePrerequisiteComponent;

        /// <summary>
        /// Moves to Modify when the client package is detected Present, and to Uninstall when a
        /// related MSI with the client package id is found.
        /// </summary>
        private InstallAction action = InstallAction.Install;
        private string InstallDirectory = string.Empty;
        /// <summary>
        /// Holds the version of the last related MSI detected for a package other than the main
        /// Moxie one. DetectPackageComplete reads it to choose between a fresh install and an
        /// upgrade for a data suite item, then clears it.
        /// </summary>
        private string msiVersionInstalled = string.Empty;
        /// <summary>
        /// Running disk-space total in the same units as the Cost values in the trees. Absent data
        /// suite packages and tick changes move it up or down, and item_TreeViewItemChecked formats
        /// it into SpaceRequired.
        /// </summary>
        private double requiredSpace = 0d;
        private bool _IsBackButtonEnabled = true;
        private bool _MoxieCanBeInstalled = true;

        // Public Notifying Properties
        public event EventHandler InstallationCompleted;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand BrowseCommand
        {
            get
            {
                return this._BrowseCommand;
            }

            set
            {
                if (this._BrowseCommand != value)
                {
                    this._BrowseCommand = value;
                    this.OnPropertyChanged("BrowseCommand");
                }
            }
        }

        public Dictionary<string, Microsoft.Deployment.WindowsInstaller.InstallState> FeatureList
        {
            get
            {
                return this._FeatureList;
            }
        }

        public List<InstallComponent> FeaturesToBeInstalled
        {
            get
            {
                return this._FeaturesTobeInstalled;
            }
        }

        public ReadOnlyCollection<ComponentSelectionViewModel> FirstGeneration
        {
            get
            {
                return this._firstGeneration;
            }
        }

        /// <summary>
        /// Free space in gibibytes on the drive holding InstallFolder, or -1 when no ready drive
        /// matches.
        /// </summary>
        public double FreeSpace { get; set; }
        /// <summary>
        /// Assigning a folder also recomputes FreeSpace and the SpaceAvailable text. For
        /// "C:\Apps\Tool", Path.GetPathRoot gives "C:\", which has the same form as DriveInfo.Name.
        /// </summary>
        public string InstallFolder
        {
            get
            {
                return this._InstallFolder;
            }

            set
            {
                this._InstallFolder = value;
                this.FreeSpace = this.GetTotalFreeHDDSize(Path.GetPathRoot(this._InstallFolder));
                // Two decimals, e.g. 12.3456 becomes "12.35" and the not-found value -1 becomes
                // "-1.00".
                var spaceAvailable = string.Format("{0:0.00}", this.FreeSpace);

                this.SpaceAvailable = string.Format(CustomBootstrapperMoxie.Properties.Resources.SpaceAvailable, spaceAvailable);
                this.OnPropertyChanged("InstallFolder");
            }
        }

        /// <summary>
        /// Not set anywhere in this class. Callers set it, and DetectComplete and
        /// DeterminePrerequisites refuse installation while it is true.
        /// </summary>
        public bool IsAnotherMoxieProductInstalled { get; set; }

        public Boolean IsBackButtonEnabled
        {
            get
            {
                return this._IsBackButtonEnabled;
            }
            set
            {
                this._IsBackButtonEnabled = value;
                this.OnPropertyChanged("IsBackButtonEnabled");

            }
        }

        public Boolean IsInstallFolderBrowseable
        {
            get
            {
                return this._IsInstallFolderBrowseable;
            }
            set
            {
                this._IsInstallFolderBrowseable = value;
                this.OnPropertyChanged("IsInstallFolderBrowseable");
            }
        }

        public bool MoxieCanBeInstalled
        {
            get
            {
                return _MoxieCanBeInstalled;
            }
            set
            {
                _MoxieCanBeInstalled = value;
                OnPropertyChanged("MoxieCanBeInstalled");
            }
        }

        public ComponentSelectionViewModel MoxieRoot
        {
            get
            {
                return this._MoxieRoot;
            }
        }

        public string MSIVersionInstalled
        {
            get { return this.msiVersionInstalled; }
            // A null assignment is ignored and the previous version is kept; an empty string is
            // how DetectPackageComplete clears the value.
            set
            {
                if (value != null)
                {
                    this.msiVersionInstalled = value;
                    this.OnPropertyChanged("MsiVersionInstalled");
                }
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return this._NextCommand;
            }

            set
            {
                if (this._NextCommand != value)
                {
                    this._NextCommand = value;
                    this.OnPropertyChanged("NextCommand");
                }
            }
        }

        public Int32 OverallProgress
        {
            get
            {
                return this._OverallProgress;
            }

            set
            {
                if (this._OverallProgress != value)
                {
                    this._OverallProgress = value;
                    this.OnPropertyChanged("OverallProgress");
                }
            }
        }

        public List<InstallComponent> PackagesToBeInstalled
        {
            get
            {
                return this._PackagesTobeInstalled;
            }
        }

        public ObservableCollection<String> Prerequisites
        {
            get
            {
                return this._Prerequisites;
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return this._PreviousCommand;
            }

            set
            {
                if (this._PreviousCommand != value)
                {
                    this._PreviousCommand = value;
                    this.OnPropertyChanged("PreviousCommand");
                }
            }
        }

        public Visibility ProgressVisible
        {
            get
            {
                return this._ProgressVisible;
            }

            set
            {
                this._ProgressVisible = value;
                this.OnPropertyChanged("ProgressVisible");
            }
        }

        public String SpaceAvailable
        {
            get
            {
                return this._SpaceAvailable;
            }

            set
            {
                this._SpaceAvailable = value;
                this.OnPropertyChanged("SpaceAvailable");
            }
        }

        // Disk Space required
        public String SpaceRequired
        {
            get
            {
                return this._SpaceRequired;
            }

            set
            {
                this._SpaceRequired = value;
                this.OnPropertyChanged("SpaceRequired");
            }
        }

        /// <summary>
        /// The order matters: the lists must exist before the handlers are wired, and the tree must
        /// exist before it is wrapped in _MoxieRoot and indexed.
        /// </summary>
        public ComponentsViewModel(CustomBootstrapperShared.MainViewModel mainViewModel)
        {
            if (mainViewModel == null)
            {
                throw new ArgumentNullException("mainViewModel");
            }

            // Initialize the lists.
            this._PackageList = new List<Package>();
            this._PackagesTobeInstalled = new List<InstallComponent>();
            this._FeatureList = new Dictionary<string, Microsoft.Deployment.WindowsInstaller.InstallState>();
            this._FeaturesTobeInstalled = new List<InstallComponent>();
            // Retrieve the preresquisites detected and available to be installed
            _MoxiePrerequisites = new List<string>();

            this._MainViewModel = mainViewModel;

            this.IsInstallFolderBrowseable = true;

            // The Burn string variable InstallType is copied unchanged into INSTALLATIONTYPE, even
            // when empty. It is passed to the client package only when it has a value.
            var installType = this._MainViewModel.Bootstrapper.Engine.StringVariables["InstallType"];
            this._MainViewModel.Bootstrapper.Engine.StringVariables["INSTALLATIONTYPE"] = installType;
            if (!string.IsNullOrEmpty(installType))
            {
                this._MainViewModel.ClientPackage.SetInstallType(installType);
            }
            // The install type is compared case-insensitively with two resource values; the
            // enterprise layout adds extra items to the Moxie branch.
            if (string.Compare(installType, CustomBootstrapperMoxie.Properties.Resources.InstallTypeEnterprise, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                this.CreateEnterpriseTree();
            }
            else if (string.Compare(installType, CustomBootstrapperMoxie.Properties.Resources.InstallTypeCommerial, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                this.CreateCommercialTree();
            }

            this._MoxieRoot = new ComponentSelectionViewModel(this._Root);
            // The Moxie branch opens expanded and the data suite branch collapsed. This needs at
            // least two branches, which both layouts supply.
            this._MoxieRoot.Children[0].IsExpanded = true;
            this._MoxieRoot.Children[1].IsExpanded = false;

            this._firstGeneration = new ReadOnlyCollection<ComponentSelectionViewModel>(new ComponentSelectionViewModel[] { this._MoxieRoot });

            this._MainViewModel = mainViewModel;
            // Detect and plan handlers are attached here, so this object must be built before the
            // engine starts detection.
            this.WireupBootstrapperDetectEvent();
            // DetectBegin and DetectPackageComplete add messages to this collection; several
            // branches of DetectPackageComplete test it for null before using it.
            this._Prerequisites = new ObservableCollection<string>();
            this.ProgressVisible = Visibility.Hidden;


        }

        /// <summary>
        /// Mirror of RegisterforCheckedEvent. Nodes from index 2 on lose the handler twice, once in
        /// the first loop and again in the last, matching the two subscriptions they receive. With
        /// the two-branch trees built here, the last loop runs zero times.
        /// </summary>
        public void UnRegisterforCheckedEvent()
        {
            foreach (var item in _MoxieRoot.Children)
            {
                item.TreeViewItemChecked -= item_TreeViewItemChecked;
            }
            foreach (var item in _MoxieRoot.Children[0].Children)
            {
                item.TreeViewItemChecked -= item_TreeViewItemChecked;
            }
            foreach (var item in _MoxieRoot.Children[1].Children)
            {
                item.TreeViewItemChecked -= item_TreeViewItemChecked;
            }
            for (int i = 2; i < _MoxieRoot.Children.Count(); i++)
            {
                _MoxieRoot.Children[i].TreeViewItemChecked -= item_TreeViewItemChecked;
            }

        }

        protected void OnInstallationCompleted()
        {
            // Raised with an empty EventArgs and only when someone is subscribed.
            if (this.InstallationCompleted != null)
            {
                this.InstallationCompleted(this, new EventArgs());
            }
        }

        // Create the OnPropertyChanged method to raise the event
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null test and
            // the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Event handlers for Bootstrapper/Burn's events
        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            // The media player check runs only for client packages that require it. A missing
            // player adds a manual-prerequisite message and later blocks installation.
            if (_MainViewModel.ClientPackage.RequiresMediaPlayer)
            {
                IsMediaPlayerRequiredAndNotInstalled = ! DetectMediaPlayer10andUpInstalled();
                if (IsMediaPlayerRequiredAndNotInstalled)
                {
                    var prereqMessage = string.Format(CustomBootstrapperMoxie.Properties.Resources.MissingManualPrerequisite,
                                                      CustomBootstrapperMoxie.Properties.Resources.MediaPlayer10);
                    _Prerequisites.Add(prereqMessage);
                }
            }
        }

        private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Removing these two handlers means a later detect pass will not add packages or
            // prerequisites a second time. DetectBegin, DetectMsiFeature and
            // DetectRelatedMsiPackage stay attached unless removed elsewhere.
            this._MainViewModel.Bootstrapper.DetectPackageComplete -= this.Bootstrapper_DetectPackageComplete;
            this._MainViewModel.Bootstrapper.DetectComplete -= this.Bootstrapper_DetectComplete;
            // Checkbox handling starts only here, so item_TreeViewItemChecked cannot have run for
            // the ticks set while detect events were being processed.
            RegisterforCheckedEvent();

            // This is the starting permission; DeterminePrerequisites recomputes it on every tick
            // change.
            MoxieCanBeInstalled = (! IsMediaPlayerRequiredAndNotInstalled) && (! IsAnotherMoxieProductInstalled);

            // When no Moxie item is ticked, Studio is pre-ticked if it exists and is not
            // installed. If Studio cannot be ticked and no data suite item is ticked either,
            // installation is disabled and the required space shows zero.
            if (! this._MoxieRoot.Children[0].Children.Any(item => item.IsChecked.GetValueOrDefault()))
            {
                var studio = this._MoxieRoot.Children[0].Children.Find(item => item.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Studio));
                if (studio != null && !studio.IsInstalled)
                {
                    studio.IsChecked = true;
                }
                else if (! this._MoxieRoot.Children[1].Children.Any(item => item.IsChecked.GetValueOrDefault()))
                {
                    MoxieCanBeInstalled = false;

                    // Formats the integer 0 with two decimals, giving "0.00".
                    var spaceRequired = string.Format("{0:0.00}", 0);

                    this.SpaceRequired = string.Format(CustomBootstrapperMoxie.Properties.Resources.SpaceRequired, spaceRequired);
                }
            }
            else
            {
                // When a Moxie item is already ticked, the displayed requirement still starts at
                // "0.00"; requiredSpace itself is not reset.
                var spaceRequired = string.Format("{0:0.00}", 0);

                this.SpaceRequired = string.Format(CustomBootstrapperMoxie.Properties.Resources.SpaceRequired, spaceRequired);
            }

            // Snapshot of the detected prerequisite messages, taken before the "none" placeholder
            // is added. DeterminePrerequisites restores messages from this snapshot after the user
            // unticks and reticks items.
            _MoxiePrerequisites.AddRange(_Prerequisites);
            if (_Prerequisites.Count == 0)
            {
                _Prerequisites.Add(CustomBootstrapperMoxie.Properties.Resources.MoxiePrerequisiteNone);
            }
        }

        /// <summary>
        /// Matches an MSI feature to a Moxie branch item by name, ignoring case. The SyncManager
        /// feature maps to the SyncService item, and that pair is compared case-sensitively. A
        /// feature that is already Local gets its item labelled as installed, unticked and locked.
        /// </summary>
        private void Bootstrapper_DetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
            foreach (ComponentSelectionViewModel child in this._MoxieRoot.Children[0].Children)
            {
                if (string.Compare(child.Name, e.FeatureId, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                  (e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncManager) &&  child.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncService)))
                {
                    if (e.State == FeatureState.Local)
                    {
                        child.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.InstallMessage, child.DisplayName, CustomBootstrapperMoxie.Properties.Resources.InstallComponent);
                        child.IsChecked = false;
                        child.IsEnabled = false;
                        child.IsInstalled = true;
                    }
                }
            }
        }

        // Detect (if any) C++ runtime and SQL CE prerequisites
        private void Bootstrapper_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // The client package being present switches the recorded action from Install to
            // Modify.
            if (string.Compare(e.PackageId, this._MainViewModel.ClientPackage.Id, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (e.State == PackageState.Present)
                {
                    this.action = InstallAction.Modify;
                }
            }

            // The 2013 runtime counts as missing only if the engine reports it Absent and the
            // shared registry check also finds no matching redistributable. When missing, control
            // falls through to the common bookkeeping below. When present, the method logs and
            // returns, so the package never enters _PackageList or Logs.
            if (string.Compare(e.PackageId, "VisualStudioCPlusRuntime2013", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (e.State == PackageState.Absent && ! CustomBootstrapperShared.InstalledProgramsDetection.IsRedistributableInstalled(VCPlusRedistVer2013, true))
                {
                    // Returning here also skips the bookkeeping for this package.
                    if (this._Prerequisites == null)
                        return;
                    var prereqMessage = string.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2013);

                    // Built once and reused, so repeated detection keeps one instance that later
                    // Contains and Remove calls can match.
                    if (this._MicroSoftC2013PrerequisiteComponent == null)
                        this._MicroSoftC2013PrerequisiteComponent = new InstallComponent(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2013, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2013, CustomBootstrapperShared.InstallState.Remove);

                    this._FeaturesTobeInstalled.Add(this._MicroSoftC2013PrerequisiteComponent);
                    this._Prerequisites.Add(prereqMessage);

                }
                else
                {
                    this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Detected " + e.PackageId + " is in Present state");
                    return;

                }


            }
            if (string.Compare(e.PackageId, "VisualStudioCPlusRuntime2019", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Same flow as the 2013 block, using the "14.1" prefix with false as the second
                // argument.
                if (e.State == PackageState.Absent && !CustomBootstrapperShared.InstalledProgramsDetection.IsRedistributableInstalled("14.1", false))
                {
                    if (this._Prerequisites == null)
                        return;
                    var prereqMessage = string.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2019);

                    if (this._MicroSoftCPrerequisiteComponent == null)
                        this._MicroSoftCPrerequisiteComponent = new InstallComponent(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2019, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2019, CustomBootstrapperShared.InstallState.Remove);

                    this._FeaturesTobeInstalled.Add(this._MicroSoftCPrerequisiteComponent);
                    this._Prerequisites.Add(prereqMessage);

                }
                else
                {
                    this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Detected " + e.PackageId + " is in Present state");
                    return;

                }

            }
            // Every package that gets this far is logged and recorded with its detected state for
            // PlanPackageBegin.
            this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Detected " + e.PackageId + " is in " + e.State + " state");
            // Records the name of the Burn per-package log variable for this package, which has
            // the form WixBundleLog_ followed by the package id.
            this._MainViewModel.Logs.Add("WixBundleLog_" + e.PackageId);
            this._PackageList.Add(new Package(e.PackageId, e.State));

            // Only data suite leaves are matched to packages here. An Absent package stays
            // selectable: without a recorded related version it starts unticked, and with one it
            // is labelled as an upgrade and pre-ticked. Present and Obsolete packages are labelled
            // installed and locked.
            foreach (ComponentSelectionViewModel item in this._MoxieRoot.Children[1].Children)
            {
                if (string.Compare(e.PackageId, item.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    switch (e.State)
                    {
                        case PackageState.Absent:
                            item.IsEnabled = true;
                            if (string.IsNullOrEmpty(this.MSIVersionInstalled))
                            {
                                item.IsChecked = false;
                            }
                            else
                            {
                                item.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.UpgradeMessage, item.DisplayName, CustomBootstrapperMoxie.Properties.Resources.UpgradeComponent);
                                item.IsChecked = true;
                                item.IsUpgrade = true;
                            }
                            // The client package's Cost, not the item's own Cost, is added for
                            // each absent data suite package.
                            this.requiredSpace += this._MainViewModel.ClientPackage.Cost;
                            break;
                        case PackageState.Present:
                            item.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.InstallMessage, item.DisplayName, CustomBootstrapperMoxie.Properties.Resources.InstallComponent);
                            item.IsEnabled = false;
                            item.IsChecked = false;
                            item.IsInstalled = true;
                            break;
                        case PackageState.Obsolete:
                            item.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.InstallMessage, item.DisplayName, CustomBootstrapperMoxie.Properties.Resources.InstallComponent);
                            item.IsEnabled = false;
                            item.IsChecked = false;
                            item.IsInstalled = true;
                            break;
                    }
                    // Clearing after each matched item means a related version recorded for one
                    // package affects only the next matching package detection.
                    this.MSIVersionInstalled = string.Empty;
                }
            }

            // The 32-bit SQL CE package is offered only on a 32-bit OS and the x64 package only on
            // a 64-bit OS. Both share one cached component, so the first one created is kept.
            if (string.Compare(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.SQLExpressCE, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                {
                    if (e.State == PackageState.Absent)
                    {
                        if (this._Prerequisites != null && ! CustomBootstrapperShared.OSInfo.Is64BitOperatingSystem)
                        {
                            var prereqMessage = string.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.SQLCE32);

                            if (this._SqlCePrerequisiteComponent == null)
                                this._SqlCePrerequisiteComponent = new InstallComponent(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.SQLCE32, CustomBootstrapperMoxie.Properties.Resources.SQLCE32, CustomBootstrapperShared.InstallState.Remove);

                            this._FeaturesTobeInstalled.Add(this._SqlCePrerequisiteComponent);
                            this._Prerequisites.Add(prereqMessage);

                        }
                    }


                }
            }
            if (string.Compare(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.SQLExpressCEx64, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                {
                    if (e.State == PackageState.Absent)
                    {
                        if (this._Prerequisites != null && CustomBootstrapperShared.OSInfo.Is64BitOperatingSystem)
                        {
                            var prereqMessage = string.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.SQLCE64);

                            if (this._SqlCePrerequisiteComponent == null)
                                this._SqlCePrerequisiteComponent = new InstallComponent(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.SQLCE64, CustomBootstrapperMoxie.Properties.Resources.SQLCE64, CustomBootstrapperShared.InstallState.Remove);

                            this._FeaturesTobeInstalled.Add(this._SqlCePrerequisiteComponent);
                            this._Prerequisites.Add(prereqMessage);

                        }
                    }
                }
            }
        }

        private void Bootstrapper_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // The version is kept for any related package except the main Moxie one;
            // DetectPackageComplete consumes it.
            if (string.Compare(e.PackageId, CustomBootstrapperMoxie.Properties.Resources.Moxie, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                this.MSIVersionInstalled = e.Version.ToString();
            }
            this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, " in DetectRelatedMsiPackage function: Detected " + e.PackageId + " " + e.Version.ToString());

            // A related MSI with the client package id means a Moxie product is already on the
            // machine. Detaching DetectMsiFeature stops feature detection from overwriting the
            // upgrade or installed labels set below.
            if (string.Compare(e.PackageId, this._MainViewModel.ClientPackage.Id, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                this.action = InstallAction.Uninstall;
                this._MainViewModel.Bootstrapper.DetectMsiFeature -= this.Bootstrapper_DetectMsiFeature;

                // Positive when the bundled version is newer, e.g. "3.2.0" against an installed
                // "3.1.5" gives 1 (upgrade); equal versions give 0 (already installed). A version
                // string with no minor part, such as "3", makes the Version constructor throw.
                int upgradeFlag = new Version(this._MainViewModel.ClientPackage.Version).CompareTo(new Version(e.Version.ToString()));
                var productCode = e.ProductCode;
                // Reads the installed product by its product code to get its location and feature
                // states.
                var productInstall = new ProductInstallation(productCode);

                this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, productInstall + ":" + productCode + " has " + productInstall.Features.Count() + "features");

                // Each assignment to InstallFolder reruns the free-space lookup. The location is
                // then cut before its last "Moxie", e.g. "C:\Apps\Moxie\" becomes "C:\Apps\".
                this.InstallFolder = productInstall.InstallLocation;
                this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, " installed at" + productInstall.InstallLocation);
                if (this.InstallFolder.Contains("Moxie"))
                {
                    this.InstallFolder = this.InstallFolder.Substring(0, this.InstallFolder.LastIndexOf("Moxie"));
                }
                foreach (FeatureInstallation feature in productInstall.Features)
                {
                    // Every installed feature is recorded, even ones with no matching item in the
                    // tree.
                    this._FeatureList.Add(feature.FeatureName, feature.State);
                    this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, feature.FeatureName + ":" + feature.State + " " + feature.Usage);

                    foreach (ComponentSelectionViewModel item in this._MoxieRoot.Children[0].Children)
                    {
                        if (string.Compare(item.Name, feature.FeatureName, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                            (feature.FeatureName.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncManager) && item.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncService)))
                        {
                            // Only features installed locally change an item. A newer bundle locks
                            // the item ticked as an upgrade; an equal or older one locks it
                            // unticked as installed.
                            if (feature.State == Microsoft.Deployment.WindowsInstaller.InstallState.Local)
                            {
                                // In case BackComand invoke this is the right place to implement upgrade display and check logic
                                // because data entered by user will be reverted.
                                if (upgradeFlag > 0)
                                {
                                    item.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.UpgradeMessage, item.DisplayName, CustomBootstrapperMoxie.Properties.Resources.UpgradeComponent);
                                    item.IsChecked = true;
                                    item.IsEnabled = false;
                                    item.IsUpgrade = true;
                                }
                                else if (upgradeFlag <= 0)
                                {
                                    item.DisplayName = string.Format(CustomBootstrapperMoxie.Properties.Resources.InstallMessage, item.DisplayName, CustomBootstrapperMoxie.Properties.Resources.InstallComponent);
                                    item.IsChecked = false;
                                    item.IsEnabled = false;
                                    item.IsInstalled = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Set the features to be installed.
        private void Bootstrapper_PlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {

            // Features listed below are shared features and are always requested Local, whatever
            // the user ticked.
            this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "PlanMsiFeature event handler:" + e.FeatureId);

            // Ignoring the shared features which are now part of first feature Moxie.
            if (e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureAgent, StringComparison.InvariantCultureIgnoreCase) ||
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureCleanSweep, StringComparison.InvariantCultureIgnoreCase) ||
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureDataServerConnection, StringComparison.InvariantCultureIgnoreCase) ||
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureIreport, StringComparison.InvariantCultureIgnoreCase) ||
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeaturePlaceHolder, StringComparison.InvariantCultureIgnoreCase) || 
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureRemoteDeployConsole, StringComparison.InvariantCultureIgnoreCase) ||
                e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieFeatureXmlConfigMerge, StringComparison.InvariantCultureIgnoreCase))
            {
                e.State = FeatureState.Local;
            }
            else
            {
                // For other features, && binds tighter than ||, so an item matches either by its
                // own name and being ticked, or as the ticked SyncService item for the SyncManager
                // feature. A feature with no ticked match keeps the state the engine proposed.
                foreach (ComponentSelectionViewModel item in this._MoxieRoot.Children[0].Children)
                {
                    if (item.Name.Equals(e.FeatureId, StringComparison.InvariantCultureIgnoreCase) && item.IsChecked.GetValueOrDefault() ||
                        (e.FeatureId.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncManager) && item.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.SyncService)) && item.IsChecked.GetValueOrDefault())
                    {
                        // Add SQL CE (if any) to the dependency list
                        if (this._SqlCePrerequisiteComponent != null && ! this._FeaturesTobeInstalled.Contains(this._SqlCePrerequisiteComponent))
                            this._FeaturesTobeInstalled.Add(this._SqlCePrerequisiteComponent);

                        // Add the parent to the feature list along with the display name to be shown in the summary
                        this._FeaturesTobeInstalled.Add(new InstallComponent(item.Name, CustomBootstrapperMoxie.Properties.Resources.Moxie + " " + item.DisplayName, item.FolderName, CustomBootstrapperShared.InstallState.Remove));

                        // Breaking after the first match gives each feature at most one summary
                        // entry per planning pass.
                        e.State = FeatureState.Local;
                        break;
                    }
                }
            }
        }

        // Set the products to be installed.
        private void Bootstrapper_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Runs once per package during planning; the request state set here decides whether
            // the package is acted on.
            this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "PlanPackageBegin event handler");
            this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, e.PackageId + " " + e.State);

            // The x64 runtime is requested Absent unless Studio or Player is ticked; otherwise the
            // engine's proposed state stays.
            if (e.PackageId.Equals("VisualStudioCPlusRuntime64", StringComparison.InvariantCultureIgnoreCase))
            {
                bool studio = this.MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Studio) && checkedItem.IsChecked.GetValueOrDefault());
                bool player = this.MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Player) && checkedItem.IsChecked.GetValueOrDefault());
                if ((!studio && !player))
                {
                    e.State = RequestState.Absent;
                }
            }
            // Same Studio-or-Player rule for the 2013 runtime package.
            if (e.PackageId.Equals("VisualStudioCPlusRuntime2013", StringComparison.InvariantCultureIgnoreCase))
            {
                bool studio = this.MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Studio) && checkedItem.IsChecked.GetValueOrDefault());
                bool player = this.MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Player) && checkedItem.IsChecked.GetValueOrDefault());
                if ((!studio && !player))
                {
                    e.State = RequestState.Absent;
                }
            }

            // The main Moxie package is requested Present exactly when at least one Moxie branch
            // item is ticked.
            if (e.PackageId.Equals(CustomBootstrapperMoxie.Properties.Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
            {
                e.State = this._MoxieRoot.Children[0].Children.Any(item => item.IsChecked.GetValueOrDefault()) ? RequestState.Present : RequestState.Absent;
            }

            // Top-level branches whose name equals the package id are handled like the leaves
            // below: only a ticked entry whose detected state was Absent is requested Present.
            foreach (ComponentSelectionViewModel child in this._MoxieRoot.Children)
            {
                ComponentSelectionViewModel item = child;
                if (item.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase) && item.IsChecked.GetValueOrDefault())
                {
                    var tmpPackage = this._PackageList.Find(package => package.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase));
                    PackageState pkgState = tmpPackage.State;
                    if (pkgState == PackageState.Absent)
                    {
                        this._PackagesTobeInstalled.Add(new InstallComponent(item.Name, item.DisplayName, item.FolderName, CustomBootstrapperShared.InstallState.Remove));
                        e.State = RequestState.Present;
                        // The per-package folder goes into the engine variable INSTALLDIR plus the
                        // package id. For example, InstallFolder "C:\Apps" and folder name "Tools"
                        // give "C:\Apps\Tools\".
                        this._MainViewModel.Bootstrapper.Engine.StringVariables["INSTALLDIR" + e.PackageId] = this.InstallFolder +"\\"+  this._PackagesTobeInstalled.Find(package => package.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).FolderName + "\\";
                    }
                }
            }

            // Data suite leaves: a ticked package detected as Absent is added to the install list,
            // requested Present and given its folder variable. Ticked packages already present
            // keep the engine's state.
            foreach (ComponentSelectionViewModel child in this._MoxieRoot.Children[1].Children)
            {
                ComponentSelectionViewModel item = child;
                if (item.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase) && item.IsChecked.GetValueOrDefault())
                {
                    var tmpPackage = this._PackageList.Find(package => package.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase));
                    PackageState pkgState = tmpPackage.State;
                    if (pkgState == PackageState.Absent)
                    {
                        this._PackagesTobeInstalled.Add(new InstallComponent(item.Name, item.DisplayName, item.FolderName, CustomBootstrapperShared.InstallState.Remove));
                        e.State = RequestState.Present;
                        this._MainViewModel.Bootstrapper.Engine.StringVariables["INSTALLDIR" + e.PackageId] = this.InstallFolder +"\\"+  this._PackagesTobeInstalled.Find(package => package.Name.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).FolderName + "\\";
                    }
                }
            }
        }

        private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            // Every related bundle is requested None, so this bundle's plan takes no action on
            // other installed bundles.
            e.State = RequestState.None;
        }

        /// <summary>
        /// Commercial layout: the Moxie branch holds three items and the data suite branch six.
        /// Costs are in the units summed into requiredSpace.
        /// </summary>
        private void CreateCommercialTree()
        {
            this._Root = new Component
            {
                Children = 
                            {
                                new Component 
                                {
                                    Name = CustomBootstrapperMoxie.Properties.Resources.MoxieComponents,
                                    DisplayName = CustomBootstrapperMoxie.Properties.Resources.Moxie,
                                    Children = 
                                    {
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.Studio, DisplayName = CustomBootstrapperMoxie.Properties.Resources.Studio, FolderName = CustomBootstrapperMoxie.Properties.Resources.Studio, Cost = 164d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.Player, DisplayName = CustomBootstrapperMoxie.Properties.Resources.Player, FolderName = CustomBootstrapperMoxie.Properties.Resources.Player, Cost = 40d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataServer, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataServerDisplayName,FolderName = CustomBootstrapperMoxie.Properties.Resources.DataServerDisplayName, Cost = 106},
                                    }
                                },
                                new Component 
                                {
                                    Name = CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponents,
                                    DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponentsDisplayName,
                                    Children = 
                                    {
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipeClient, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipeClientDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipeClientFolderName, Cost = 6.6},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipeServer, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipeServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipeServerFolderName, Cost = 6d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipe7Server, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipe7ServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipe7ServerFolderName, Cost = 10d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.IOLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.IOLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.IOLinkDisplayName, Cost = 10d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.SQLLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.SQLLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.SQLLinkDisplayName, Cost = 76d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.XMLLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.XMLLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.XMLLinkFolderName, Cost = 8d},
                                    }
                                }
                            }
            };
        }

        /// <summary>
        /// Enterprise layout: the same two branches, with LogServer, ScriptEngine and SyncService
        /// added to the Moxie branch and a different DataPipe7Server cost. Index-based code depends
        /// on the branch order, not on the item order.
        /// </summary>
        private void CreateEnterpriseTree()
        {
            this._Root = new Component
            {
                Children = 
                            {
                                new Component 
                                {
                                    Name = CustomBootstrapperMoxie.Properties.Resources.MoxieComponents,
                                    DisplayName = CustomBootstrapperMoxie.Properties.Resources.Moxie,
                                    Children = 
                                    {
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.Studio, DisplayName = CustomBootstrapperMoxie.Properties.Resources.Studio, FolderName = CustomBootstrapperMoxie.Properties.Resources.Studio, Cost = 164d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.Player, DisplayName = CustomBootstrapperMoxie.Properties.Resources.Player, FolderName = CustomBootstrapperMoxie.Properties.Resources.Player, Cost = 40d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataServer, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataServerDisplayName, Cost = 106.0},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.LogServer, DisplayName = CustomBootstrapperMoxie.Properties.Resources.LogServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.LogServerDisplayName, Cost = 10d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.ScriptEngine, DisplayName = CustomBootstrapperMoxie.Properties.Resources.ScriptEngineDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.ScriptEngineDisplayName, Cost = 9.5},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.SyncService, DisplayName = CustomBootstrapperMoxie.Properties.Resources.SyncServiceDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.SyncServiceDisplayName, Cost = 6.4},

                                    }
                                },
                                new Component 
                                {
                                    Name = CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponents,
                                    DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponentsDisplayName,
                                    Children = 
                                    {
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipeClient, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipeClientDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipeClientFolderName, Cost = 6.6},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipeServer, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipeServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipeServerFolderName, Cost = 6d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.DataPipe7Server, DisplayName = CustomBootstrapperMoxie.Properties.Resources.DataPipe7ServerDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.DataPipe7ServerFolderName, Cost = 7d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.IOLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.IOLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.IOLinkDisplayName, Cost = 10d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.SQLLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.SQLLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.SQLLinkDisplayName, Cost = 76d},
                                        new Component { Name = CustomBootstrapperMoxie.Properties.Resources.XMLLink, DisplayName = CustomBootstrapperMoxie.Properties.Resources.XMLLinkDisplayName, FolderName = CustomBootstrapperMoxie.Properties.Resources.XMLLinkFolderName, Cost = 8d},
                                    }
                                }
                            }
            };
        }

        /// <summary>
        /// Reads the Version value of an Active Setup entry from the 32-bit view of HKLM and parses
        /// its first two characters as the major version. "12,0,..." parses to 12 and counts as
        /// installed. "9,0,..." fails to parse, TryParse sets verMaj to 0, and the result is false.
        /// A version shorter than two characters makes Substring throw.
        /// </summary>
        private bool DetectMediaPlayer10andUpInstalled()
        {
            var hasMinMediaPlayer10Installed = false;
            using (var key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var key2 = key1.OpenSubKey(@"SOFTWARE\Microsoft\Active Setup\Installed Components\{6BF52A52-394A-11d3-B153-00C04F79FAA6}", false))
                {
                    if (key2 != null)
                {
                    var versionValue = key2.GetValue("Version", null);
                    var wmp11Version = versionValue != null ? versionValue.ToString() : null;
                    if (wmp11Version != null)
                    {
                        var verMaj = 10;
                        int.TryParse(wmp11Version.Substring(0, 2), out verMaj);
                        if (verMaj >= 10)
                            {
                                hasMinMediaPlayer10Installed = true; //Minimum Media player 10 is already installed. No need to look for Media player 11
                            }
                        }
                    }
                }
            }
            return hasMinMediaPlayer10Installed;
        }

        /// <summary>
        /// Called on every tick change. The first flag is true when any Moxie branch item is
        /// ticked; the other two test Studio and Player specifically.
        /// </summary>
        private void DeterminePrerequisites()
        {
            var studioChecked = MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.IsChecked.GetValueOrDefault());
            var studio = MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Studio) && checkedItem.IsChecked.GetValueOrDefault());
            var player = MoxieRoot.Children[0].Children.Any(checkedItem => checkedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.Player) && checkedItem.IsChecked.GetValueOrDefault());



            var cRuntimePrereqComponentMessage = String.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2019);

            var cRuntimePrereqComponentMessage2013c = String.Format(CustomBootstrapperMoxie.Properties.Resources.MissingAutomaticPrerequisite, CustomBootstrapperMoxie.Properties.Resources.VisualCPlusPlusRunTime2013);

            var cRuntimePackageId = _MainViewModel.ClientPackage.PackageBitness.Equals("x64") ? "VisualStudioCPlusRuntime64" : "VisualStudioCPlusRuntime32";

            if (studioChecked)

            {
                // Restores the snapshot only if detection found real prerequisites. The
                // placeholder is dropped, each missing message is re-added, and cached components
                // are re-queued by text match. A 2013 runtime message also contains "c++", so it
                // re-queues the 2019 component too when that component exists.
                if (_MoxiePrerequisites.Any() && !_MoxiePrerequisites.Any(prereq => prereq.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxiePrerequisiteNone)))
                {
                    _Prerequisites.Remove(CustomBootstrapperMoxie.Properties.Resources.MoxiePrerequisiteNone);
                    foreach (string prereq in _MoxiePrerequisites)
                    {
                        if (!_Prerequisites.Contains(prereq))
                            _Prerequisites.Add(prereq);

                        if (prereq.ToLower().Contains("c++") && prereq.ToLower().Contains("2013"))
                            if (this._MicroSoftC2013PrerequisiteComponent != null && !this._FeaturesTobeInstalled.Contains(this._MicroSoftC2013PrerequisiteComponent))
                                this._FeaturesTobeInstalled.Add(this._MicroSoftC2013PrerequisiteComponent);
                        if (prereq.ToLower().Contains("c++"))
                            if (this._MicroSoftCPrerequisiteComponent != null && !this._FeaturesTobeInstalled.Contains(this._MicroSoftCPrerequisiteComponent))
                                this._FeaturesTobeInstalled.Add(this._MicroSoftCPrerequisiteComponent);

                        if (prereq.ToLower().Contains("sql ce"))
                            if (this._SqlCePrerequisiteComponent != null && !this._FeaturesTobeInstalled.Contains(this._SqlCePrerequisiteComponent))
                                this._FeaturesTobeInstalled.Add(this._SqlCePrerequisiteComponent);

                    }

                    // Without Studio or Player, the 2019 runtime message is withdrawn along with
                    // the 2019 and SQL CE components. If no messages remain, the placeholder
                    // returns and the summary list is emptied.
                    if (! (studio || player))
                    {
                        if (_Prerequisites.Contains(cRuntimePrereqComponentMessage))
                        {
                            _Prerequisites.Remove(cRuntimePrereqComponentMessage);
                            if (this._MicroSoftCPrerequisiteComponent != null)
                                this._FeaturesTobeInstalled.Remove(this._MicroSoftCPrerequisiteComponent);
                            if (this._SqlCePrerequisiteComponent != null)
                                this._FeaturesTobeInstalled.Remove(this._SqlCePrerequisiteComponent);

                            if (!_Prerequisites.Any())
                            {
                                _Prerequisites.Add(CustomBootstrapperMoxie.Properties.Resources.MoxiePrerequisiteNone);
                                this._FeaturesTobeInstalled.Clear();
                            }
                        }

                    }
                }


                // Installing needs a ticked item, no missing media player, and no other Moxie
                // product.
                MoxieCanBeInstalled = OneOrMoreItemsAreCheckedAndNotInstalled() && !IsMediaPlayerRequiredAndNotInstalled && !IsAnotherMoxieProductInstalled;
            }
            else
            {
            // With no Moxie item ticked, all prerequisites are dropped and only the placeholder is
            // shown. The media player condition is not applied in this case.
            this._FeaturesTobeInstalled.Clear();
            this._Prerequisites.Clear();
            this._Prerequisites.Add(CustomBootstrapperMoxie.Properties.Resources.MoxiePrerequisiteNone);

            MoxieCanBeInstalled = OneOrMoreItemsAreCheckedAndNotInstalled() && ! IsAnotherMoxieProductInstalled;
        }
        }

        /// <summary>
        /// Matches the root with an exact, case-sensitive comparison against each ready drive's
        /// Name. It returns bytes divided by 2^30, e.g. 53687091200 bytes gives 50.0, and returns
        /// -1 when nothing matches.
        /// </summary>
        private double GetTotalFreeHDDSize(string driveName)
        {
            var drives = DriveInfo.GetDrives();
            for (var i = 0; i < drives.Length; i++)
            {
                var drive = drives[i];
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalFreeSpace / 1073741824.0;
                }
            }
            return -1;
        }

        /// <summary>
        /// The sender must be a ComponentSelectionViewModel; the cast throws otherwise.
        /// Prerequisites are refreshed first, then requiredSpace is adjusted and shown.
        /// </summary>
        private void item_TreeViewItemChecked(object sender, EventArgs e)
        {
            var clickedItem = (ComponentSelectionViewModel)sender;
            DeterminePrerequisites();

            // Ticking a branch node adds the Cost of each child that is neither installed, an
            // upgrade, nor previously counted. Unticking subtracts those that were counted. For
            // example, ticking the Moxie branch with Studio 164 and Player 40 uncounted adds 204,
            // and unticking it later removes 204.
            if (clickedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieComponents))
            {
                foreach (var child in this._MoxieRoot.Children[0].Children)
                {
                    if (!child.IsUpgrade)
                    {
                        if ((!child.IsInstalled && !child.IsPreviouslyChecked.GetValueOrDefault()) && clickedItem.IsChecked.GetValueOrDefault())
                        {
                            this.requiredSpace += child.Cost;
                        }
                        else
                        {
                            if ((!child.IsInstalled && child.IsPreviouslyChecked.GetValueOrDefault()) && !clickedItem.IsChecked.GetValueOrDefault())
                            {
                                this.requiredSpace -= child.Cost;
                            }
                        }
                    }
                    // Every child, including installed and upgrade ones, takes the branch's new
                    // tick as its remembered state, so the next branch toggle does not count it
                    // twice.
                    child.IsPreviouslyChecked = clickedItem.IsChecked.GetValueOrDefault();
                }
            }
            else if (clickedItem.Name.Equals(CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponents))
            {
                foreach (var child in this._MoxieRoot.Children[1].Children)
                {
                    if (!child.IsUpgrade)
                    {
                        if ((!child.IsInstalled && !child.IsPreviouslyChecked.GetValueOrDefault()) && clickedItem.IsChecked.GetValueOrDefault())
                        {
                            this.requiredSpace += child.Cost;
                        }
                        else
                        {
                            if ((!child.IsInstalled && child.IsPreviouslyChecked.GetValueOrDefault()) && !clickedItem.IsChecked.GetValueOrDefault())
                            {
                                this.requiredSpace -= child.Cost;
                            }
                        }
                    }
                    child.IsPreviouslyChecked = clickedItem.IsChecked.GetValueOrDefault();
                }
            }

            // The clicked item's own Cost is added when ticked and subtracted when unticked,
            // unless it is installed or an upgrade. Complete and Custom install types apply the
            // same rule; any other install type skips it. Ticking a leaf of Cost 8 adds 8 and
            // unticking it removes 8.
            if (this._MainViewModel.ClientPackage.InstallType == CustomBootstrapperShared.InstallType.Complete)
            {
                // For upgrade no change to free space required.
                if (!clickedItem.IsUpgrade)
                {
                    if (clickedItem.IsChecked.GetValueOrDefault() == true && clickedItem.IsInstalled == false)
                    {
                        this.requiredSpace += clickedItem.Cost;
                    }
                    else if (clickedItem.IsChecked.GetValueOrDefault() == false && clickedItem.IsInstalled == false)
                    {
                        this.requiredSpace -= clickedItem.Cost;
                    }
                }
            }
            else if (this._MainViewModel.ClientPackage.InstallType == CustomBootstrapperShared.InstallType.Custom)
            {
                // For upgrade no change to free space required.
                if (!clickedItem.IsUpgrade)
                {
                    if (clickedItem.IsChecked.GetValueOrDefault() == true && clickedItem.IsInstalled == false)
                    {
                        this.requiredSpace += clickedItem.Cost;
                    }
                    else if (clickedItem.IsChecked.GetValueOrDefault() == false && clickedItem.IsInstalled == false)
                    {
                        this.requiredSpace -= clickedItem.Cost;
                    }
                }
            }
            // Two decimals, e.g. 204 becomes "204.00", inserted into the SpaceRequired resource
            // text.
            var spaceRequired = string.Format("{0:0.00}", this.requiredSpace);

            this.SpaceRequired = string.Format(CustomBootstrapperMoxie.Properties.Resources.SpaceRequired, spaceRequired);
        }

        /// <summary>
        /// Returns true as soon as any leaf under the first two branches is ticked, or any
        /// top-level node from index 2 on is ticked. Install state is not consulted. This needs at
        /// least two branches.
        /// </summary>
        private bool OneOrMoreItemsAreCheckedAndNotInstalled()
        {
            for (Int32 i = 0; i < 2; i++)
            {
                if (_MoxieRoot.Children[i].Children.Any(item => item.IsChecked.GetValueOrDefault()))
                    return true;

            }
            for (Int32 i = 2; i < _MoxieRoot.Children.Count(); i++)
            {
                if (_MoxieRoot.Children[i].IsChecked.GetValueOrDefault())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Subscribes both branch nodes and all their leaves. Nodes from index 2 on are covered by
        /// the first loop and again by the last, so a change there would run the handler twice.
        /// </summary>
        private void RegisterforCheckedEvent()
        {
            foreach (var item in _MoxieRoot.Children)
            {
                item.TreeViewItemChecked += item_TreeViewItemChecked;
            }
            foreach (var item in _MoxieRoot.Children[0].Children)
            {
                item.TreeViewItemChecked += item_TreeViewItemChecked;
            }
            foreach (var item in _MoxieRoot.Children[1].Children)
            {
                item.TreeViewItemChecked += item_TreeViewItemChecked;
            }
            for (int i = 2; i < _MoxieRoot.Children.Count(); i++)
            {
                _MoxieRoot.Children[i].TreeViewItemChecked += item_TreeViewItemChecked;
            }

        }
        /// <summary>
        /// Attaches eight engine handlers. DetectComplete later removes two of them and
        /// DetectRelatedMsiPackage may remove DetectMsiFeature; no code here removes the plan
        /// handlers.
        /// </summary>
        private void WireupBootstrapperDetectEvent()
        {
            this._MainViewModel.Bootstrapper.DetectBegin += new EventHandler<DetectBeginEventArgs>(Bootstrapper_DetectBegin);

            this._MainViewModel.Bootstrapper.DetectMsiFeature += new EventHandler<DetectMsiFeatureEventArgs>(this.Bootstrapper_DetectMsiFeature);

            this._MainViewModel.Bootstrapper.DetectPackageComplete += new EventHandler<DetectPackageCompleteEventArgs>(this.Bootstrapper_DetectPackageComplete);

            this._MainViewModel.Bootstrapper.DetectComplete += new EventHandler<DetectCompleteEventArgs>(this.Bootstrapper_DetectComplete);

            this._MainViewModel.Bootstrapper.PlanPackageBegin += new EventHandler<PlanPackageBeginEventArgs>(this.Bootstrapper_PlanPackageBegin);

            this._MainViewModel.Bootstrapper.PlanMsiFeature += new EventHandler<PlanMsiFeatureEventArgs>(this.Bootstrapper_PlanMsiFeature);

            this._MainViewModel.Bootstrapper.PlanRelatedBundle += new EventHandler<PlanRelatedBundleEventArgs>(this.Bootstrapper_PlanRelatedBundle);

            this._MainViewModel.Bootstrapper.DetectRelatedMsiPackage += new EventHandler<DetectRelatedMsiPackageEventArgs>(this.Bootstrapper_DetectRelatedMsiPackage);
        }
    }
}
