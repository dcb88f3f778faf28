/*
 * Static front for one shared connection wizard: the first call to IsConnectionSetup, Show or
 * ShowChallenge creates it through ConnectionWizardFactory, and every later call reuses it until
 * Dispose releases it and clears the reference. The dialog methods reduce the wizard's nullable
 * result to true only for an explicit true. The setter methods write login fields straight into
 * TelvidorLoginSettings and pass the username on to LoginCommon.
 */
using System.Windows;
using Daltemex.BackboneHelper;
using Daltemex.Connection;
using Daltemex.Controls;
using Daltemex.Login;

namespace Daltemex.Studio
{
    /// <summary>
    /// Wrapper over the Connection lib to forward calls
    /// </summary>
    public static class ConnectionWizardManager
    {
        public static ConnectionWizard ConnectionWizard { get; set; }
        public static bool IsInitalSetup { get; set; }
        
        private static void SetupConnection(bool isChallenge)
        {
            // The wizard is created only while the property is null, so isChallenge counts only on
            // the call that creates it. If IsConnectionSetup runs first, a later ShowChallenge
            // reuses the wizard that was built with false.
            if (ConnectionWizard == null)
                ConnectionWizard = ConnectionWizardFactory.GetConnectionWizardObject("{6CFCBA83-416E-4ab8-99A3-12B19B8D7A4C}", false, isChallenge);
        }

        public static bool IsConnectionSetup()
        {
            SetupConnection(false);
            return ConnectionWizard.IsConnectionSetup();
        }

        public static bool ShowChallenge(Window window, string title)
        {
            SetupConnection(true);
            var r = ConnectionWizard.ShowWizard(window);

            return r.HasValue && r.Value;
        }

        /// <summary>
        /// Show or forward the 'connect wizard'
        /// </summary>
        /// <param name="window">Parent window or null to use whatever is under it</param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool Show(Window window, string title)
        {
            SetupConnection(false);
            var r = ConnectionWizard.ShowWizard(window);

            return r.HasValue && r.Value;
        }

        public static void SetChanged(bool changed)
        {
            TelvidorLoginSettings.Changed = changed;
        }

        public static void Dispose()
        {
            if (ConnectionWizard != null)
            {
                // Releasing and then nulling lets the next call build a fresh wizard, and a second
                // Dispose then does nothing.
                ConnectionWizard.DisposeConnection();
                ConnectionWizard = null;
            }
        }

        internal static void SetUsername(string username)
        {
            LoginCommon.SetBackboneHelperUsername(username);
        }

        internal static void SetValues(string domain, string machine, int port, string username, bool useAuth)
        {
            TelvidorLoginSettings.LoginDomain = domain;
            TelvidorLoginSettings.LoginDsComputer = machine;
            TelvidorLoginSettings.LoginPort = port.ToString();
            TelvidorLoginSettings.LoginUsername = username;
            TelvidorLoginSettings.LoginUseWinAuthDontShowDlg = useAuth.ToString();
            LoginCommon.SetBackboneHelperUsername(username);
        }
    }
}
