/*
 * UserLogin runs the startup login flow on the UI thread and ends the process when the data server
 * or sign-in fails. DoLogin shows the login window over a transparent owner and waits for the data
 * server. It then picks a sign-in path from settings: none when permissions are off, Azure AD,
 * Windows authentication, or the interactive dialog. The waiting helpers queue a Background
 * dispatcher operation that polls the login object, while the caller keeps pumping the dispatcher
 * with DoEvents so the window can keep updating. The static _login field is shared by these
 * helpers and released in finally blocks.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Daltemex.Backbone.Common;
using Daltemex.BackboneHelper;
using Daltemex.Login;
using Daltemex.Splash;
using Daltemex.Studio.Diagnostics;
using Daltemex.Studio.Options;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio
{
    /// <summary>
    /// Responsible for user login authentication.
    /// </summary>
    public static class UserLogin
    {
        /// <summary>
        /// In IsLoginConnectedToDs this is a number of seconds, giving a 60-second deadline; in
        /// IsLoginSetup it is a count of 50 ms passes, roughly 3 seconds in total.
        /// </summary>
        const int MaxCounter = 60;
        const bool RequestedCredentialCheck = false;
        private static MainLogin _login;

        /// <summary>
        /// This pushes a nested dispatcher frame and queues a Background-priority callback that
        /// ends it, so pending work of higher priority, such as rendering and input, runs before
        /// the method returns.
        /// </summary>
        private static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame(true);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new SendOrPostCallback(delegate (object arg)
                {
                    var f = arg as DispatcherFrame;
                    f.Continue = false;
                }), frame);
            Dispatcher.PushFrame(frame);
        }

        [STAThread]
        public static void DoLogin()
        {
            MoxieSplashScreen.Message(Resources.WaitingForDataServer);
            _login = new MainLogin();
            // Because this starts at false rather than null, the later null-as-success handling is
            // reached only if a branch below assigns null.
            bool? loggedIn = false; //force using login for now.  Make equal to null for auto connect
            try
            {
                TransparentWindow.ShowTransparentWindow();
                _login.Owner = TransparentWindow.Window;
                _login.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _login.IsVisibleChanged += _Login_IsVisibleChanged;
                _login.ShowInTaskbar = true;

                // Without a confirmed data-server connection, the method shows a message box and
                // then exits the process with code 0.
                if (!IsLoginConnectedToDs(_login))
                {
                    var messageBox = new MessageBoxDlg
                    {
                        Owner = TransparentWindow.Window,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Topmost = true
                    };
                    messageBox.ShowDialog();
                    Environment.Exit(0);
                }

                {
                    bool useWinAuthLogin;
                    // A missing or unparsable setting leaves useWinAuthLogin false, which sends a
                    // permissions-enabled, non-Azure login to the interactive dialog.
                    Boolean.TryParse(TelvidorLoginSettings.LoginUseWinAuthDontShowDlg, out useWinAuthLogin);

                    if (!TelvidorLoginSettings.UsePermissions)
                    {
                        loggedIn = true;
                    }
                    else if (TelvidorBackboneCommon.UseAzureActiveDirectory)
                    {
                        loggedIn = AzureActiveDirectoryGetCredentials(TelvidorBackboneCommon.AzureAdClientId, TelvidorBackboneCommon.AzureAdTenantId);
                        // Only a definite false shows the error. The message is the base text
                        // followed by each collected error, each one preceded by two spaces.
                        if (loggedIn.HasValue && !loggedIn.Value)
                        {
                            string message = Resources.Txt_AzureADCreadentialsVerifiedFailed;

                            if( (AzureAdUserHelpers.Errors != null) && (AzureAdUserHelpers.Errors.Count > 0) )
                            {
                                foreach(string errorText in AzureAdUserHelpers.Errors)
                                {
                                    message = message + "  " + errorText;
                                }
                            }

                            UserNotifications notifier = new UserNotifications();
                            notifier.ShowAMessageBox(message, Resources.Txt_AzureADCreadentialsVerification);
                        }
                    }
                    else if (useWinAuthLogin)
                    {
                        loggedIn = IsLoginSetup(_login);

                    }
                    else
                    {
                        loggedIn = _login.ShowDialog();
                    }

                    MoxieSplashScreen.Message(Resources.ConfirmingAuthentication);
                    // A true result records the login and username with the connection wizard; a
                    // false result skips that and reaches the exit below.
                    if (loggedIn ?? true)
                    {
                        ConnectionWizardManager.SetChanged(true);
                        ConnectionWizardManager.SetUsername(TelvidorLoginSettings.LoginUsername);
                    }

                    if (!(loggedIn ?? false))
                    {
                        Environment.Exit(0);
                    }
                }
            }
            finally
            {
                // This detaches LoginStatusEvent and releases the login window so that later code
                // sees _login as null.
                if (_login != null)
                {
                    _login.LoginStatusEvent -= LoginStatusEvent;
                    _login.Cleanup();
                    _login = null;
                }
                MoxieSplashScreen.Message(Resources.AcquiringAuthorization);
            }
        }

        private static int _counter = 1;

        /// <summary>
        /// The method polls once a second, for up to MaxCounter seconds, for a connected server, a
        /// set permissions value and a Validating response. The caller spins on DoEvents until the
        /// operation completes. It then decides from the login object's current state, not from the
        /// operation's result, and that final test does not include IsPermissionsValueSet.
        /// </summary>
        public static bool IsLoginConnectedToDs(MainLogin login)
        {
            DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            DateTime then = DateTime.UtcNow.AddSeconds(MaxCounter);
                            DateTime now = DateTime.UtcNow;
                            _counter = 1;
                            while (now < then)
                            {
                                if (login.IsDataServerConnected == ConnectStatusNotification.Success
                                    && login.IsPermissionsValueSet &&
                                    login.HadDataServerResponded == ConnectStatusNotification.Validating)
                                {
                                    return true;
                                }

                                if (login.IsDataServerConnected == ConnectStatusNotification.Connecting)
                                {
                                    now = then.AddSeconds(10);
                                }
                                // The sleep blocks the UI thread for one second; the DoEvents call
                                // after it lets queued UI work run between checks.
                                Thread.Sleep(1000);
                                now = DateTime.UtcNow;
                                DoEvents();
                            }

                            return false;
                        }), null);
            while (op.Status != DispatcherOperationStatus.Completed)
            {
                DoEvents(); //process text updates
            }

            return login.IsDataServerConnected == ConnectStatusNotification.Success &&
                   login.HadDataServerResponded == ConnectStatusNotification.Validating;
        }

        /// <summary>
        /// This queues the Azure AD sign-in as a Background operation and pumps the dispatcher
        /// until AzureAdUserHelpers.Completed is true. It reads the result from
        /// AzureAdUserHelpers.Success rather than from the operation. There is no timeout, so the
        /// loop ends only when the helper reports completion.
        /// </summary>
        public static bool AzureActiveDirectoryGetCredentials(string clientId, string tenantId)
        {
            // DevNotes:  This kicks off a web dialog and user goes through their authentication 
            // asynchronously and the app needs to wait for this process to complete.
            DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            Login.AzureAdUserHelpers.LoginAzureAdClient(clientId, tenantId);
                            return Login.AzureAdUserHelpers.Success;
                        }), null);

            while (!AzureAdUserHelpers.Completed)
            {
                DoEvents(); //process text updates
            }

            return AzureAdUserHelpers.Success;
        }

        /// <summary>
        /// This is the Windows-authentication path. While the server reports Success, each 50 ms
        /// pass asks the login window to accept the Windows account, for up to MaxCounter passes. A
        /// Connecting status raises the counter to its limit, so the loop stops after the current
        /// pass. The status checks use the parameter, but the account and credential calls use the
        /// shared _login field.
        /// </summary>
        public static bool IsLoginSetup(MainLogin login)
        {
            DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback(delegate
                        {
                            _counter = 1;
                            while (_counter < MaxCounter)
                            {
                                if (login.IsDataServerConnected == ConnectStatusNotification.Success)
                                {
                                    _login.LoginWindowsAccountOk();
                                }

                                if (login.IsDataServerConnected == ConnectStatusNotification.Connecting)
                                {
                                    _counter = MaxCounter;
                                }

                                Thread.Sleep(50);
                                if (_login.AreCredentialsValid)
                                {
                                    return true;
                                }
                                _counter++;
                                DoEvents();
                            }

                            return false;
                        }), null);
            while (op.Status != DispatcherOperationStatus.Completed)
            {
                DoEvents(); //process text updates
            }

            return _login.AreCredentialsValid;
        }

        private static bool? LoginAzureActiveDirectory()
        {
            return true;
        }

        /// <summary>
        /// This function recenters the login window. Used when the MessageBox is up and down in order to re-center the login window.
        /// </summary>
        private static void _Login_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler detaches itself first, so only the first visibility change moves the
            // window 30 units down and 115 units left.
            _login.IsVisibleChanged -= _Login_IsVisibleChanged;
            _login.Top += 30;
            _login.Left -= 115;
        }


        private delegate void CheckLoginDelegate(bool success);
        /// <summary>
        /// This marshals through Invoke on the current thread's dispatcher. On failure it
        /// re-subscribes itself and shows the dialog again. A dialog result other than true exits
        /// the process, and the finally block always releases _login.
        /// </summary>
        private static void LoginStatusEvent(bool success)
        {
            CheckLoginDelegate d = delegate(bool successInternal)
            {
                try
                {
                    bool? loggedIn = false;

                    _login.LoginStatusEvent -= LoginStatusEvent;

                    if (!successInternal)
                    {
                        _login.LoginStatusEvent += LoginStatusEvent;
                        // if success is false, this means the user tried to login and failed
                        loggedIn = _login.ShowDialog();
                    }
                    else
                    {
                        loggedIn = true;
                    }

                    if (!(loggedIn ?? false))
                    {
                        Environment.Exit(0);
                    }
                    if (loggedIn ?? true)
                    {
                        ConnectionWizardManager.SetChanged(true);
                        ConnectionWizardManager.SetUsername(TelvidorLoginSettings.LoginUsername);
                    }
                }
                finally
                {
                    if (_login != null)
                    {
                        _login.Cleanup();
                        _login = null;
                    }
                }
            };
            Dispatcher.CurrentDispatcher.Invoke(d, new object[] { success });
        }
    }
}
