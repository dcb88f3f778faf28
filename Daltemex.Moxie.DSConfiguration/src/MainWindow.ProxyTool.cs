using Daltemex.Backbone.Utils;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Wrkspc;
using Daltemex.EnterpriseLibrary;

using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.BusinessLogic;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.BackboneHelper.Dialogs;
using Daltemex.Backbone.Common;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Daltemex.Moxie.DSConfiguration
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow
 {

    private ProxyConfigurator _proxyConfigurator;
    private readonly MoxieServiceRestartOptions _restartOptions = new MoxieServiceRestartOptions();
    private readonly string _caption = SystemUtils.IsCurrentDirectoryDebuggable() ? Properties.Resources.LBL_DEBUG_VERSION
                                  : (SystemUtils.IsDirectoryChanged() ? Properties.Resources.LBL_TEST_VERSION
                                  : string.Empty);
     /// <summary>
     /// The resource folders and database must exist before the configurator loads its settings and
     /// builds its pages.
     /// </summary>
     private void WindowLoaded(object sender, RoutedEventArgs e)
    {
      //FIND AND OPEN RELEVANT RESOURCE FOLDER
      LegacyHelper.EnsureResourceFolderStructure();

      //CHECK IF DATABASE IS PRESENT AND READY TO BE WRITTEN TO, IF NOT CREATE.
      LegacyHelper.CreateDBIfNeeded();

      // The restart options are shared with the configurator. Services it stops on Next are
      // recorded there, so they can be started again when the window unloads.
      _proxyConfigurator = new ProxyConfigurator(this, _restartOptions);
      _proxyConfigurator.PrepareConfiguration();

      //Load startup screen, since the initial and default state of this UI
      HomeNavigateHandler(this, null);
    }

    private void UnLoaded(object sender, EventArgs e)
    {
      UtilityHelper.CloseHelpFile();
      //IF WE RESTART ONE OF THE SERVICES (DS) SERVICES, WE ALSO HAVE TO START THEM BACK UP.
      const string title = "";
      // This runs on every unload, whether Finish was used or the window was simply closed, so
      // services stopped on Next are not left stopped.
      RestartServices.StartAllServices(this, _restartOptions, title);
    }
    private void ClosingHandler(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }
  }
}
