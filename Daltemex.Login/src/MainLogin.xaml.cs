/*
 * Code behind the login window. It starts a backbone connection, and when the connection reports
 * that it is up, it fills the fields from the saved login settings. On OK or Enter it stores the
 * entered values, asks the connection to validate them, and polls the result with a
 * DispatcherTimer. Connection callbacks are marshalled through Dispatcher.Invoke, so window fields
 * are only changed on the UI thread. Polling ends on a valid user, on a received login response,
 * or after MaxTimeOutCounter ticks. The outcome goes to LoginStatusEvent subscribers if there are
 * any; otherwise the window closes with DialogResult true or shows a message box. Cleanup unhooks
 * and disposes the connection and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Backbone.Common;
using Daltemex.BackboneHelper;
using System.Windows.Threading;
using System.Threading;
using Daltemex.Login.Properties;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Login
{
    /// <summary>
    /// Interaction logic for MainLogin.xaml
    /// </summary>
    public partial class MainLogin : Window
    {
        /// <summary>
        /// Ticks before a pending login is given up; at a 100 ms interval this is at least 50
        /// seconds (500 × 100 ms).
        /// </summary>
        private const int MaxTimeOutCounter = 500;
        /// <summary>
        /// Backing field for LoginStatusEvent. When it is null, the tick handler reports the
        /// outcome itself instead of raising the event.
        /// </summary>
        private LoginStatusDelegate _LoginStatusEvent;
        /// <summary>
        /// Created in the constructor and disposed in Cleanup; the timer polls its ValidUser and
        /// ReceivedLoginResponse flags.
        /// </summary>
        TelvidorBackboneConnection _Connection;
        /// <summary>
        /// Set to null once a login outcome has been handled, so any tick that still arrives
        /// returns at once.
        /// </summary>
        private DispatcherTimer _LoginTimer;
        /// <summary>
        /// Ticks counted since the last StartDispatcherTimer, compared against MaxTimeOutCounter.
        /// </summary>
        private int _LoginCounter;

        /// <summary>
        /// Signatures used to run connection callbacks on the window's dispatcher thread.
        /// </summary>
        private delegate void CrossThreadDelegate();
        private delegate void CrossThreadDsConnectDelegate(ConnectStatusNotification args);

        /// <summary>
        /// Delegate for the login window for a successful login.
        /// </summary>
        /// <param name="success"></param>
        public delegate void LoginStatusDelegate(bool success);
        /// <summary>
        /// Event for handling the case when user closes the window with a successful login. Operation class will be calling this event.
        /// </summary>
        public event LoginStatusDelegate LoginStatusEvent
        {
            // Adds without a lock: it combines the handler into a snapshot and publishes the
            // result only if the field still holds that snapshot; otherwise CompareExchange
            // returns the newer list and the loop retries on it.
            add
            {
                LoginStatusDelegate eventList = _LoginStatusEvent;
                LoginStatusDelegate oldEventList;
                do
                {
                    oldEventList = eventList;
                    LoginStatusDelegate newEventList = (LoginStatusDelegate)Delegate.Combine(oldEventList, value);
                    eventList = System.Threading.Interlocked.CompareExchange(ref _LoginStatusEvent, newEventList, oldEventList);
                }
                while (eventList != oldEventList);
            }
            // Same retry loop as add; removing a handler that is not in the list leaves the list
            // unchanged.
            remove
            {
                LoginStatusDelegate eventList = _LoginStatusEvent;
                LoginStatusDelegate oldEventList;
                do
                {
                    oldEventList = eventList;
                    LoginStatusDelegate newEventList = (LoginStatusDelegate)Delegate.Remove(oldEventList, value);
                    eventList = System.Threading.Interlocked.CompareExchange(ref _LoginStatusEvent, newEventList, oldEventList);
                }
                while (eventList != oldEventList);
            }
        }



        /// <summary>
        /// Shortcut to check if valid user credentials have been entered and validated.
        /// </summary>
        public bool AreCredentialsValid
        {
            get
            {
                // False until a connection exists and it has marked the user as validated.
                return _Connection != null && _Connection.ValidUser == true;
            }
        }


        /// <summary>
        /// Shortcut to check if permission has been sent from the Data Server.
        /// </summary>
        public bool IsPermissionsValueSet
        {
            get
            {
                return _Connection != null && _Connection.PermissionHasBeenSet == true;
            }
        }

        /// <summary>
        /// Tells whether DataServer is connected.
        /// </summary>
        public ConnectStatusNotification IsDataServerConnected = ConnectStatusNotification.Unknown;

        /// <summary>
        /// Tells us whether we have any response back from the DataServer.
        /// </summary>
        public ConnectStatusNotification HadDataServerResponded = ConnectStatusNotification.Unknown;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MainLogin()
        {
            // Handlers are attached before Startup, so any notification raised once the connection
            // starts finds them in place.
            _Connection = new TelvidorBackboneConnection();
            InitializeComponent();
            
            _CheckBoxUseWindowAuthentication.Checked += new RoutedEventHandler(_CheckBoxUseWindowAuthentication_Checked);
            _CheckBoxUseWindowAuthentication.Unchecked += new RoutedEventHandler(_CheckBoxUseWindowAuthentication_Unchecked);
            _Connection.ConnectEventHandler += new TelvidorBackboneConnection.OnConnect(_Connection_ConnectEventHandler);
            _Connection.DsConnectEventHandler += new TelvidorBackboneConnection.DsConnectDelegate(_Connection_DsConnectEventHandler);
            _Connection.LoginConnectRepsonseEventHandler += new TelvidorBackboneConnection.LoginConnectRepsonseDelegate(_Connection_LoginConnectRepsonseEventHandler);
            _Connection.Startup();
            _ButtonOk.Click += new RoutedEventHandler(ButtonOk_Click);
            _ButtonCancel.Click += new RoutedEventHandler(ButtonCancel_Click);
            // Enter in the password, domain, username or OK control submits the same way as
            // clicking OK.
            _PasswordBoxPassword.KeyDown += new KeyEventHandler(KeyDownEnterEvent);
            _TextBoxDomain.KeyDown += new KeyEventHandler(KeyDownEnterEvent);
            _TextBoxUsername.KeyDown += new KeyEventHandler(KeyDownEnterEvent);
            _ButtonOk.KeyDown += new KeyEventHandler(KeyDownEnterEvent);
            // Resets the flag so that only differences found by AssignCommonValues in this dialog
            // set it.
            LoginCommon.Changed = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Lets the window be moved by dragging with the left button anywhere on it.
            DragMove();
        }

        private void _CheckBoxUseWindowAuthentication_Unchecked(object sender, RoutedEventArgs e)
        {
            DoAutoLogin();
        }

        private void _CheckBoxUseWindowAuthentication_Checked(object sender, RoutedEventArgs e)
        {
            DoAutoLogin();            
        }

        private void DoAutoLogin()
        {
            // With Windows authentication checked, the three credential fields are disabled and
            // filled with the current Windows domain and user name; unchecking only re-enables
            // them and keeps their text. IsChecked.Value throws if the box is in the indeterminate
            // (null) state.
            _TextBoxDomain.IsEnabled = _TextBoxUsername.IsEnabled = _PasswordBoxPassword.IsEnabled = !_CheckBoxUseWindowAuthentication.IsChecked.Value;

            if (_CheckBoxUseWindowAuthentication.IsChecked.Value == true)
            {
                _TextBoxDomain.Text = System.Environment.UserDomainName;
                _TextBoxUsername.Text = System.Environment.UserName;                
            }
        }
        public void Cleanup()
        {
            // Handlers are removed with new delegate instances; this works because delegates with
            // the same target and method compare equal. The timer is stopped as well, so no later
            // tick polls the disposed connection.
            if (_Connection != null)
            {
                _Connection.ConnectEventHandler -= new TelvidorBackboneConnection.OnConnect(_Connection_ConnectEventHandler);
                _Connection.DsConnectEventHandler -= new TelvidorBackboneConnection.DsConnectDelegate(_Connection_DsConnectEventHandler);
                _Connection.LoginConnectRepsonseEventHandler -= new TelvidorBackboneConnection.LoginConnectRepsonseDelegate(_Connection_LoginConnectRepsonseEventHandler);
                _Connection.Dispose();
            }

            if (_LoginTimer != null)
            {
                _LoginTimer.Stop();
            }
            
        }

        private void _Connection_DsConnectEventHandler(ConnectStatusNotification args)
        {
            CrossThreadDsConnectDelegate crossThreadWork = delegate(ConnectStatusNotification argsInternal)
            {
                this.IsDataServerConnected = argsInternal;
            };

            // Invoke blocks the connection's calling thread until the assignment has run on the UI
            // thread.
            this.Dispatcher.Invoke(crossThreadWork, args);
        }

        private void _Connection_LoginConnectRepsonseEventHandler(ConnectStatusNotification args)
        {
            CrossThreadDsConnectDelegate crossThreadWork = delegate(ConnectStatusNotification argsInternal)
            {
                this.HadDataServerResponded = argsInternal;
            };

            this.Dispatcher.Invoke(crossThreadWork, args);
        }

        private void _Connection_ConnectEventHandler()
        {
            CrossThreadDelegate crossThreadWork = delegate()
            {
                AssignDefaultValues();
            };

            // Each connect notification reloads the fields from the saved settings, overwriting
            // anything typed so far.
            this.Dispatcher.Invoke(crossThreadWork, null);
        }

        private void KeyDownEnterEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                LoginOk();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window as cancelled; this is only valid when the
            // window was opened with ShowDialog.
            this.DialogResult = false;            
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            LoginOk();            
        }

        /// <summary>
        /// Method used for login of windows account.
        /// </summary>
        public void LoginWindowsAccountOk()
        {
            // Validates straight from the saved settings and LoginCommon.Password, without reading
            // the controls or starting the poll timer, so nothing here watches for the result.
            bool dlgFlag;
            // bool.TryParse accepts only "True" or "False" (case-insensitive); any other value,
            // such as "yes" or null, is treated as false.
            if(bool.TryParse(TelvidorLoginSettings.LoginUseWinAuthDontShowDlg, out dlgFlag))
            {
                TelvidorBackboneCommon.UseWindowsLogon = dlgFlag;
            }
            else
            {
                TelvidorBackboneCommon.UseWindowsLogon = false;
            }
            _Connection.Validate(TelvidorLoginSettings.LoginDomain, TelvidorLoginSettings.LoginUsername, LoginCommon.Password, TelvidorLoginSettings.LoginUseWinAuthDontShowDlg);
        }

        private void LoginOk()
        {
            // OK stays disabled until a rejection or a timeout re-enables it, and that happens
            // only when there is no LoginStatusEvent subscriber.
            _ButtonOk.IsEnabled = false;

            bool dlgFlag;
            if (bool.TryParse(TelvidorLoginSettings.LoginUseWinAuthDontShowDlg, out dlgFlag))
            {
                TelvidorBackboneCommon.UseWindowsLogon = dlgFlag;
            }
            else
            {
                TelvidorBackboneCommon.UseWindowsLogon = false;
            }
            
            // The control values are copied into the settings first, so that Validate receives
            // what was just entered.
            AssignCommonValues();
            _Connection.Validate(TelvidorLoginSettings.LoginDomain, TelvidorLoginSettings.LoginUsername, LoginCommon.Password, TelvidorLoginSettings.LoginUseWinAuthDontShowDlg);
            StartDispatcherTimer();
            
        }

        private void StartDispatcherTimer()
        {
            _LoginCounter = 0;
            _LoginTimer = new DispatcherTimer();
            // Poll every 100 ms; together with MaxTimeOutCounter this sets the timeout.
            _LoginTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);            
            _LoginTimer.Tick += new EventHandler(_LoginTimer_Tick);
            _LoginTimer.Start();
        }

        private void _LoginTimer_Tick(object sender, EventArgs e)
        {
            // Guards against ticks that were already queued before an outcome set the timer to
            // null.
            if (_LoginTimer == null)
                return;

            _LoginCounter++;
            
            // Timeout is checked before the result, so on tick 501 the attempt fails even if a
            // response has just arrived.
            if (_LoginCounter > MaxTimeOutCounter)
            {
                _LoginTimer.Stop();
                
                if (_LoginStatusEvent != null)
                {
                    _LoginStatusEvent(false);
                }
                else
                {
                    _ButtonOk.IsEnabled = true;                            
                    MessageBox.Show(Daltemex.Login.Properties.Resources.CouldNotConnectToTheDataServer);
                }

                _LoginTimer = null;
                
                return;
            }    


            // ValidUser is tested before ReceivedLoginResponse, so a response that carries a valid
            // user counts as success.
            if (_Connection.ValidUser)
            {
                _LoginTimer.Stop();

                if (_LoginStatusEvent != null)
                {
                    _LoginStatusEvent(true);                    
                }
                else
                {
                    //We save the result for Backbone.
                    _Connection.PostNewLoginDlgSettings();
                    // The new settings are posted before DialogResult true closes the dialog.
                    DialogResult = true;
                }

                _LoginTimer = null;
            }
            else if (_Connection.ReceivedLoginResponse)
            {
                _LoginTimer.Stop();

                if (_LoginStatusEvent != null)
                {
                    _LoginStatusEvent(false);
                }
                else
                {
                    _ButtonOk.IsEnabled = true;                    
                    MessageBox.Show(Daltemex.Login.Properties.Resources.IncorrectCredentials);
                }

                _LoginTimer = null;
            }

            // This runs on every tick that does not time out and blocks the UI thread for 50 ms
            // each time, slowing input while a login is pending.
            System.Threading.Thread.Sleep(50);
        }

        private void AssignCommonValues()
        {
            // Settings are compared before they are overwritten below. Changed is only ever set to
            // true here, so one difference is enough. The checkbox is compared as bool.ToString(),
            // for example "True"; a saved "true" therefore counts as changed.
            if (TelvidorLoginSettings.LoginUsername != _TextBoxUsername.Text)
            {
                LoginCommon.Changed = true;
            }

            if (TelvidorLoginSettings.LoginDomain != _TextBoxDomain.Text)
            {
                LoginCommon.Changed = true;
            }

            if (TelvidorLoginSettings.LoginUseWinAuthDontShowDlg != _CheckBoxUseWindowAuthentication.IsChecked.Value.ToString())
            {
                LoginCommon.Changed = true;
            }
            
            // The password is handed on through LoginCommon instead of being stored in the
            // settings.
            LoginCommon.Password = _PasswordBoxPassword.Password;

            TelvidorLoginSettings.LoginUsername = _TextBoxUsername.Text;
            TelvidorLoginSettings.LoginDomain = _TextBoxDomain.Text;
            TelvidorLoginSettings.LoginUseWinAuthDontShowDlg = _CheckBoxUseWindowAuthentication.IsChecked.Value.ToString();
        }

        private void DefaultControlFocus()
        {
            _PasswordBoxPassword.Focus();
            // The password is cleared each time the window loads or becomes visible.
            _PasswordBoxPassword.Password = "";            
        }

        public void AssignDefaultValues()
        {
             // Setting IsChecked raises Checked or Unchecked only when the value changes, and
             // those handlers call DoAutoLogin. When the value becomes true, DoAutoLogin replaces
             // the domain and user name just loaded with the current Windows account.
             _TextBoxDomain.Text = TelvidorLoginSettings.LoginDomain;
             _TextBoxUsername.Text = TelvidorLoginSettings.LoginUsername;            

             bool dlgFlag;
             if(bool.TryParse(TelvidorLoginSettings.LoginUseWinAuthDontShowDlg, out dlgFlag))
             {
                 _CheckBoxUseWindowAuthentication.IsChecked = dlgFlag;
             }
             else
             {
                 _CheckBoxUseWindowAuthentication.IsChecked = false;
             }
        }

        private void MainLoginWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the window becomes visible, not when it is hidden.
            if((bool)e.NewValue == true)
            {
                Activate();
                DefaultControlFocus();
            }
        }

        private void MainLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DefaultControlFocus();
        }
    }
}
