/*
 * Backs the Communication & Cache page. On Initialize it reads the proxy ports, cache folder and
 * flag values from ProxySettings into a ProxyCacheAndPortViewModel, and SaveData writes them back
 * and saves. The Browse and Check commands are bound at construction. After that, each
 * DataServerPropertyChanged event makes the Next and Finish commands re-query their CanExecute;
 * another class assigns those commands, and Finish's check ends up in IsValid. Validation accepts
 * ports from 5000 to 5200 and a dedicated port that differs from the data-server port. Several
 * checks show message boxes while they are evaluated, so asking whether the page is valid can open
 * a dialog.
 */
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dlc;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  internal sealed class ProxyCacheAndPortConfigurationBL:ConfigurationBusinessLogic
  {
   
    /// <summary>
    /// Created once in the constructor and returned by ViewModel, so the page binds to the same
    /// instance that ReadProxySettings fills and SaveData reads.
    /// </summary>
    private readonly ProxyCacheAndPortViewModel _proxyCacheAndPortViewModel;

    /// <summary>
    /// Bound in the constructor to ReadProxySettings and SaveData; Initialize and
    /// SaveStateToRepository call through these delegates rather than calling the methods directly.
    /// </summary>
    private Action _ReadDataFromStorageAction;
    private Action _SaveDataInStorageAction;

    /// <summary>
    /// Guards Initialize so the settings are read and the change handler is subscribed only once; a
    /// second subscription would raise the command refresh twice per change.
    /// </summary>
    private bool _initialized;

    private IUxNotifications _uIHelper;

    public override DSConfigurationViewModel ViewModel
    {
      get
      {
        return _proxyCacheAndPortViewModel;
      }
    }

    /// <summary>
    /// Chains to the one-argument constructor first, which assigns a default UserNotifications;
    /// this body then replaces it with the supplied helper, so the caller's helper is the one used
    /// for all dialogs.
    /// </summary>
    public ProxyCacheAndPortConfigurationBL(ICommand helpCommand, IUxNotifications uIHelper):this(helpCommand)
    {
     if (uIHelper == null)
     {
       throw new ArgumentNullException("uIHelper");
     }
     _uIHelper = uIHelper;

    }
    public ProxyCacheAndPortConfigurationBL(ICommand helpCommand)
    {
      _proxyCacheAndPortViewModel = new ProxyCacheAndPortViewModel();
      _proxyCacheAndPortViewModel.HelpCommand = helpCommand;
      // Browsing is always enabled because CanCacheBrowse returns true, while the check command's
      // enablement depends on the current port fields.
      _proxyCacheAndPortViewModel.CacheBrowseCommand = new DelegateCommand<Object>(s =>
                                                                  { CacheBrowseCommand(); },
                                                 s => CanCacheBrowse());
      _proxyCacheAndPortViewModel.CheckCommand = new DelegateCommand<Object>(s =>
                                                                                    { CheckUdpPort();},
                                            s => CanCheckUdpPort());

      _uIHelper = new UserNotifications();
      _ReadDataFromStorageAction = ReadProxySettings;
      _SaveDataInStorageAction = SaveData;
    }

    public override bool IsValid()
    {
      return IsValidInternal();
    }

    public override void Initialize()
    {
      if (!_initialized)
      {
        _ReadDataFromStorageAction();
        // Subscribed only after the stored values are loaded, so setting them during the read does
        // not trigger command refreshes through this handler.
        _proxyCacheAndPortViewModel.DataServerPropertyChanged += _proxyCacheAndPortViewModel_DataServerPropertyChanged;
        _initialized = true;

      }
    }

    /// <summary>
    /// Left empty: values come from ProxySettings only at Initialize, so showing the page again
    /// does not reload them.
    /// </summary>
    public override void RefreshState()
    {
    }

    public override void SaveStateToRepository()
    {
      _SaveDataInStorageAction();
    }

    private void ReadProxySettings()
    {

      ProxySettings.Load();
      // A missing or unparsable port reaches GetUdpPort as 0 through CopmuteUdpPort.
      _proxyCacheAndPortViewModel.DataServerPort = CopmuteUdpPort(ProxySettings.FindValue("ProxyDataServerPort"));
      _proxyCacheAndPortViewModel.DataServerCacheLocation = ProxySettings.FindValue("ProxyScratchDir");

      // Flags are stored as text and compared lower-cased, so the "True"/"False" that
      // bool.ToString writes in SaveData reads back correctly, and any other text reads as false.
      _proxyCacheAndPortViewModel.IsEditingEnabled = ProxySettings.FindValue("ProxyUseDedicatedPort").ToLower() == "true";
      _proxyCacheAndPortViewModel.DataServerDedicatedPort = CopmuteUdpPort(ProxySettings.FindValue("ProxyDedicatedPort"));
      // IsValidInternal rejects an empty cache location, so an empty stored folder is replaced
      // with the value from GetScratchCachePath.
      if (string.IsNullOrEmpty(_proxyCacheAndPortViewModel.DataServerCacheLocation))
      { _proxyCacheAndPortViewModel.DataServerCacheLocation = GetScratchCachePath(); }

      _proxyCacheAndPortViewModel.DataServerCompressStatus = ProxySettings.FindValue("Compression").ToLower() == "true";
      _proxyCacheAndPortViewModel.EnableProtocolLogging = ProxySettings.FindValue("EnableProtocolLogging").ToLower() == "true";       //For "Enable Protocol Logging"
      _proxyCacheAndPortViewModel.EnableAutobranching = ProxySettings.FindValue("CleanCacheOnStart").ToLower() == "true";           //For "Enable Autobranching"

    }


    private void SaveData()
    {
      // Ports are written with the invariant culture so they parse back the same way in
      // ReadProxySettings whatever the user's regional settings.
      ProxySettings.Edit("ProxyDataServerPort", _proxyCacheAndPortViewModel.DataServerPort.ToString(CultureInfo.InvariantCulture));
      ProxySettings.Edit("ProxyScratchDir", _proxyCacheAndPortViewModel.DataServerCacheLocation);
      ProxySettings.Edit("ProxyUseDedicatedPort", _proxyCacheAndPortViewModel.IsEditingEnabled.ToString());
      // With dedicated-port use off, the dedicated port is stored as "0" rather than the edited
      // value; for example, off with 5150 entered saves 0.
      ProxySettings.Edit("ProxyDedicatedPort",
                          _proxyCacheAndPortViewModel.IsEditingEnabled
                            ?
                          _proxyCacheAndPortViewModel.DataServerDedicatedPort.ToString(CultureInfo.InvariantCulture)
                            :
                          "0");

      ProxySettings.Edit("Compression", _proxyCacheAndPortViewModel.DataServerCompressStatus.ToString());

      ProxySettings.Edit("EnableProtocolLogging", _proxyCacheAndPortViewModel.EnableProtocolLogging.ToString()); //For "Enable Protocol Logging"
      ProxySettings.Edit("CleanCacheOnStart", _proxyCacheAndPortViewModel.EnableAutobranching.ToString());       //For "Enable Autobranching"
      ProxySettings.Save();

    }

    #region Validation related methods
    /// <summary>
    /// Any change to the data-server properties, whatever the property name, refreshes both
    /// navigation commands.
    /// </summary>
    private void _proxyCacheAndPortViewModel_DataServerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      SignalCommandChanges();
    }

    //To make commands refresh state IsEnabled based on situation.
    private void SignalCommandChanges()
    {
      // The commands are assigned by the page's owner and may be null or another ICommand type;
      // only DelegateCommand instances can be told to re-query, so the others are skipped.
      var c = _proxyCacheAndPortViewModel.NextCommand as DelegateCommand<Object>;
      if (c != null)
      {
        c.RaiseCanExecuteChanged();
      }

      var f = _proxyCacheAndPortViewModel.FinishCommand as DelegateCommand<Object>;
      if (f != null)
      {
        f.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Generic UI aware validation API for all this class validation
    /// </summary>
    /// <returns></returns>
    private bool IsValidInternal()
    {
      // Valid when the cache folder is non-empty and none of these holds: the dedicated port is in
      // use and equals the data-server port; the data-server port is outside 5000–5200; or the
      // dedicated port is in use and outside that range. Because && and || short-circuit,
      // IsSamePort runs, and can show its box, only with the dedicated port on, and once it
      // reports a clash the range checks are skipped. Example: dedicated on with both ports 5100
      // gives one dedicated-port error box and false; dedicated off with port 4999 gives a port
      // error box and false.
      return
          ((string.IsNullOrEmpty(_proxyCacheAndPortViewModel.DataServerCacheLocation) == false))
            && ((string.IsNullOrEmpty(_proxyCacheAndPortViewModel.DataServerPort.ToString(CultureInfo.InvariantCulture)) == false))
            && (!(IsDedicatedPortUsed && IsSamePort(_proxyCacheAndPortViewModel.DataServerPort, _proxyCacheAndPortViewModel.DataServerDedicatedPort) || (!IsValidPort(_proxyCacheAndPortViewModel.DataServerPort ,true)) ||
                 ((IsDedicatedPortUsed) && (!IsValidPort(_proxyCacheAndPortViewModel.DataServerDedicatedPort,false)))));
    }

    private bool CanCacheBrowse()
    {
     return true;
    }

    /// <summary>
    /// When the dedicated port is off, this tests the data-server port and can show the port error
    /// box; when it is on, it tests the dedicated port without a message.
    /// </summary>
    private bool CanCheckUdpPort()
    {
      return  (!IsDedicatedPortUsed && IsValidPort(_proxyCacheAndPortViewModel.DataServerPort, true)) || ((IsDedicatedPortUsed) && (IsValidPort(_proxyCacheAndPortViewModel.DataServerDedicatedPort, false)));

    }
    #endregion

    #region Port related private methods

    /// <summary>
    /// The view model's IsEditingEnabled flag means the dedicated port is in use on this page; it
    /// is loaded from and saved to ProxyUseDedicatedPort.
    /// </summary>
    private bool IsDedicatedPortUsed
    {
      get
      {
        return GetBooleanValueFor(_proxyCacheAndPortViewModel.IsEditingEnabled);
      }
    }

    private int CopmuteUdpPort(string port)
    {
      Int32 portNum;
      // TryParse leaves portNum at 0 when the text is not a number, so "abc" and an empty string
      // both reach GetUdpPort as 0, while "5100" reaches it as 5100.
      if (!string.IsNullOrEmpty(port)) Int32.TryParse(port, out portNum); else portNum = 0;
      return GetUdpPort(ref portNum);
    }

    private bool IsSamePort(int usrPort, int dctPort)
    {
      // Because the message is shown here, every validity check that meets a port clash shows a
      // box, not only an explicit check.
      if (usrPort == dctPort)
      {
        _uIHelper.ShowAMessageBox(CommAndCacheOptions.DedicatedPortError, CommAndCacheOptions.PortError);
        return true;
      }
      return false;
    }

    private bool IsValidPort(int usrPort, bool showErrBox)
    {
      // Inclusive range: 5000 and 5200 pass, 4999 and 5201 fail.
      if ((usrPort >= 5000) && (usrPort <= 5200))       //MESSAGE BOX SHOWED

        return true;
      else
      {
        // Callers pass false for the dedicated port, so an out-of-range dedicated port fails
        // validation without a message of its own.
        if (showErrBox)
        {
          _uIHelper.ShowAMessageBox(CommAndCacheOptions.PortError, CommAndCacheOptions.PortError);//MESSAGE BOX SHOWED
        }
       return false;
      }
    }
    #endregion

    #region HelperMethods
    private void CheckUdpPort()
    {
      // The result is ignored; the only effect is the error box when the data-server port is out
      // of range, and nothing is shown when it is in range.
      IsValidPort(_proxyCacheAndPortViewModel.DataServerPort, true);//MESSAGE BOX SHOWED

    }

    private void CacheBrowseCommand()
    {
      // The folder dialog opens only when the helper's Browse passes true to the callback; false
      // or null leaves the cache location untouched.
      Nullable<bool> result = _uIHelper.Browse((p) =>
                                 {
                                   if (p == true)
                                   {
                                     _proxyCacheAndPortViewModel.DataServerCacheLocation = GetCacheLocation();
                                   }
                                 }
                                );
    }

    private string GetCacheLocation()
    {
      using (var folderBrowser = new System.Windows.Forms.FolderBrowserDialog())
      {
        System.Windows.Forms.DialogResult res = folderBrowser.ShowDialog();

        if (res == System.Windows.Forms.DialogResult.OK)
        {
          // A trailing backslash is added so the stored folder always ends in one; for example,
          // C:\Cache becomes C:\Cache\, while C:\ is kept as it is.
          if(!folderBrowser.SelectedPath.EndsWith("\\"))
          {
            return folderBrowser.SelectedPath+ @"\";
          }
          return folderBrowser.SelectedPath;
        }
        else
        {
          // On cancel the current location is returned, so the callback reassigns the same value
          // and the property keeps what it had.
          return _proxyCacheAndPortViewModel.DataServerCacheLocation;
        }
      }
    }
    #endregion
  }
}
