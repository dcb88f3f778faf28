/*
 * Builds and drives the two-page proxy setup wizard inside the main window. It creates the Proxy
 * Options and Communication & Cache business-logic objects with one shared help command and
 * notifications helper, and initializes them so their settings are loaded. It then wires the
 * navigation commands, binds each page to its view model and shows the first page. Next saves the
 * first page's settings, stops the services and shows the second page; Previous returns without
 * saving; Finish saves the second page, restarts the data server and shuts the application down.
 * Next and Finish are enabled by each page's IsValid, and failures in these steps are reported
 * through UserNotifications instead of propagating.
 */
using Daltemex.Controls.Commands;
using Daltemex.Moxie.DSConfiguration.BusinessLogic;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Views;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration
{
  class ProxyConfigurator
  {
    
    /// <summary>
    /// Created in BuildProxyUI and swapped in and out of the window's ConfigPageHolder by
    /// ProxyFirstPage and ProxySecondPage; the same instances are reused on every switch.
    /// </summary>
    private ProxySetupOptionsPage _proxySetupOptionsPage;
    private ProxyCommPortsOptionsPage _proxyCommPortsOptionsPage;

    //Just like a domain level service container. 
    private ConfigurationBusinessLogic _proxyConfigurationBL; //holds the UI code and the associated config data
    private ConfigurationBusinessLogic _proxyCacheAndPortConfigurationBL; //holds the UI code and the associated config data

    private readonly MainWindow _mainWindow;
 
    public ProxyConfigurator(MainWindow mainWindow, MoxieServiceRestartOptions restartOptions)
    {
      _mainWindow = mainWindow;
      if (mainWindow == null)
      {
        throw new ArgumentNullException("mainWindow");
      }
      _mainWindow = mainWindow;
      _restartOptions = restartOptions;
    }

    /// <summary>
    /// Passed on to the stop and restart calls; MainWindow hands in its own instance and uses it
    /// again when it unloads.
    /// </summary>
    private readonly MoxieServiceRestartOptions _restartOptions;

    /// <summary>
    /// Order matters: the business objects must exist and be initialized before
    /// WireProxyNavigationSequence assigns commands to their view models and BuildProxyUI binds
    /// pages to them, and ProxyFirstPage needs the built page. Any exception is traced and shown
    /// rather than thrown.
    /// </summary>
    public void PrepareConfiguration()
    {
      try
      {
        ICommand helpCommand = BuildHelpCommand();

        // One helper is shared by both pages, so message boxes and cursor changes go through the
        // same object.
        var uihelper = new Daltemex.Moxie.DSConfiguration.Utils.UserNotifications();
        //For Proxy Options page.
        _proxyConfigurationBL = new ProxyConfigurationBL(helpCommand, _mainWindow.Dispatcher, uihelper);
        // Initialize reads the stored settings; it runs before BuildProxyUI, so the pages bind to
        // view models that are already filled.
        _proxyConfigurationBL.Initialize();

        //Communication & Cache page.
        _proxyCacheAndPortConfigurationBL = new ProxyCacheAndPortConfigurationBL(helpCommand, uihelper);
        _proxyCacheAndPortConfigurationBL.Initialize();

        //Both of the Proxy Options page and Communication & Cache page use the same HelpCommand interface to capture the user request for help file.
        WireProxyNavigationSequence(); //Set Previous commands,
        BuildProxyUI();

        // do once in the end after all the items are build.
        ProxyFirstPage(); //Load the Proxy Options page
      }
      catch (Exception ex)
      {
        Trace.TraceError("ProxyConfigurator PrepareConfiguration {0}", ex);
        var messageBox = new Utils.UserNotifications();
        messageBox.NotifyUnHandledException(ex);
      }
    }

    private void BuildProxyUI()
    {
      _proxySetupOptionsPage = new ProxySetupOptionsPage();
      _proxySetupOptionsPage.DataContext = _proxyConfigurationBL.ViewModel;

      //For Communication & Cache page.
      _proxyCommPortsOptionsPage = new ProxyCommPortsOptionsPage();
      _proxyCommPortsOptionsPage.DataContext = _proxyCacheAndPortConfigurationBL.ViewModel;
    }

    
    private void WireProxyNavigationSequence()
    {
      //For Proxy Options page
      _proxyConfigurationBL.ViewModel.NextCommand = BuildProxyConfigNextCommand();
      // The first page has no previous step and no Finish; its Next is enabled only while that
      // page's IsValid holds, that is, after a successful or already stored connection.
      _proxyConfigurationBL.ViewModel.PreviousCommand = null;
      _proxyConfigurationBL.ViewModel.FinishButtonVisibility = Visibility.Collapsed;

      //For Communication & Cache page
      _proxyCacheAndPortConfigurationBL.ViewModel.PreviousCommand = BuildCommAndCacheNextPreviousCommand();
      // The second page ends the wizard: Next is hidden and Finish, gated by that page's IsValid,
      // takes its place. The Finish command is attached after Initialize, which works because that
      // page's change handler reads the command each time it fires.
      _proxyCacheAndPortConfigurationBL.ViewModel.NextButtonVisibility = Visibility.Collapsed;
      _proxyCacheAndPortConfigurationBL.ViewModel.FinishButtonVisibility = Visibility.Visible;
      _proxyCacheAndPortConfigurationBL.ViewModel.FinishCommand = BuildProxyFinishCommand();

    }

    private void ProxyFirstPage()
    {
      _mainWindow.Title = Properties.Resources.Lbl_WindowTitleProxyConfig;
      // Clearing first keeps exactly one page in the holder; the same page instance is re-added,
      // so its bound values are kept.
      _mainWindow.ConfigPageHolder.Children.Clear();
      _mainWindow.ConfigPageHolder.Children.Add(_proxySetupOptionsPage);
    }

    private void ProxySecondPage()
    {
      _mainWindow.Title = Properties.Resources.Lbl_WindowTitleProxyConfig;
      _mainWindow.ConfigPageHolder.Children.Clear();
      _mainWindow.ConfigPageHolder.Children.Add(_proxyCommPortsOptionsPage);
    }

    private void Finish()
    {
      // Only the second page is saved here, since the first page's settings were saved on Next.
      // The data server is then restarted with the shared restart options and the application
      // shuts down; any failure is reported and the window stays open.
      try
      {
        //Save state back to Repository
        _proxyCacheAndPortConfigurationBL.SaveStateToRepository();

        Window windowToUse = Application.Current.MainWindow;

        string title = Properties.Resources.Lbl_WindowTitleRestartingProxy;
        RestartServices.RestartDataServer(title, windowToUse, _restartOptions);
        Utils.UtilityHelper.CloseHelpFile();

        //finish processing
        Application.Current.Shutdown();
      }
      catch (Exception ex)
      {
        var messageBox = new Utils.UserNotifications();
        messageBox.NotifyUnHandledException(ex);
      }
    }

    private bool CanFinish()
    {
      // Evaluating this runs the page's validation, which can show port error boxes whenever the
      // Finish command is re-queried.
      return _proxyCacheAndPortConfigurationBL.IsValid();
    }

    //Go to Next(Communication & Cache) Page
    //  without saving whole state back to Repository now
    private void ProxyPageOneGoNext()
    {
      // Settings are written, then the services are stopped, then the second page is shown; if any
      // step throws, the error is reported and the wizard stays on the first page.
      try
      {
        //Save Database.
        _proxyConfigurationBL.SaveStateToRepository();

        //STOP SERVICES BASED ON USER INFO(DIALOG, NO DIALOG)
        RestartServices.StopAllServices("", _mainWindow, _restartOptions);

        _proxyCacheAndPortConfigurationBL.RefreshState();
        ProxySecondPage();
      }
      catch (Exception ex)
      {
        var messageBox = new Utils.UserNotifications();
        messageBox.NotifyUnHandledException(ex);
      }
    }

    /// <summary>
    /// Used for the first page's Next; the result is read again each time the command's
    /// CanExecuteChanged is raised.
    /// </summary>
    private bool CanGoToNextPage(ConfigurationBusinessLogic currentConfiguration)
    {
      bool currentConfigurationValid = currentConfiguration.IsValid();
      return currentConfigurationValid;
    }

    #region Commands
    private ICommand BuildProxyFinishCommand()
    {
      var wizardCommand = new DelegateCommand<Object>(
        s => { Finish(); },
        s => CanFinish());
      return wizardCommand;
    }
 
    private ICommand BuildProxyConfigNextCommand()
    {
      var wizardCommand = new DelegateCommand<Object>(
        s => { ProxyPageOneGoNext(); }, 
        s => CanGoToNextPage(_proxyConfigurationBL));
      return wizardCommand;
    }

    private ICommand BuildCommAndCacheNextPreviousCommand()
    {
      // Previous only shows the first page again; nothing is saved or reloaded, so edits on either
      // page stay in their view models.
      var wizardCommand = new DelegateCommand<Object>(s => { ProxyFirstPage(); });
      return wizardCommand;
    }

    private ICommand BuildHelpCommand()
    {
      // Both pages' view models share this command, so a help request is handled the same way from
      // either page.
      var wizardCommand = new DelegateCommand<Object>(
        s => Utils.UtilityHelper.ProcessPageHelpRequest());
      return wizardCommand;
    }
    #endregion Commands
  }

}
