/*
 * Chooses and starts the configurator for the main window. A /c switch on the command line selects
 * the commercial configurator; otherwise the installation type read from the registry selects
 * commercial or enterprise. The constructor hooks the window's Loaded, Closing and KeyDown events,
 * and ParseAndRun must then be called before the window runs so a configurator has filled it.
 * Closing shuts down whichever configurator exists and closes the help file, and F1 opens page
 * help. Parsing also turns an /install switch into the restart option and reads an Azure
 * connection flag from app settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Windows;

using Daltemex.Backbone.Common;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;

using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using System.ComponentModel;
using System.Windows.Input;


namespace Daltemex.Moxie.DSConfiguration
{
    internal class FeatureManager
    {
        internal static bool IsFullMDSCRestart = true;

        /// <summary>
        /// Switch names without the slash; CheckOption adds the slash and compares ignoring case.
        /// </summary>
        private const string ADPOption = "install";
        private const string DataServerOption = "d";
        private const string CommercialOption = "c";
        private readonly string[] _commandLineArguments;
        private bool _commercialFlagSpecified;
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// Keeps its default value unless /install appears; handed to whichever configurator is
        /// created.
        /// </summary>
        private MoxieServiceRestartOptions _restartOptions;
        private DataServerCommercialConfigurator _commercialController;        
        private DataServerEnterpriseConfigurator _enterprizeController;

        /// <summary>
        /// a new way to figureout what to dispaly based on the parameter passed.
        /// /c means display commercial page
        /// </summary>        
        public FeatureManager(string[] args, MainWindow window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            _mainWindow = window;
            _commandLineArguments = args;
            window.Loaded += window_Loaded;
            window.Closing += window_Closing;
            window.KeyDown += window_KeyDown;
        }

        /// <summary>
        /// read the args passed and read the key to make sure wether the application is DS or commercial
        /// accordingly call the ui object
        /// </summary>
        public void ParseAndRun()
        {
            //run only the parse and run related to Moxie variable;
            ParseAndRun(_commandLineArguments);



            // The /c switch takes precedence, so the registry is read only when it is absent.
            if (_commercialFlagSpecified)
            {
                _commercialController = new DataServerCommercialConfigurator(_mainWindow, _restartOptions);
                _commercialController.PrepareConfiguration();
                return;
            }

            //check the registry--> if the option is not specified on the command line
            MoxieInstallationType instType = GetInstallationTypeFromInstallerRegKey();
            // The registry lookup returns only Commercial or Enterprise, so one of these branches
            // always runs.
            if (instType == MoxieInstallationType.Commercial)
                {
                    _commercialController = new DataServerCommercialConfigurator(_mainWindow, _restartOptions);
                    _commercialController.PrepareConfiguration();
                }
                else if (instType == MoxieInstallationType.Enterprise)
                {
                    _enterprizeController = new DataServerEnterpriseConfigurator(_mainWindow, _restartOptions);
                    _enterprizeController.PrepareConfiguration();
                }
            
        }

        /// <summary>
        /// Both controllers are null before ParseAndRun; only those that were created are shut
        /// down.
        /// </summary>
        public void ShutDown()
        {
            if (_enterprizeController != null)
            {
                _enterprizeController.ShutDown();
            }
            if (_commercialController != null)
            {
                _commercialController.ShutDown();
            }
        }

        /// <summary>
        /// Each argument is tested against both switches, so order and repetition make no
        /// difference. An exception is traced and shown in a message box, skipping the Azure
        /// setting, but the public ParseAndRun still picks a configurator with whatever flags were
        /// set before the failure.
        /// </summary>
        private void ParseAndRun(string[] args)
        {
            try
            {
                if (args != null)
                {
                    for (int a = 0; a < args.Length; a++)
                    {
                        if (IsADPRestart(args[a]))
                            _restartOptions = MoxieServiceRestartOptions.ADRestart;

                        if (!string.IsNullOrEmpty(args[a]) && IsCommercialProductType(args[a]))
                        {
                            _commercialFlagSpecified = true;
                        }
                    }
                }

                ReadAzureConnectionConfiguration();
            }
            catch (Exception e)
            {
                Trace.TraceError("Run and parse {0}", e);
                MessageBox.Show(Properties.Resources.InvalidParameters);
            }
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            UtilityHelper.PositionWindowsOnCenterScreen(_mainWindow);
        }

        /// <summary>
        /// Does not cancel the close; it shuts down the configurators and closes the help file on
        /// every close attempt.
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            ShutDown();
            UtilityHelper.CloseHelpFile();
        }

        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                UtilityHelper.ProcessPageHelpRequest();
            }
        }

        /// <summary>
        /// The key name is matched ignoring case; a value bool.TryParse rejects leaves the shared
        /// flag unchanged, and a missing key sets nothing.
        /// </summary>
        private static void ReadAzureConnectionConfiguration()
        {
            foreach (var item in ConfigurationManager.AppSettings.Keys)
            {
                string itemLowerCase = ((string)item).ToLower();
                switch (itemLowerCase)
                {
                    case "useazureconnection":
                        {
                            string strKeyValue = ConfigurationManager.AppSettings[(string)item];
                            bool booleanValuue;
                            if (bool.TryParse(strKeyValue, out booleanValuue))
                            {
                                TelvidorBackboneCommon.IsSqlAzureConnection = booleanValuue;
                            }
                        }
                        break;
                }
            }
        }

        private static bool IsDataServer(string arg)
        {
            return CheckOption(arg, DataServerOption);
        }

        private static bool IsADPRestart(string arg)
        {
            return CheckOption(arg, ADPOption);
        }

        private static bool IsCommercialProductType(string arg)
        {
            return CheckOption(arg, CommercialOption);
        }

        /// <summary>
        /// Exact match after lowering: option "c" becomes "/c", so "/C" matches while "-c" or
        /// "/commercial" do not.
        /// </summary>
        private static bool CheckOption(string arg, string option)
        {
            string toLowerOption = option.ToLower();
            var formattedToLower = string.Format("/{0}", toLowerOption);
            // Lower both sides always !
            if (arg.ToLower() == formattedToLower)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first registry value is examined. A null or empty list, or any value other than
        /// "commercial" (ignoring case), yields Enterprise.
        /// </summary>
        private static MoxieInstallationType GetInstallationTypeFromInstallerRegKey()
        {
            List<TelvidorRegNameValuePair> regKeyInstallationValue = TelvidorRegistry.LoadInstallationTypeValues();
            MoxieInstallationType retValue = MoxieInstallationType.Enterprise;
            if (regKeyInstallationValue==null || regKeyInstallationValue.Count==0)
            {
                retValue = MoxieInstallationType.Enterprise;
            }
            else
            {
                if (string.Compare(regKeyInstallationValue[0].Value, "enterprise", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    retValue = MoxieInstallationType.Enterprise;
                }
                if (string.Compare(regKeyInstallationValue[0].Value, "commercial", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    retValue = MoxieInstallationType.Commercial;
                }
            }

            return retValue;
        }
    }
}
