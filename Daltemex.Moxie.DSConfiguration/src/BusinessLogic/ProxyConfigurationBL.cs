/*
 * Backs the Proxy Options page. It loads the data-server name and port from ProxySettings, forces
 * the proxy flag and the database data source in both settings stores, and saves them back on
 * request. The page counts as valid only after a connection test succeeds for the current name and
 * port, or when a server name was already stored at Initialize; changing either value afterwards
 * withdraws that. A test runs on a background thread that opens a duplex WCF net.tcp channel to
 * the entered host and calls Connect, while Dispatcher.BeginInvoke moves cursor and editing-state
 * changes onto the UI thread. The _testHasBegun and _lastTestSuccess flags are shared between that
 * thread and the UI, and each status change re-queries the Next and Test Connection commands.
 */
using Daltemex.Backbone.Communication;
using Daltemex.Backbone.Common;
using Daltemex.Backbone.Communication.Service;
using Daltemex.BackboneHelper;
using Daltemex.BackboneHelper.Connection;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dlc;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  internal sealed class ProxyConfigurationBL: ConfigurationBusinessLogic
  {

    /// <summary>
    /// Created in the constructor and returned by ViewModel; the page binds to it and the test
    /// thread reads the name and port from it.
    /// </summary>
    private readonly ProxyViewModel _proxyViewModel;

    /// <summary>
    /// These three are replaced on every test by ApplicationDataServerConnect, so they hold the
    /// callback context, channel and factory of the most recent attempt only.
    /// </summary>
    private InstanceContext _AppDsContext;
    private ICommunication _DataServerClientProxy;
    private DuplexChannelFactory<ICommunication> _DataServerClientChannelFactory;

    //The following are communication variables for testing the connection to data server
    private ICommunication DataServerClientRef { get; set; }
    /// <summary>
    /// True from the moment TestConnection starts a worker until ProgressFinish; while it is set,
    /// both IsValid and CanTestConnection return false, which blocks Next and a second test.
    /// </summary>
    private bool _testHasBegun;

    /// <summary>
    /// Whether the current name and port are known good: set by a successful test or by a non-empty
    /// stored name at Initialize, and cleared by a failed test or by edits that move the values
    /// away from the cached originals.
    /// </summary>
    private bool _lastTestSuccess;
    /// <summary>
    /// The UI dispatcher, needed because the test worker must post cursor and IsEditingEnabled
    /// changes back to the UI thread.
    /// </summary>
    private Dispatcher _syncContext;

    // caches for original computer name and port
    private string _originalDataServerName;
    /// <summary>
    /// The name and port that _lastTestSuccess refers to: taken at Initialize and replaced after
    /// each successful test.
    /// </summary>
    private int _originalDataServerPort;

    private Action _ReadDataFromStorageAction;
    private Action _SaveDataInStorageAction;

    private bool _initialized;

    private IUxNotifications _uIHelper;

    public override DSConfigurationViewModel ViewModel
    {
      get
      {
        return _proxyViewModel;
      }
    }
    internal IUxNotifications UIHelper 
    {
      get
      {
        return _uIHelper;
      }
    }

    /// <summary>
    /// Chains to the private constructor, which installs a default UserNotifications; this body
    /// then replaces it with the supplied helper, so message boxes and cursor changes go through
    /// the caller's helper.
    /// </summary>
    public ProxyConfigurationBL(ICommand helpCommand,Dispatcher syncContext, IUxNotifications uIHelper):this(helpCommand, syncContext)
    {
      if (uIHelper == null)
      {
        throw new ArgumentNullException("uIHelper");
      }
      _uIHelper = uIHelper;
    }

    /// <summary>
    /// Private, so outside code can build the page only through the overload that takes an explicit
    /// notifications helper.
    /// </summary>
    private ProxyConfigurationBL(ICommand helpCommand,Dispatcher syncContext)
    {
      if (syncContext == null)
      {
        throw new ArgumentNullException("syncContext");
      }

      _syncContext = syncContext;
      _proxyViewModel = new ProxyViewModel();
      _proxyViewModel.HelpCommand = helpCommand;
      _proxyViewModel.PageTitle = Resources.ProxyOptions.Lbl_PageTitle;
      _proxyViewModel.TestConnection = new DelegateCommand<Object>(s => { TestConnection(); },
                                                 s => CanTestConnection());
      // This is the first wizard page, so there is no previous step to show.
      _proxyViewModel.PreviousButtonVisibility = Visibility.Collapsed;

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
        _originalDataServerName = _proxyViewModel.DataServerName;
        _originalDataServerPort = _proxyViewModel.DataServerPort;
        // A name already stored from an earlier run counts as tested, so Next is enabled at start
        // without a new connection test; an empty name requires a test.
        if (!string.IsNullOrEmpty(_originalDataServerName))
        {
          _lastTestSuccess = true;
        }
        // Editing starts enabled; ProgressInit and ProgressFinish turn it off and on around each
        // test.
        _proxyViewModel.IsEditingEnabled = true;
        // Subscribed after loading and caching the originals, so the initial values do not trigger
        // the reset in the change handler.
        _proxyViewModel.PropertyChanged += _proxyViewModel_PropertyChanged;
        _initialized = true;
      }
    }

    public override void RefreshState()
    {
      //no dependency
    }

    public override void SaveStateToRepository()
    {
      _SaveDataInStorageAction();
    }

    private void ReadProxySettings()
    {

      ProxySettings.Load();
      DatabaseSettings.Load();

      var proxy = ProxySettings.FindValue("UseProxy");
      bool useProxy;
      bool.TryParse(proxy, out useProxy);
      // The proxy flag and the database data source are overwritten here and again in SaveData, so
      // they end up with these values whatever was stored.
      ProxySettings.Edit("UseProxy", true.ToString());
      DatabaseSettings.Edit("Datasource", "Microsoft SQL Compact Edition 3.5");

      //LOAD DATA SERVER NAME AND PORT
      _proxyViewModel.DataServerName = ProxySettings.FindValue("ProxyDataServer");
      var dsp = ProxySettings.FindValue("ProxyDataServerPort");
      Int32 temp;
      // A missing or non-numeric port leaves temp at 0, and that is the value the page shows.
      Int32.TryParse(dsp, out temp);
      _proxyViewModel.DataServerPort = temp;

    }

    private void SaveData()
    {

      ProxySettings.Edit("UseProxy", true.ToString());
      ProxySettings.Edit("ProxyDataServer", _proxyViewModel.DataServerName);
      ProxySettings.Edit("ProxyDataServerPort", _proxyViewModel.DataServerPort.ToString(CultureInfo.InvariantCulture));

      // ProxySettings is saved before the database setting is edited and saved; the two stores are
      // written one after the other.
      ProxySettings.Save();
      DatabaseSettings.Edit("Datasource", "Microsoft SQL Compact Edition 3.5");
      DatabaseSettings.Save();
    }

    #region Validation related code
    private void _proxyViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Any property change, including ones unrelated to the server, runs this comparison. Once an
      // edit moves the name or port away from the cached pair, the flag stays false even if the
      // value is typed back, until another test succeeds: with original host1:5100, changing to
      // host2 and back to host1 leaves Next disabled.
      if ((_originalDataServerName != _proxyViewModel.DataServerName) || (_originalDataServerPort != _proxyViewModel.DataServerPort))
      {
        _lastTestSuccess = false;//reset this flag to false so that this configuration will be come invalid cause original name and the current name are different
      }
      SignalCommandChanges();
    }

    //Need this to make commands refresh state of IsEnable
    private void SignalCommandChanges()
    {
      // Next and TestConnection may be null or other ICommand types; only DelegateCommand
      // instances are told to re-query their CanExecute.
      var c = _proxyViewModel.NextCommand as DelegateCommand<Object>;
      if (c != null)
      {
        c.RaiseCanExecuteChanged();
      }

      var d = _proxyViewModel.TestConnection as DelegateCommand<Object>;
      if (d != null)
      {
        d.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Backs the Next command that the owner wires to this page: true only when no test is running
    /// and the last result for the current values was a success.
    /// </summary>
    private bool IsValidInternal()
    {
      if (_testHasBegun) // test in progress, disable next action
      {
        return false;
      }
      if (!_lastTestSuccess)//last connection not successfull
      {
        return false;
      }

      return true;
    }

    private bool CanTestConnection()
    {
      if (_testHasBegun)
      {
        return false;
      }
      return true;
    }
    #endregion

    /// <summary>
    /// Provide info to the user via user control dialog
    /// </summary>
    /// <param name="message"></param>
    /// <param name="caption"></param>
    private void ProvideInfoToUser(string message, string caption)
    {
      _uIHelper.ShowAMessageBox(message, caption);
    }


    #region Test DataServer connection related methods
    //Test Connection button of Proxy Options Page functions
    private void TestConnection()
    {
      //check #1: if user forget to enter server name, warn him and shift the focus
      if (string.IsNullOrEmpty(_proxyViewModel.DataServerName))
      {
        // The editor is focused through the view only when one is attached, so the check also
        // works without a view.
        ProvideInfoToUser(ProxyOptions.Lbl_EnterValidDataServerName, ProxyOptions.Lbl_ConnectionTestHeader);
        if (_proxyViewModel.View != null)
        {
          _proxyViewModel.View.FocusEditor("MoxieDataServerNameEditor");
        }
        return;
      }

      //check #2 - if the dataserver address is in IP format, warn the user that this is an error
      if (IPAddressValidator.IsIPAddress(_proxyViewModel.DataServerName))
      {
        ProvideInfoToUser(ProxyOptions.Lbl_DataServerHostNameIP, ProxyOptions.Lbl_DataServerComputer);
        if (_proxyViewModel.View != null)
        {
          _proxyViewModel.View.FocusEditor("MoxieDataServerNameEditor");
        }
        // Both rejections return before the flag and thread are touched, so the previous test
        // result still stands.
        return;
      }

      // Set on the UI thread before the worker starts, so IsValid and CanTestConnection already
      // return false when the commands are next re-queried.
      _testHasBegun = true;
      // A background thread does not keep the process alive, so closing the application does not
      // wait for a connect that hangs.
      Thread connectTh = new Thread(BeginTestConnectionToDataServer) { IsBackground = true };

      connectTh.Start();
      return;
    }

    //Functions to track progress status

    private void ProgressInit()
    {
      // Posted asynchronously to the UI dispatcher because this runs on the worker thread; the
      // cursor and IsEditingEnabled change later, while SignalCommandChanges below runs at once on
      // the worker.
      Action action = () =>
                      {
                        UIHelper.SetBussyCursor();
                        _proxyViewModel.IsEditingEnabled = false;
                      };
      _syncContext.BeginInvoke(action);
      SignalCommandChanges();
    }

    private void ProgressFinish()
    {
      Action action = () =>
      {
        _proxyViewModel.IsEditingEnabled = true;
        UIHelper.SetNormalCursor();
      };
      _syncContext.BeginInvoke(action);
      // Cleared before the command refresh so the refreshed CanExecute results see the test as
      // over.
      _testHasBegun = false;
      SignalCommandChanges();
    }

    private void ProgressConnectMessage(string msg, string title)
    {
      ProvideInfoToUser(msg, title);
    }

    /// <summary>
    /// Update the tracking progress status
    /// </summary>
    /// <param name="status"></param>
    /// <param name="msg"></param>
    /// <param name="title"></param>
    private void NextStatus(ProgressStatus status, string msg, string title)
    {
      // Error and Success both just show the message with its title; any other status is handled
      // like Finish.
      switch (status)
      {
        case ProgressStatus.Init:
          ProgressInit();

          break;
        case ProgressStatus.Error:
          ProgressConnectMessage(msg, title);
          break;
        case ProgressStatus.Success:
          ProgressConnectMessage(msg, title);
          break;
        case ProgressStatus.Finish:
          ProgressFinish();
          break;

        default:
          ProgressFinish();
          break;
      }
    }

    /// <summary>
    /// Test connection to DataServer
    /// </summary>
    private void BeginTestConnectionToDataServer()
    {

      // Every path after Init passes through the finally block, so the Finish step follows each
      // started test whatever its outcome.
      NextStatus(ProgressStatus.Init, string.Empty, string.Empty);
      try
      {
        var connect = ApplicationDataServerConnect(_proxyViewModel.DataServerName,
                                              _proxyViewModel.DataServerPort);
        // Only STATUS_COMPLETE counts as success; every other status, like an exception, is
        // reported with the same enter-a-valid-name message.
        if (connect == ConnectAttemptStatus.STATUS_COMPLETE)
        {
          NextStatus(ProgressStatus.Success, ProxyOptions.Lbl_SuccessTest, ProxyOptions.Lbl_ConnectionTestHeader);

          //Test has done successful, cache the current data server name , as it wont be changed in the backbround
          _lastTestSuccess = true;
          // Caching the tested pair makes later property changes compare against it, so unrelated
          // edits keep the page valid; the Finish step in finally then refreshes Next with the new
          // flag.
          _originalDataServerName = _proxyViewModel.DataServerName;
          _originalDataServerPort = _proxyViewModel.DataServerPort;

        }
        else
        {
          NextStatus(ProgressStatus.Error, ProxyOptions.Lbl_EnterValidDataServerName, 
            ProxyOptions.Lbl_ConnectionTestHeader);
          _lastTestSuccess = false;
        }
      }

      catch
      {
        NextStatus(ProgressStatus.Error, ProxyOptions.Lbl_EnterValidDataServerName, ProxyOptions.Lbl_ConnectionTestHeader);
        _lastTestSuccess = false;
      }
      finally
      {
        NextStatus(ProgressStatus.Finish, string.Empty, string.Empty);
      }
    }

    /// <summary>
    /// Each call builds a new callback instance, instance context and channel, overwriting the
    /// fields from any earlier test. The outcome of Connect is mapped to a status: the specific WCF
    /// exceptions are caught before CommunicationException, their common base, and Exception comes
    /// last, so each gets its own status, and all are traced. Channel creation in
    /// StartupDataServerClient is outside the try, so failures there reach the caller's catch
    /// instead.
    /// </summary>
    private ConnectAttemptStatus ApplicationDataServerConnect(string machine, int port)
    {
      DataServerClientRef = new CommunicationService();
      _AppDsContext = new InstanceContext(DataServerClientRef);
      _DataServerClientProxy = StartupDataServerClient(_AppDsContext, machine, port);
      try
      {
        _DataServerClientProxy.Connect();
      }
      catch (EndpointNotFoundException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_COULD_NOT_TCP;
      }
      catch (ChannelTerminatedException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_FAULTED_CHANNEL;
      }
      catch (CommunicationObjectAbortedException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_FAULTED_FAULTED;
      }
      catch (CommunicationObjectFaultedException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_COULD_NOT_FAULTED;
      }
      catch (AddressAccessDeniedException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_DOMAIN_ERROR;
      }
      catch (AddressAlreadyInUseException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_IN_USE;
      }
      catch (ServerTooBusyException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_BUSY;
      }
      catch (ServiceActivationException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_ACTIVATION_ERROR;
      }
      catch (ActionNotSupportedException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_ACTION_NOT_SUPPORTED;
      }
      catch (CommunicationException ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_COMMUNICATION_ERROR;
      }
      catch (Exception ex)
      {
        Trace.TraceError("{0}", ex);
        return ConnectAttemptStatus.STATUS_ENDPOINT_ERROR;
      }
      return ConnectAttemptStatus.STATUS_COMPLETE;
    }

    private ICommunication StartupDataServerClient(InstanceContext context, String computerName, int port)
    {
      var epAddress = "net.tcp://" + computerName + ":" + port + "/DataServerRM";

      // The factory is duplex: the InstanceContext wraps the CommunicationService that receives
      // server callbacks on this channel.
      _DataServerClientChannelFactory =
          new DuplexChannelFactory<ICommunication>(context, TelvidorBackboneCommon.GetReliableSessionBinding(),
                                                   new EndpointAddress(epAddress));
      ICommunication chanel = _DataServerClientChannelFactory.CreateChannel();
      return chanel;
    }
    #endregion

  }
}
