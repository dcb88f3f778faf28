/*
 * Drives the component page of a WiX bootstrapper UI. The constructor subscribes to the engine's
 * detect, plan, progress and apply events, then starts detection. Detect events fill the
 * prerequisite list, decide whether the client package is offered, checked and upgradable, pick
 * the install folder, and add up the space the client needs. DetectComplete detaches the detect
 * handlers and publishes that total. When planning ends with a success status the handler calls
 * Apply, progress events average the cache and execute percentages into OverallProgress, and
 * ApplyComplete detaches those handlers and raises InstallationCompleted.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using CustomBootstrapper;
using CustomBootstrapperShared;
using Res = CustomBootstrapper.Properties.Resources;

namespace CustomBootstrapper
{
  public class ComponentsViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// The first default is used on 32-bit Windows; on 64-bit Windows the default is the 32-bit
    /// program folder "Program Files (x86)".
    /// </summary>
    private const string DefaultInstallFolder32Bit = @"C:\Program Files\Daltemex";
    private const string DefaultInstallFolder64Bit = @"C:\Program Files (x86)\Daltemex";
    private MainViewModel _MainViewModel;
    private string msiVersionInstalled = string.Empty;
    public event EventHandler InstallationCompleted;
    /// <summary>
    /// Set only in DetectBegin, and only when the client package requires Media Player; when true,
    /// an absent client is offered but left unchecked.
    /// </summary>
    private bool IsMediaPlayerRequiredAndNotInstalled;
    private InstallAction action = InstallAction.Install;
    private bool _IsBackButtonEnabled = true;
    /// <summary>
    /// These hold the last overall percentages reported by cache acquisition and by execution. Both
    /// start at 0, and OverallProgress is their integer average.
    /// </summary>
    private int cacheAquireProgress;
    private int executeProgress;
    private ICommand _NextCommand;
    private ICommand _PreviousCommand;
    private ICommand _BrowseCommand;
    private bool _IsClientChecked;
    private bool _IsClientEnabled;
    private bool _IsInstallFolderBrowseable;
    private ObservableCollection<string> _Prerequisites;
    private string _InstallFolder;
    private int _OverallProgress;
    private string _ClientStatus;
    /// <summary>
    /// Running total of the client package Cost, added for each Absent Player or Studio detection
    /// and formatted in DetectComplete.
    /// </summary>
    private double requiredSpace;
    private string _SpaceRequired;
    private string _SpaceAvailable;
    private Visibility _ProgressVisible;

    #region Constructor

    /// <summary>
    /// Order matters: the handlers are attached and the prerequisite list is created before
    /// Engine.Detect is called, so detect events find both ready. The registry-based folder is set
    /// first and may be replaced by DetectRelatedMsiPackage when an older client is found. A null
    /// main view model throws ArgumentNullException.
    /// </summary>
    public ComponentsViewModel(MainViewModel mainViewModel)
    {
      if (mainViewModel == null)
        throw new ArgumentNullException(nameof(mainViewModel));

      _MainViewModel = mainViewModel;
      WireupBootstrapperDetectEvent();
      _Prerequisites = new ObservableCollection<string>();
      // GetInstallFolderFromRegistry also sets IsInstallFolderBrowseable, and the InstallFolder
      // setter computes SpaceAvailable for that folder's drive.
      InstallFolder = GetInstallFolderFromRegistry();
      ProgressVisible = Visibility.Hidden;
      _MainViewModel.Bootstrapper.Engine.Detect();
    }

    #endregion Constructor

    #region Properties

    public ICommand NextCommand
    {
      get { return _NextCommand; }
      set
      {
        if (_NextCommand != value)
        {
          _NextCommand = value;
          OnPropertyChanged(nameof(NextCommand));
        }
      }
    }

    public ICommand PreviousCommand
    {
      get { return _PreviousCommand; }
      set
      {
        if (_PreviousCommand != value)
        {
          _PreviousCommand = value;
          OnPropertyChanged(nameof(PreviousCommand));
        }
      }
    }

    public ICommand BrowseCommand
    {
      get { return _BrowseCommand; }
      set
      {
        if (_BrowseCommand != value)
        {
          _BrowseCommand = value;
          OnPropertyChanged(nameof(BrowseCommand));
        }
      }
    }

    /// <summary>
    /// A null assignment is ignored, so the field keeps its last value and starts as an empty
    /// string. DetectPackageComplete tests it for emptiness to choose between install and upgrade
    /// wording.
    /// </summary>
    public string MSIVersionInstalled
    {
      get { return msiVersionInstalled; }
      set
      {
        if (value != null)
        {
          msiVersionInstalled = value;
          OnPropertyChanged("MsiVersionInstalled");
        }
      }
    }

    public bool IsClientChecked
    {
      get { return _IsClientChecked; }
      set
      {
        _IsClientChecked = value;
        OnPropertyChanged(nameof(IsClientChecked));
      }
    }

    public bool IsBackButtonEnabled
    {
      get { return _IsBackButtonEnabled; }
      set
      {
        _IsBackButtonEnabled = value;
        OnPropertyChanged(nameof(IsBackButtonEnabled));
      }
    }

    public bool IsClientEnabled
    {
      get { return _IsClientEnabled; }
      set
      {
        _IsClientEnabled = value;
        OnPropertyChanged(nameof(IsClientEnabled));
      }
    }

    public bool IsInstallFolderBrowseable
    {
      get { return _IsInstallFolderBrowseable; }
      set
      {
        _IsInstallFolderBrowseable = value;
        OnPropertyChanged(nameof(IsInstallFolderBrowseable));
      }
    }

    /// <summary>
    /// When the list is empty, the "None" placeholder is added to the collection itself rather than
    /// only returned. It is removed again when a real prerequisite is added later.
    /// </summary>
    public ObservableCollection<string> Prerequisites
    {
      get
      {
        if (_Prerequisites.Count == 0)
        {
          _Prerequisites.Add("None");
        }

        return _Prerequisites;
      }
    }

    /// <summary>
    /// Every assignment recomputes free space for the drive root of the new path, for example
    /// "C:\Program Files\Daltemex" gives "C:\". A null or unmatched root yields -1, shown as
    /// "-1.00".
    /// </summary>
    public string InstallFolder
    {
      get { return _InstallFolder; }
      set
      {
        _InstallFolder = value;
        var availableSpace = GetTotalFreeHDDSize(Path.GetPathRoot(_InstallFolder));
        var freeMGs = string.Format("{0:0.00}", availableSpace);
        SpaceAvailable = string.Format(Res.SpaceAvailable, freeMGs);
        OnPropertyChanged(nameof(InstallFolder));
      }
    }

    public int OverallProgress
    {
      get { return _OverallProgress; }
      set { if (_OverallProgress != value) { _OverallProgress = value; OnPropertyChanged(nameof(OverallProgress)); } }
    }

    public string ClientStatus
    {
      get { return _ClientStatus; }
      set
      {
        _ClientStatus = value;
        OnPropertyChanged(nameof(ClientStatus));
      }
    }

    public string SpaceRequired
    {
      get { return _SpaceRequired; }
      set
      {
        _SpaceRequired = value;
        OnPropertyChanged(nameof(SpaceRequired));
      }
    }

    public string SpaceAvailable
    {
      get { return _SpaceAvailable; }
      set
      {
        _SpaceAvailable = value;
        OnPropertyChanged(nameof(SpaceAvailable));
      }
    }

    public Visibility ProgressVisible
    {
      get
      {
        return _ProgressVisible;
      }
      set { _ProgressVisible = value; OnPropertyChanged(nameof(ProgressVisible)); }
    }

    #endregion Properties

    #region Private Functions

    #region Bootstraper_DetectRelatedMsiPackage

    private void Bootstrapper_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
    {
      _MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, " in DetectRelatedMsiPackage function");
      // Only the client package counts here; the id comparison ignores case.
      if (string.Compare(e.PackageId, _MainViewModel.ClientPackage.Id, System.StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        action = InstallAction.Upgrade;
        // A non-empty version here makes a later Absent state for the client use upgrade wording
        // and lock the folder.
        MSIVersionInstalled = e.Version.ToString();
        var productCode = e.ProductCode;

        // Reads the install location recorded for the detected product code; it replaces the
        // registry or default folder chosen in the constructor.
        var currentProduct = new ProductInstallation(productCode);
        InstallFolder = currentProduct.InstallLocation;
        // Cuts the path at the last "Moxie", matched case-sensitively. For example, "C:\Program
        // Files (x86)\Daltemex\Moxie\" becomes "C:\Program Files (x86)\Daltemex\". Each assignment
        // to InstallFolder refreshes SpaceAvailable.
        if (InstallFolder != null && InstallFolder.Contains("Moxie"))
        {
          InstallFolder = InstallFolder.Substring(0, InstallFolder.LastIndexOf("Moxie"));
        }
      }
    }

    #endregion Bootstraper_DetectRelatedMsiPackage

    #region Bootstraper_DetectComplete

    /// <summary>
    /// Detaching the detect handlers keeps a second Detect run from adding the client Cost to
    /// requiredSpace again and from adding prerequisites twice. Example: a Cost of 152.5 from one
    /// absent client yields "152.50" in the SpaceRequired text.
    /// </summary>
    private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
    {
      _MainViewModel.Bootstrapper.DetectPackageComplete -= Bootstrapper_DetectPackageComplete;
      _MainViewModel.Bootstrapper.DetectComplete -= Bootstrapper_DetectComplete;
      _MainViewModel.Bootstrapper.DetectRelatedMsiPackage -= Bootstrapper_DetectRelatedMsiPackage;

      var spaceReqInMegabytes = string.Format("{0:0.00}", requiredSpace);
      SpaceRequired = string.Format(Res.SpaceRequired, spaceReqInMegabytes);
    }

    #endregion Bootstraper_DetectComplete

    /// <summary>
    /// Raises InstallationCompleted with empty arguments if anything subscribed; ApplyComplete
    /// calls it whatever the apply result was.
    /// </summary>
    protected void OnInstallationCompleted()
    {
      if (InstallationCompleted != null)
      {
        InstallationCompleted(this, new EventArgs());
      }
    }

    #region Bootstrapper_DetectPackageComplete

    /// <summary>
    /// Runs for each package the engine reports. Every package id is appended to the main view
    /// model's Logs as "WixBundleLog_" plus the id, and only an absent SQL CE package that matches
    /// the OS bitness adds a prerequisite line, replacing the "None" placeholder.
    /// </summary>
    private void Bootstrapper_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
    {
      if (string.Compare(e.PackageId, _MainViewModel.ClientPackage.Id, StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        if (e.State == PackageState.Present)
        {
          action = InstallAction.Modify;
        }
      }
      _MainViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Detected " + e.PackageId + " is in " + e.State + " state");
      _MainViewModel.Logs.Add("WixBundleLog_" + e.PackageId);

      if (string.Compare(e.PackageId, "SQLExpressCE", StringComparison.InvariantCultureIgnoreCase) == 0
        && e.State == PackageState.Absent
        && _Prerequisites != null && !OSInfo.Is64BitOperatingSystem)
      {
        var sqlms = string.Format(Res.MissingAutomaticPrerequisite, Res.SQLCE32);
        _Prerequisites.Remove("None");
        _Prerequisites.Add(sqlms);
      }

      if (string.Compare(e.PackageId, "SQLExpressCEx64", StringComparison.InvariantCultureIgnoreCase) == 0
        && e.State == PackageState.Absent
        && _Prerequisites != null && OSInfo.Is64BitOperatingSystem)
      {
        var sqlms = string.Format(Res.MissingAutomaticPrerequisite, Res.SQLCE64);
        _Prerequisites.Remove("None");
        _Prerequisites.Add(sqlms);
      }

      // Either package id is treated as the client. An absent client is enabled and checked unless
      // Media Player is required and missing, which DetectBegin settled earlier; the status
      // wording and browsability then depend on whether DetectRelatedMsiPackage has set
      // MSIVersionInstalled. Obsolete or present clients are disabled and unchecked.
      if (string.Compare(e.PackageId, "Player", StringComparison.InvariantCultureIgnoreCase) == 0
          || string.Compare(e.PackageId, "Studio", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        switch (e.State)
        {
          case (PackageState.Absent):
            IsClientChecked = !IsMediaPlayerRequiredAndNotInstalled;
            IsClientEnabled = true;
            if (string.IsNullOrEmpty(MSIVersionInstalled))
            {
              IsInstallFolderBrowseable = true;
              ClientStatus = string.Format(Res.InstallClientStatus, _MainViewModel.ClientPackage.Id, _MainViewModel.ClientPackage.Version);
            }
            else
            {
              IsInstallFolderBrowseable = false;
              ClientStatus = string.Format(Res.UpgradeClientStatus, _MainViewModel.ClientPackage.Id, _MainViewModel.ClientPackage.Version);
            }
            // Cost is added only in this case, so the required space counts the client only when
            // it must be installed or upgraded.
            requiredSpace += _MainViewModel.ClientPackage.Cost;
            break;

          case PackageState.Obsolete:
            IsClientEnabled = false;
            IsClientChecked = false;
            IsInstallFolderBrowseable = false;
            break;

          case (PackageState.Present):
            IsClientEnabled = false;
            IsClientChecked = false;
            IsInstallFolderBrowseable = false;
            ClientStatus = string.Format(Res.InstalledClientStatus, _MainViewModel.ClientPackage.Id, _MainViewModel.ClientPackage.Version);
            break;
        }
      }
    }

    #endregion Bootstrapper_DetectPackageComplete

    /// <summary>
    /// Subscribes to the bootstrapper events used by this view model
    /// </summary>
    private void WireupBootstrapperDetectEvent()
    {
      _MainViewModel.Bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
      _MainViewModel.Bootstrapper.DetectPackageComplete += Bootstrapper_DetectPackageComplete;
      _MainViewModel.Bootstrapper.DetectComplete += Bootstrapper_DetectComplete;
      _MainViewModel.Bootstrapper.DetectRelatedMsiPackage += Bootstrapper_DetectRelatedMsiPackage;
      _MainViewModel.Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
      _MainViewModel.Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
      _MainViewModel.Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
      _MainViewModel.Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
      _MainViewModel.Bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;
    }

    // Requests no action for any detected related bundle
    private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
    {
      e.State = RequestState.None;
    }

    #region Bootstrapper_DetectBegin

    /// <summary>
    /// Checks Media Player before packages are reported, so the flag is ready by the time the
    /// client's state arrives in DetectPackageComplete.
    /// </summary>
    private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
    {
      if (_MainViewModel.ClientPackage.RequiresMediaPlayer)
      {
        IsMediaPlayerRequiredAndNotInstalled = !DetectMediaPlayer10andUpInstalled();
        if (IsMediaPlayerRequiredAndNotInstalled)
        {
          var mediaplayerstring = string.Format(Res.MissingManualPrerequisite, Res.MediaPlayer10);
          _Prerequisites.Remove("None");
          _Prerequisites.Add(mediaplayerstring);
        }
      }
    }

    #endregion Bootstrapper_DetectBegin

    #region DetectMediaPlayer10andUpInstalled

    /// <summary>
    /// Reads the Version value under the Active Setup key opened here, in the 32-bit registry view,
    /// and parses its first two characters. Example: "12,0,19041,1" gives 12 and returns true;
    /// "9,0,0,4503" gives "9,", which fails to parse, leaves 0 and returns false. A missing key or
    /// value also returns false.
    /// </summary>
    private bool DetectMediaPlayer10andUpInstalled()
    {
      var version10andHigherInstalled = false;
      var local32BitKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      var installedComponent = local32BitKey.OpenSubKey(
        @"SOFTWARE\Microsoft\Active Setup\Installed Components\{6BF52A52-394A-11d3-B153-00C04F79FAA6}");
      if (installedComponent != null)
      {
        var versionKeyValue = installedComponent.GetValue("Version", null)?.ToString();
        if (versionKeyValue != null)
        {
          int mediaPlayerVersion;
          int.TryParse(versionKeyValue.Substring(0, 2), out mediaPlayerVersion);
          if (mediaPlayerVersion >= 10)
          {
            version10andHigherInstalled = true;
          }
        }
      }
      return version10andHigherInstalled;
    }

    #endregion DetectMediaPlayer10andUpInstalled

    /// <summary>
    /// Execution and cache progress each count for half. Example: cache at 100 and execute at 45
    /// gives (45 + 100) / 2 = 72, the integer division dropping the half.
    /// </summary>
    private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
    {
      executeProgress = e.OverallPercentage;
      OverallProgress = (executeProgress + cacheAquireProgress) / 2;
    }

    private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
    {
      cacheAquireProgress = e.OverallPercentage;
      OverallProgress = (cacheAquireProgress + executeProgress) / 2;
    }

    /// <summary>
    /// Detaches the plan and progress handlers so a later apply does not drive this page, then
    /// notifies listeners through OnInstallationCompleted.
    /// </summary>
    private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
    {
      _MainViewModel.Bootstrapper.PlanComplete -= Bootstrapper_PlanComplete;
      _MainViewModel.Bootstrapper.CacheAcquireProgress -= Bootstrapper_CacheAcquireProgress;
      _MainViewModel.Bootstrapper.ExecuteProgress -= Bootstrapper_ExecuteProgress;
      OnInstallationCompleted();
    }

    /// <summary>
    /// A non-negative status is a success HRESULT; only then does Apply start, with a zero window
    /// handle. On failure nothing is applied and no event is raised here.
    /// </summary>
    private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
    {
      if (e.Status >= 0)
      {
        _MainViewModel.Bootstrapper.Engine.Apply(System.IntPtr.Zero);
      }
    }

    /// <summary>
    /// Starts from the OS-dependent default folder with browsing allowed; a stored InstallDirectory
    /// value replaces it and locks browsing. Any exception while reading is logged as an error and
    /// the default is kept.
    /// </summary>
    private string GetInstallFolderFromRegistry()
    {
      IsInstallFolderBrowseable = true;
      var defaultInstallFolder = OSInfo.Is64BitOperatingSystem ? DefaultInstallFolder64Bit : DefaultInstallFolder32Bit;
      try
      {
        var local32BitKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        var installerkey = local32BitKey.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\Install", false);
        if (installerkey != null)
        {
          var installFolderkeyvalue = installerkey.GetValue("InstallDirectory", null);
          if (installFolderkeyvalue != null)
          {
            defaultInstallFolder = installFolderkeyvalue.ToString();
            IsInstallFolderBrowseable = false;
          }
        }
      }
      catch (Exception ex)
      {
        _MainViewModel.Bootstrapper.Engine.Log(LogLevel.Error, "Failed to read install folder " + ex.Message);
      }

      return defaultInstallFolder;
    }

    /// <summary>
    /// Returns the free space, in gigabytes of 1024^3 bytes, of the ready drive whose Name equals
    /// driveName exactly, or -1 when none matches. Example: "C:\" with 53,687,091,200 free bytes
    /// gives 50.0. The divisor is a double, so the result keeps its fraction.
    /// </summary>
    private double GetTotalFreeHDDSize(string driveName)
    {
      foreach (DriveInfo drive in DriveInfo.GetDrives())
      {
        if (drive.IsReady && drive.Name == driveName)
        {
          double bytesPerGigabyte = 1024 * 1024 * 1024;
          return drive.TotalFreeSpace / bytesPerGigabyte;
        }
      }
      return -1;
    }

    #endregion Private Functions

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Backing delegate behind the explicit add and remove accessors of PropertyChanged;
    /// OnPropertyChanged invokes it.
    /// </summary>
    private event PropertyChangedEventHandler _PropertyChanged;

    public event PropertyChangedEventHandler PropertyChanged
    {
      add { _PropertyChanged += value; }
      remove { _PropertyChanged -= value; }
    }

    /// <summary>
    /// Raises PropertyChanged only when a handler is attached. Most setters call it on every
    /// assignment, even with an unchanged value, while the command and OverallProgress setters skip
    /// equal values.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      if (_PropertyChanged != null)
      {
        var e = new PropertyChangedEventArgs(propertyName);
        _PropertyChanged(this, e);
      }
    }

    #endregion INotifyPropertyChanged Members
  }
}
