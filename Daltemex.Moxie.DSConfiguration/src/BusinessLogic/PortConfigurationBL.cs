/*
 * Loads the data server port and the dedicated data pipe's port and enabled flag from two settings
 * stores into a PortsViewModel, and saves both stores back. While the pipe is enabled and its port
 * equals the data server port, the view warns on pipe-port edits and IsValid fails. RunAnalyzer
 * stops the services when they are running, under a busy cursor that is always restored.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Utils;
using System.Windows;
using System.Windows.Input;
using DSResources = Daltemex.Moxie.DSConfiguration.Resources;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  internal sealed class PortConfigurationBL : ConfigurationBusinessLogic
  {
    PortsViewModel _portsViewModel;
    Func<bool> _isSqlCE;
    bool _isInitialized;
    
    public override DSConfigurationViewModel ViewModel
    {
      get { return _portsViewModel; }
    }

    internal IUxNotifications UIHelper
    {
      get { return _uIHelper; }
    }
    private IUxNotifications _uIHelper;

    public PortConfigurationBL( ICommand helpCommand, Func<bool> isSqlCE, IUxNotifications uIHelper) : 
      this( helpCommand, isSqlCE)
    {
      if( uIHelper == null)
      {
        throw new ArgumentNullException( "uIHelper");
      }

      _uIHelper = uIHelper;
    }

    private PortConfigurationBL( ICommand helpCommand, Func<bool> isSqlCE)
    {
      if( isSqlCE == null)
      {
        throw new ArgumentNullException( "isSqlCE");
      }
      _isSqlCE = isSqlCE;
      _portsViewModel = new PortsViewModel();
      _portsViewModel.HelpCommand = helpCommand;

      _portsViewModel.PageTitle = DSResources.PortsAndCacheOptions.PageTitleDataServer;
      _portsViewModel.FinishButtonVisibility = Visibility.Collapsed;
    }
    
    public override bool IsValid()
    {
      return IsValidConfiguration();
    }

    public override void SaveStateToRepository()
    {
      SaveData( _portsViewModel);
    }

    public override void Initialize()
    {
      // Guarded so repeated calls neither reload nor attach the handler twice; subscribing after
      // ReadData keeps loading from firing it.
      if( !_isInitialized)
      {
        ReadData();
      
        _portsViewModel.PropertyChanged += new PropertyChangedEventHandler( _portsViewModel_PropertyChanged);
       
        _isInitialized = true;
      }
    }

    public override void RefreshState()
    {
      
    }

    /// <summary>
    /// The finally block resets the cursor even if stopping the services throws.
    /// </summary>
    public void RunAnalyzer( Window owner, Daltemex.EnterpriseSetupLibrary.MoxieServiceRestartOptions configuration)
    {
      try
      {
        _uIHelper.SetBussyCursor();
        // Services are stopped only if they are not already stopped.
        if( !Utils.RestartServices.ServicesAreStopped)
        {
          Utils.RestartServices.StopAllServices( String.Empty, owner, configuration);
        }
        RunAnalyzerInternal();
      }
      finally
      {
        _uIHelper.SetNormalCursor();
      }
    }

    private void ReadData()
    {
      DataServerPortSettings.Load();

      int dspValue;
      bool prefValFound = Int32.TryParse(DataServerPortSettings.FindValue("Port"), out dspValue);
      if( ! prefValFound)
      {
        // A missing or non-numeric port falls back to 2293.
        dspValue = 2293;
      }

      _portsViewModel.DataServerPort = dspValue;

      DedicatedDataPipeSettings.Load();
      int ddpValue;
      // The pipe port and enabled flag are assigned only when they parse; otherwise the view model
      // keeps its own default.
      if( Int32.TryParse(DedicatedDataPipeSettings.FindValue("Port"), out ddpValue))
      {
        _portsViewModel.DedicatedDataPipePort = ddpValue;
      }

      bool ddpEnabledValue;
      if( Boolean.TryParse(DedicatedDataPipeSettings.FindValue("Enabled"), out ddpEnabledValue))
      {
        _portsViewModel.DedicatedDataPipeIsUsed = ddpEnabledValue;
      }
    }

    /// <summary>
    /// Each store is saved separately, and the pipe port is written even when the pipe is disabled.
    /// </summary>
    void SaveData( Daltemex.Moxie.DSConfiguration.ViewModels.PortsViewModel viewModel)
    {
      DataServerPortSettings.Edit("Port", viewModel.DataServerPort.ToString(CultureInfo.InvariantCulture));
      DataServerPortSettings.Save();

      DedicatedDataPipeSettings.Edit("Port", viewModel.DedicatedDataPipePort.ToString(CultureInfo.InvariantCulture));
      DedicatedDataPipeSettings.Edit("Enabled", viewModel.DedicatedDataPipeIsUsed.ToString(CultureInfo.InvariantCulture));
      DedicatedDataPipeSettings.Save();
    }
    
    private void _portsViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e)
    {
      // Warns only on edits to the pipe port: with the pipe enabled, setting it to 2293 while the
      // data server port is 2293 warns. Changing the data server port into a collision does not
      // warn, but IsValid still rejects it.
      if( e.PropertyName == "DedicatedDataPipePort" && _portsViewModel.DedicatedDataPipeIsUsed &&
          _portsViewModel.DedicatedDataPipePort == _portsViewModel.DataServerPort)
      {
        string caption = DSResources.PortsAndCacheOptions.PortError;
        string message = DSResources.PortsAndCacheOptions.DedicatedPortError;
        _uIHelper.ShowAMessageBox( message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      SignalCommandChanges();
    }

    bool IsValidConfiguration()
    {
      // Example: pipe enabled with both ports at 2293 gives false; a data server port of 0, or a
      // disabled pipe, gives true.
      if( _portsViewModel.DedicatedDataPipeIsUsed &&
          _portsViewModel.DataServerPort != 0)
      {
        if( _portsViewModel.DedicatedDataPipePort == _portsViewModel.DataServerPort)
        {
          return false;
        }
      }

      return true;
    }

    void ProvideInfoToUser( string message, string caption)
    {
      _uIHelper.ShowAMessageBox( message, caption);
    }

    void SignalCommandChanges()
    {
      DelegateCommand<object> nextCommand = _portsViewModel.NextCommand as DelegateCommand<object>;
      if( nextCommand != null)
      {
        nextCommand.RaiseCanExecuteChanged();
      }
    }

    void RunAnalyzerInternal()
    {
      _isSqlCE();
    }
  }
}
