/*
 * Loads the failover settings into a FailoverViewModel and writes them back: detect time, the
 * application to run with its arguments, the run flag, and impersonation credentials. Initialize
 * reads once from FailOverSettings and then subscribes, so every later view-model change
 * re-queries the Next command. Validation always passes, and the minimum detect time is enforced
 * only when loading.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Views;
using DSResources = Daltemex.Moxie.DSConfiguration.Resources;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  internal sealed class FailOverBL : ConfigurationBusinessLogic
  {
    FailoverViewModel _failoverViewModel;
    Func<bool> _isSqlCE;
    bool _isInitialized;
    /// <summary>
    /// Floor applied by ReadData; SaveData writes the view model's value as it stands.
    /// </summary>
    private int MinimumFailoverSeconds = 30;

    public override DSConfigurationViewModel ViewModel
    {
      get { return _failoverViewModel; }
    }

    internal IUxNotifications UIHelper
    {
      get { return _uIHelper; }
    }
    private IUxNotifications _uIHelper;

    public FailOverBL( ICommand helpCommand, Func<bool> isSqlCE, IUxNotifications uIHelper) : 
      this( helpCommand, isSqlCE)
    {
      if( uIHelper == null)
      {
        throw new ArgumentNullException( "uIHelper");
      }

      _uIHelper = uIHelper;
    }

    private FailOverBL( ICommand helpCommand, Func<bool> isSqlCE)
    {
      if( isSqlCE == null)
      {
        throw new ArgumentNullException( "isSqlCE");
      }
      
      _isSqlCE = isSqlCE;
      _failoverViewModel = new FailoverViewModel();
      _failoverViewModel.HelpCommand = helpCommand;
      _failoverViewModel.PageTitle = DSResources.FailoverOptions.Title;
      _failoverViewModel.FinishButtonVisibility = Visibility.Collapsed;
    }

    public override bool IsValid()
    {
      return IsValidConfiguration();
    }

    public override void SaveStateToRepository()
    {
      SaveData( _failoverViewModel);
    }
    
    public override void Initialize()
    {
      // The guard keeps the handler from being attached twice; subscribing after ReadData keeps
      // the loaded values from firing it.
      if( !_isInitialized)
      {
        ReadData();
              
        _failoverViewModel.PropertyChanged += new PropertyChangedEventHandler( _failOverViewModel_PropertyChanged);
        _isInitialized = true;
      }
    }

    public override void RefreshState()
    {
    }

    private void ReadData()
    {
      FailOverSettings.Load();
      int failoverSeconds;
      
      // Example: a missing or non-numeric "DetectTime" gives 60, "10" is raised to 30, and "90"
      // stays 90.
      bool prefValFound = Int32.TryParse(FailOverSettings.FindValue("DetectTime"), out failoverSeconds);
      if( ! prefValFound)
      {
        failoverSeconds = 60;
      }
      _failoverViewModel.FailoverDetectSeconds = failoverSeconds < MinimumFailoverSeconds ? MinimumFailoverSeconds : failoverSeconds;

      _failoverViewModel.ApplicationName = FailOverSettings.FindValue("Application");
      _failoverViewModel.ApplicationArgs = FailOverSettings.FindValue("Arguments");
      string boolValueString = FailOverSettings.FindValue("RunApplication");
      bool boolValue = false;
      // Unparsable or missing flags read as false.
      Boolean.TryParse( boolValueString, out boolValue);
      _failoverViewModel.RunApplication = boolValue;
      string boolValueString2 = FailOverSettings.FindValue("Impersonate");
      bool boolValue2 = false;
      Boolean.TryParse( boolValueString2, out boolValue2);
      _failoverViewModel.Impersonate = boolValue2;
      // Username comes from FailNC2 and Password from FailNC1; unlike the cache page, a failing
      // read is not caught here.
      _failoverViewModel.Username = FailOverSettings.FindValue( "FailNC2");
      _failoverViewModel.Password = FailOverSettings.FindValue( "FailNC1");
    }

    /// <summary>
    /// All seven keys are edited before a single Save. Numbers and booleans use the invariant
    /// culture so ReadData can parse them back.
    /// </summary>
    void SaveData( Daltemex.Moxie.DSConfiguration.ViewModels.FailoverViewModel viewModel)
    {
      FailOverSettings.Edit("RunApplication", viewModel.RunApplication.ToString(CultureInfo.InvariantCulture));
      FailOverSettings.Edit("Application", viewModel.ApplicationName);
      FailOverSettings.Edit("Arguments", viewModel.ApplicationArgs);
      FailOverSettings.Edit("DetectTime", viewModel.FailoverDetectSeconds.ToString(CultureInfo.InvariantCulture));
      FailOverSettings.Edit( "Impersonate", viewModel.Impersonate.ToString(CultureInfo.InvariantCulture));
      FailOverSettings.Edit( "FailNC2", viewModel.Username);
      FailOverSettings.Edit( "FailNC1", viewModel.Password);
      FailOverSettings.Save();
    }

    private void _failOverViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e)
    {
      SignalCommandChanges();
    }

    
    bool IsValidConfiguration()
    {
      // Always true, so this page never blocks the Next command.
      return true;
    }

    void ProvideInfoToUser( string message, string caption)
    {
      _uIHelper.ShowAMessageBox( message, caption);
    }

    void SignalCommandChanges()
    {
      // Only the Next command is re-queried; this page has no other commands.
      DelegateCommand<object> nextCommand = _failoverViewModel.NextCommand as DelegateCommand<object>;
      if( nextCommand != null)
      {
        nextCommand.RaiseCanExecuteChanged();
      }
    }
  }
}
