/*
 * Runs the cache-location settings page. ReadData loads the location, impersonation flag and
 * credentials from CacheSettings into a CacheViewModel, and SaveData writes them back. An access
 * test either writes and deletes a probe file in the location directly, or, under impersonation,
 * first validates the network share and runs the probe from the completion handler. A successful
 * probe compares the location with _originalCacheLocation and asks CacheMover whether cached files
 * must move; the move dialogs then run from the Move command. The flags _cacheLocationChanged and
 * _isCacheMoveRequired gate both the Move command and IsValid. Initialize must run first, because
 * it loads the data, records the original location and subscribes to view-model changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Views;
using DSResources = Daltemex.Moxie.DSConfiguration.Resources;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  /// <summary>
  /// Owns one CacheViewModel for its whole life. The view binds to it through ViewModel, and the
  /// commands wired in the constructor call back into this class.
  /// </summary>
  internal sealed class CacheConfigurationBL : ConfigurationBusinessLogic
  {
    /// <summary>
    /// Mover from the latest move check. Each DoCheckCacheMove disposes it and replaces it, then
    /// reads HasWork and Successful from the new one.
    /// </summary>
    CacheMover _CacheMover=null;
    CacheViewModel _cacheViewModel;
    /// <summary>
    /// Set to true by edits to the location, user name or password, and recomputed against the
    /// original location after each successful probe.
    /// </summary>
    bool _cacheLocationChanged;
    /// <summary>
    /// While true, IsValid fails. It is set when a move check starts or the move test throws, and
    /// cleared when there is nothing to move or a move succeeds.
    /// </summary>
    bool _isCacheMoveRequired;
    bool _isInitialized;
    Func<bool> _isSqlCE;
    /// <summary>
    /// At most one validator is kept; ConfirmNetworkShare replaces it on each impersonated test and
    /// ShutDown disposes it.
    /// </summary>
    Daltemex.Common.NetworkShareValidator _networkShareValidator;
    /// <summary>
    /// Location the cache currently lives in. It is the baseline for change detection and the
    /// source of a move, and changes only after a successful move.
    /// </summary>
    string _originalCacheLocation;
    /// <summary>
    /// Progress window that is open only while an impersonated validation started with a popup is
    /// pending; the completion handler closes it.
    /// </summary>
    ServiceProgressDialog _statusDialog;

    public override DSConfigurationViewModel ViewModel
    {
      get { return _cacheViewModel; }
    }

    internal IUxNotifications UIHelper
    {
      get { return _uIHelper; }
    }
    private IUxNotifications _uIHelper;

    /// <summary>
    /// The chained constructor runs first, so a null isSqlCE is reported before a null uIHelper is
    /// checked.
    /// </summary>
    public CacheConfigurationBL( ICommand helpCommand, Func<bool> isSqlCE, IUxNotifications uIHelper) : 
      this( helpCommand, isSqlCE)
    {
      if( uIHelper == null)
      {
        throw new ArgumentNullException( "uIHelper");
      }

      _uIHelper = uIHelper;
    }
   

    /// <summary>
    /// Builds the view model and wires its three commands to this class; the Move command's
    /// CanExecute is CanExecuteCacheMove, re-queried by SignalCommandChanges.
    /// </summary>
    private CacheConfigurationBL( ICommand helpCommand, Func<bool> isSqlCE)
    {
      if( isSqlCE == null)
      {
        throw new ArgumentNullException( "isSqlCE");
      }
      _isSqlCE = isSqlCE;
      _cacheViewModel = new CacheViewModel();
      _cacheViewModel.HelpCommand = helpCommand;
      _cacheViewModel.PageTitle = DSResources.PortsAndCacheOptions.PageTitleCache;
      _cacheViewModel.FinishButtonVisibility = Visibility.Collapsed;

      _cacheViewModel.BrowseForCacheLocation = new DelegateCommand<object>( ( s) => { BrowseForCache();});
      
      // Passing true shows a progress dialog during an impersonated check; the test run from
      // Initialize passes false.
      _cacheViewModel.TestCacheAccess = new DelegateCommand<object>( ( s) => { TestCacheLocationAccess(true); });
      _cacheViewModel.MoveCacheLocation  = new DelegateCommand<object>( ( s) => { DoCheckCacheMove();}, ( s) => { return CanExecuteCacheMove();});
      
    }

    public override void Initialize()
    {
      // Repeated calls do nothing, so the handler is attached only once and the original location
      // is captured only once.
      if( !_isInitialized)
      {
        _cacheViewModel.CacheMoveEnabled =  false;
        ReadData();
        // If the stored location is empty or missing, a built-in default path becomes the
        // baseline.
        _originalCacheLocation = !String.IsNullOrEmpty( _cacheViewModel.CacheLocation) ? _cacheViewModel.CacheLocation : @"C:\ProgramData\Daltemex\Moxie\Cache\";
        _cacheViewModel.SavedCacheLocation = _originalCacheLocation;
        
        // Subscribing after ReadData means the values set while loading do not fire the handler
        // and mark the location as changed.
        _cacheViewModel.PropertyChanged += new PropertyChangedEventHandler( _cacheViewModel_PropertyChanged);
        _isInitialized = true;
        // Under impersonation with both credentials present, the outcome arrives through
        // NetworkShare_RequestCompleted rather than on this call.
        TestCacheLocationAccess(false);
      }
    }

    public bool CacheLocationChanged
    {
      get { return _cacheLocationChanged; }
      set { _cacheLocationChanged = value; }
    }

    public override bool IsValid()
    {
      return IsValidConfiguration();
    }

    public override void RefreshState()
    {
    }

    public override void SaveStateToRepository()
    {
      // Writes the impersonation flag, location and both credentials in one Save.
      SaveData( _cacheViewModel);
    }

    public void ShutDown()
    {
      if( _networkShareValidator != null)
      {
        _networkShareValidator.Dispose();
        _networkShareValidator = null;
      }
    }

    /// <summary>
    /// Opens the dialog at the current location; on OK the new path is assigned to the view model,
    /// which fires the property handler and marks the location as changed.
    /// </summary>
    private void BrowseForCache()
    {
       FolderBrowserDialog oFolderBrowser = new FolderBrowserDialog();

       // For a path starting with a backslash, such as a UNC path, the dialog's private rootFolder
       // field is set through reflection to a fixed SpecialFolder value before it is shown.
       if(_cacheViewModel.CacheLocation.StartsWith(@"\"))
       {
          Type t = oFolderBrowser.GetType();

          FieldInfo fInfo = t.GetField("rootFolder", BindingFlags.Instance | BindingFlags.NonPublic);

          object value = 18;

          Environment.SpecialFolder fld = (Environment.SpecialFolder)value;

          fInfo.SetValue(oFolderBrowser, fld);

       }
      oFolderBrowser.SelectedPath = _cacheViewModel.CacheLocation;
      if( oFolderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        _cacheViewModel.CacheLocation = oFolderBrowser.SelectedPath;
      }
    }

    bool CanExecuteCacheMove()
    {
      // Both are needed: a changed location whose old files need no move keeps the command
      // disabled.
      if( _cacheLocationChanged && _isCacheMoveRequired)
      {
        return true;
      }
      return false;
    }
    
    void ConfirmNetworkShare( bool showPopup)
    {
      if( _networkShareValidator != null)
      {
        // Unsubscribing before disposing keeps a late result from the old validator away from the
        // handler.
        _networkShareValidator.RequestCompleted -= new EventHandler<Daltemex.Common.FileSystemPathValidatorEventArgs>( NetworkShare_RequestCompleted);
        _networkShareValidator.Dispose();
        _networkShareValidator = null;
      }

      if( showPopup)
      {
        // Shown modelessly with Show so the validation can proceed; NetworkShare_RequestCompleted
        // closes it.
        _statusDialog = new ServiceProgressDialog();
        _statusDialog.Owner = System.Windows.Application.Current.MainWindow;
        _statusDialog._progressMessage.Text = String.Format( Properties.Resources.ImpersonatingUser, _cacheViewModel.UserName);
        _statusDialog.StatusLabel.Text = String.Empty;
      _statusDialog.Show();
      }
      // A validator is created only with a non-empty user name and a non-null password.
      if( (!String.IsNullOrEmpty( _cacheViewModel.UserName) && _cacheViewModel.Password != null))
      {
        _networkShareValidator = new Daltemex.Common.NetworkShareValidator( _cacheViewModel.CacheLocation,
                                                                           new System.Net.NetworkCredential( _cacheViewModel.UserName, _cacheViewModel.Password));
        _networkShareValidator.RequestCompleted += new EventHandler<Daltemex.Common.FileSystemPathValidatorEventArgs>( NetworkShare_RequestCompleted);
        _networkShareValidator.ValidateNetworkShareComputer( _cacheViewModel.CacheLocation, new System.Net.NetworkCredential( _cacheViewModel.UserName, _cacheViewModel.Password));
      }
    }

    /// <summary>
    /// The return value tells whether the check finished, not whether a move is needed. On an
    /// exception it returns false, and the caller then leaves CacheMoveEnabled untouched.
    /// </summary>
    bool DetermineIfCacheMoveIsRequired()
    {
      try
      {
        // Compared case-insensitively, so C:\Cache\ against c:\cache\ counts as unchanged; because
        // && short-circuits, CacheMover is consulted only for a different path.
        _isCacheMoveRequired = ( String.Compare( _originalCacheLocation, _cacheViewModel.CacheLocation, StringComparison.OrdinalIgnoreCase) != 0)
                               && CacheMover.CacheMoveIsRequired( _originalCacheLocation);
      }
      catch( Exception ex)
      {
        _isCacheMoveRequired = true; // should revert to safe state ( e.g. good to stop and warn and force the user to fix problem)
        String message = String.Format(DSResources.CacheMove.ErrorIsCacheMoveRequired, Environment.NewLine, ex.Message);
        _uIHelper.ShowAMessageBox( message, DSResources.CacheMove.ErrorMsgboxCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Checks path syntax, evaluates the move in a progress dialog, runs the move dialog if files
    /// exist, persists the location on success, and then refreshes the commands.
    /// </summary>
    void DoCheckCacheMove()
    {
      string cachePath = _cacheViewModel.CacheLocation;
      bool pathOK = IsCachePathValid( cachePath);

      if( !pathOK)
      {
        // The caption is empty here.
        ProvideInfoToUser( DSResources.CacheMove.Lbl_InvalidCacheLocation, String.Empty);
        return;
      }

      if( _CacheMover != null)
      {
        _CacheMover.Dispose();
      }

      // Set before evaluating, so a cancelled or failed evaluation leaves the page invalid.
      _isCacheMoveRequired = true;
      Window owner = System.Windows.Application.Current.MainWindow;

      _CacheMover = new CacheMover( _originalCacheLocation, cachePath);
      
      EvaluateCacheMoveProgress progressDialog = new EvaluateCacheMoveProgress( _CacheMover);
      progressDialog.Owner = owner;
      progressDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

      bool? result = progressDialog.ShowDialog();
      progressDialog.Owner = null; // sabotage the owner so it doesn't keep a ref to us so we're sure the mover gets GC'd later on.
      
      if( result.HasValue && result.Value)
      {
        if( _CacheMover.HasWork)
        {
          CacheMoveDialog cacheMoveDialog = new CacheMoveDialog( _CacheMover);
          cacheMoveDialog.Owner = owner;
          cacheMoveDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          
          // The dialog result is ignored; the outcome is read from _CacheMover.Successful below.
          if( cacheMoveDialog.ShowDialog().HasValue)
          {
          }
        }
        else
        {
          _isCacheMoveRequired = false;
          
          _uIHelper.ShowAMessageBox( DSResources.CacheMove.NoFilesAtPreviousLocation, DSResources.CacheMove.NoFilesMsgboxCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
      }

      // Checked whatever the dialogs returned, so the mover's own state decides whether the new
      // location is committed.
      if( _CacheMover.Successful)
      {
        // if we come in here, then we need to save the cache location as it needs to be persisted.
        cachePath = _cacheViewModel.CacheLocation;
        _originalCacheLocation = cachePath;
        // Persisted at once, apart from SaveStateToRepository, so the stored location matches
        // where the files now are.
        CacheSettings.Edit( @"CacheLocation", cachePath);
        CacheSettings.Save();
        _isCacheMoveRequired = false;
      }

      // The flags may have changed, so both the Next and Move commands re-query CanExecute.
      SignalCommandChanges();
    }

    void TestCacheLocationAccess( bool popup)
    {
      if( _cacheViewModel.UseImpersonation)
      {
        // Both credentials must be non-empty. Otherwise the user is warned and no test runs, so
        // CacheAccessIsValid keeps its previous value.
        if( String.IsNullOrEmpty( _cacheViewModel.UserName) || String.IsNullOrEmpty( _cacheViewModel.Password))
        {
          _uIHelper.ShowAMessageBox( Properties.Resources.EmptyCredentials, Properties.Resources.EmptyCredentialsTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        else
        {
          ConfirmNetworkShare( popup);
        }
      }
      else
      {
        ReadWriteToCacheLocation();
      }
    }

    /// <summary>
    /// On success it marks the location valid and re-evaluates the move. On failure, under
    /// impersonation, the status is overwritten only when the location is currently marked valid,
    /// so a share-validation error message is kept.
    /// </summary>
    void ReadWriteToCacheLocation()
    {
      bool accessGranted = CanWeAccessServiceFileCache( _cacheViewModel.CacheLocation);
      if( accessGranted)
      {
        _cacheViewModel.FileCacheAccessStatus = "Cache location is valid";
        _cacheViewModel.CacheAccessIsValid = true;
        // Example: original C:\A\ and current c:\a\ give false; C:\B\ gives true.
        CacheLocationChanged = !( String.Compare( _originalCacheLocation, _cacheViewModel.CacheLocation, StringComparison.OrdinalIgnoreCase) == 0);
        ProcessCacheLocationChanges();
      }
      else
      {
        if( !_cacheViewModel.UseImpersonation || _cacheViewModel.CacheAccessIsValid)
        { 
          _cacheViewModel.FileCacheAccessStatus = "Failed to access Cache";
          _cacheViewModel.CacheAccessIsValid = false;
        }
      }
    }
    /// <summary>
    /// return true if able to read and write some data to a cache location.
    /// </summary>
    static bool CanWeAccessServiceFileCache( string cachePath)
    {
      // The separator is appended whatever the path ends with.
      string healthCheckFile = cachePath + @"\MoxieCacheHealthCheck.file";
      
      try
      {
        // does a test file exist?
        if( File.Exists( healthCheckFile))
        {
          // delete the test file..
          File.Delete( healthCheckFile);
        }
        
        // create a temp file
        using( FileStream fs = File.Create( healthCheckFile))
        {
          Byte[] contents = new UTF8Encoding(true).GetBytes( "This test.");
          fs.Write( contents, 0, contents.Length);
        }
        
        // does the temp file exist?
        // NOTE: can't use File.CanWrite here on a remote share as it returns true even though we don't have write access.
        if( File.Exists( healthCheckFile))
        {
          File.Delete( healthCheckFile);
        }
        
        return true;
      }
      catch( Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Only checks that Path.GetFullPath accepts the string; null, empty or malformed paths throw
    /// and give false. It does not check that the path exists or can be accessed.
    /// </summary>
    bool IsCachePathValid(string cachePath)
    {
      bool pathOK = false;
      try
      {
        Path.GetFullPath(cachePath);
        pathOK = true;
      }
      catch
      {
        pathOK = false;
      }

      return pathOK;
    }

    bool IsValidConfiguration()
    {
      // Every check must pass: a non-empty location, a user name and valid access under
      // impersonation, no pending move, and valid access.
      if( String.IsNullOrEmpty( _cacheViewModel.CacheLocation))
      {
        return false;
      }

      if( _cacheViewModel.UseImpersonation)
      {
       
        if( String.IsNullOrEmpty( _cacheViewModel.UserName) ||
            !_cacheViewModel.CacheAccessIsValid)
        {
          return false;
        }
      }
      // A pending move blocks the page until the move completes or is found to be unnecessary.
      if( _isCacheMoveRequired)
      {
        return false;
      }
      if( !_cacheViewModel.CacheAccessIsValid)
      {
        return false;
      }
      return true;
    }
    
    // called when the network share validator has finished its request.
    void NetworkShare_RequestCompleted( object sender, Daltemex.Common.FileSystemPathValidatorEventArgs result)
    {     
      bool wasOpen=( _statusDialog!=null);
      if( wasOpen)
      {
        _statusDialog.Close();
        _statusDialog = null;
      }
      _cacheViewModel.CacheAccessIsValid = result.ConnectionValid;
      if( !_cacheViewModel.CacheAccessIsValid)
      {
        _cacheViewModel.FileCacheAccessStatus = result.Message;
        _cacheViewModel.CacheAccessIsValid = false;
      }
      else	
      {
        // If the probe below succeeds, it replaces this status with its own text.
        _cacheViewModel.FileCacheAccessStatus = "Impersonation success";
      }

      if( result.ConnectionValid)
      {
        // If the probe fails, CacheAccessIsValid is still true here, so ReadWriteToCacheLocation
        // flips it to false.
        ReadWriteToCacheLocation();
      }
    }

    void ProcessCacheLocationChanges()
    {
      if( DetermineIfCacheMoveIsRequired())
      {
        // The target directory must also exist; for example, a changed location whose folder has
        // not yet been created keeps the Move command disabled.
        _cacheViewModel.CacheMoveEnabled =  _cacheLocationChanged && _isCacheMoveRequired && Directory.Exists( _cacheViewModel.CacheLocation);
      }
    }

    void ProvideInfoToUser( string message, string caption)
    {
      _uIHelper.ShowAMessageBox( message, caption);
    }

    void ReadData()
    {
      CacheSettings.Load();
      _cacheViewModel.CacheLocation = CacheSettings.FindValue("CacheLocation");
      string boolValueString = CacheSettings.FindValue("Impersonate");
      bool boolValue = false;
      // Any value other than "True" or "False" (case-insensitive), including a missing one, leaves
      // the flag false.
      Boolean.TryParse( boolValueString, out boolValue);
      _cacheViewModel.UseImpersonation = boolValue;
      // User name is stored under CacheNC2 and password under CacheNC1; an exception reading the
      // password leaves it empty.
      _cacheViewModel.UserName = CacheSettings.FindValue( "CacheNC2");
      
      try
      {
        _cacheViewModel.Password = CacheSettings.FindValue( "CacheNC1");
      }
      catch( Exception)
      {
        _cacheViewModel.Password = String.Empty;
      }
    }

    void RunAnalyzerInternal()
    {
      bool isSqlCe = _isSqlCE();
    }
    
    void SaveData( CacheViewModel viewModel)
    {
      // Booleans are written with the invariant culture, so ReadData's TryParse reads them back.
      CacheSettings.Edit( "Impersonate", viewModel.UseImpersonation.ToString(CultureInfo.InvariantCulture));
      CacheSettings.Edit( "CacheLocation", viewModel.CacheLocation);
      try
      {
        CacheSettings.Edit( "CacheNC1", viewModel.Password);
      }
      catch( Exception)
      {
        // If writing the password throws, an empty value is written instead, so the Save below
        // still runs.
        CacheSettings.Edit( "CacheNC1", String.Empty);
      }
      CacheSettings.Edit( "CacheNC2", viewModel.UserName);
      CacheSettings.Save();
    }

    void SignalCommandChanges()
    {
      // Commands that are not DelegateCommand<object> are skipped silently.
      DelegateCommand<object> nextCommand = _cacheViewModel.NextCommand as DelegateCommand<object>;
      if( nextCommand != null)
      {
        nextCommand.RaiseCanExecuteChanged();
      }
      DelegateCommand<object> moveCacheCommand = _cacheViewModel.MoveCacheLocation as DelegateCommand<object>;
      if( moveCacheCommand != null)
      {
        moveCacheCommand.RaiseCanExecuteChanged();
      }
    }

    private void _cacheViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e)
    {
      // Only these three properties mark the location as changed, but every property change
      // re-queries the commands; _isCacheMoveRequired is recomputed only by the next access test.
      if( e.PropertyName == "CacheLocation" || e.PropertyName == "UserName" || e.PropertyName == "Password")
      {
        CacheLocationChanged = true;
      }

      SignalCommandChanges();
    }
  }
}
