/*
 * Starts the configuration tool. On WPF startup it sets the running-as-application flag, wraps the
 * main window in a controller and shows it. On exit it closes that same controller. The main
 * window is built together with the application object, before the startup handler runs.
 */
using System.Windows;
using Infralution.Localization.Wpf;
using Daltemex.Common.Common;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;
using Daltemex.Moxie.ContentLogging.Configuration.Views;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Interaction logic for ConfigurationApp.xaml
    /// </summary>
    public partial class ConfigurationApp : Application
    {
        #region Private Members 

        private QuasiApplicationController _Controller;

        private MainAppWindow mainWindow = new MainAppWindow();

        #endregion

        #region Constructor

        public ConfigurationApp()
        {
            
        }

        #endregion

        #region Private Methods

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // Set before the controller is created, so the flag is already in place when the
            // controller and window begin work.
            RunningAsApplication.InitializeApplicationIsRunningFlag();

            _Controller = new QuasiApplicationController(mainWindow);
            _Controller.Show();
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // Relies on the startup handler having already assigned _Controller.
            _Controller.Close();
        }

        #endregion
    }
}
