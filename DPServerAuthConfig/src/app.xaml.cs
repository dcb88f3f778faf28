/*
 * Startup handler that checks the machine before it shows anything. It needs Windows major version
 * 10 or later, and RegistryDetection must find .NET Framework 4.5 or newer and PowerShell 5 or
 * newer. When all three pass, it builds the main window and a DPServerAuthController, which shows
 * the window itself, and then loads the client records. Otherwise it shows the prerequisites
 * message and shuts the application down.
 */
using System.Windows;
using DPServerAuthConfig;
using DPServerAuthConfig.ViewModel;
using DPServerAuthConfig.Properties;
using System;

namespace DPServerAuthConfig
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        DPServerAuthController _appCoreLogicInstance;
        void Application_Startup(object sender, StartupEventArgs e)
        {
            Version osVersion = Environment.OSVersion.Version;
            int major = osVersion.Major;

            if (major >= 10 && RegistryDetection.DetectNET45orNewerInstalled() && RegistryDetection.DetectPowershell50Installed())
            {
                var form = new MainWindow();
                _appCoreLogicInstance = new DPServerAuthController(form);
                _appCoreLogicInstance.LoadStateFromRepository();
            }
            else
            {
                // The resource text takes five placeholders, and each one is filled with a line
                // break.
                MessageBox.Show(string.Format(DPServerAuthConfig.Properties.Resources.MissingPrerequisites,
                        Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine)
                    , DPServerAuthConfig.Properties.Resources.MissingPrerequisitesTitle, MessageBoxButton.OK);
                Application.Current.Shutdown();
            }
        }
    }
}
