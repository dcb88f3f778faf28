using System;
using System.Windows;
using System.Windows.Threading;
using Daltemex.Connection;

namespace Daltemex.Studio
{
    /// <summary>
    /// Encapsulation of the connection status notification to the Backbone
    /// </summary>
    public sealed class DataServerStatusNotifier : IDataServerStatusNotifier
    {
        #region Structs, enums
        /// <summary>
        /// This is in seconds.
        /// </summary>
        private const double WaitTime = 2;
        #endregion

        #region Attributes
        private bool _ConnectionState;
        private bool _NotifierStarted;

        private bool _NotifyUserAboutDisconnect;

        private Window _CurrentMessageWindow;
        private ConnectChangeSource _CurrentSource;
        private DispatcherTimer _Timer;

        public bool NotifierStarted
        {
            get { return _NotifierStarted; }
        }

        public bool SuspendNotifications { get; set; }
        #endregion

        /// <summary>
        /// Publicly callable wrapper to start a timer that will notify the 
        /// UI about the status of the dataserver connection after a few
        /// seconds.  This is to allow a situation where the connection is
        /// temporarily lost during a login process or similar task.
        /// </summary>
        /// <param name="source">The data source that connected/disconnected, i.e. Dataserver, SqlServer, FileCache</param>
        /// <param name="connected">State of Connection</param>
        public void DelayedConnectionStateMessage(
            ConnectChangeSource source,
            bool connected)
        {
            if (_Timer != null)
            {
                _Timer.Tick -= TimerTick;
                _Timer.Stop();
            }

            // This form of the DispatcherTimer constructor starts the timer at once. The source
            // and state are read at tick time, so the latest call's values are the ones shown.
            _Timer = new DispatcherTimer(
                TimeSpan.FromSeconds(WaitTime),
                DispatcherPriority.Normal,
                TimerTick,
                Dispatcher.CurrentDispatcher);

            _NotifierStarted = true;

            _CurrentSource = source;
            _ConnectionState = connected;
        }

        /// <summary>
        /// Notifier for connection event
        /// </summary>
        /// <param name="source">The data source that connected/disconnected, i.e. Dataserver, SqlServer, FileCache</param>
        /// <param name="connected">Flag to test connection</param>
        public void UpdateConnectionStateMessage(ConnectChangeSource source, bool connected)
        {
            // Only one message is open at a time. A new status closes the previous one first.
            CloseExistingMessage();

            //The dataserver is special as it carries a user option
            //for the status change dialog; with the option off nothing is shown.
            if (source == ConnectChangeSource.DataServer)
            {
                if (!Profile.Current.ShowConnectionStatusChangeDialog) return;
                if (connected)
                {
                    //Only show that we're connected
                    //if the data server was connected before.
                    if (App.DataServerWasConnected)
                        ShowSourceConnected(source);
                }
                else ShowSourceNotConnected(source);
            }
            else
            {
                //Other sources

                if (connected) ShowSourceConnected(source);
                else ShowSourceNotConnected(source);
            }
        }

        private void CloseExistingMessage()
        {
            //Close old warning when new one comes in.
            if (_CurrentMessageWindow != null)
            {
                _CurrentMessageWindow.Close();
            }

            _CurrentMessageWindow = null;
        }


        /// <summary>
        /// The checkbox means "don't show again", so its value is stored inverted into the profile
        /// option.
        /// </summary>
        private void newWindow_Closed(object sender, System.EventArgs e)
        {
            MessageWindow msgWindow = sender as MessageWindow;

            if (msgWindow != null)
            {
                msgWindow.Closed -= newWindow_Closed;

                //Store the user's choice about the dialog...
                Profile.Current.ShowConnectionStatusChangeDialog = !msgWindow.OptionChecked;
            }
        }

        // The option checkbox is only shown for data server messages.
        private void ShowMessageBox(
            string message,
            string title,
            MessageWindowIcon icon,
            ConnectChangeSource source)
        {
            // The title, text and icon come from the callers in this class. The message is centred
            // on the main window and kept out of the taskbar.
            var newWindow = new MessageWindow();
            newWindow.Title = title;
            newWindow.Message = message;
            newWindow.Owner = App.MainForm;
            newWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            newWindow.ShowInTaskbar = false;
            newWindow.ResizeMode = ResizeMode.NoResize;

            //Only in dataservers messages we allow the user to modify options...
            newWindow._ShowMessage.Visibility = source == ConnectChangeSource.DataServer
                                                    ? Visibility.Visible
                                                    : Visibility.Hidden;
            newWindow.OptionMessage = Properties.Resources.DataServerConnectionStatusWarningOption_Message;
            newWindow.IconType = icon;

            // The window is recorded before it is shown, so CloseExistingMessage can close it even
            // while the show is still queued.
            _CurrentMessageWindow = newWindow;

            newWindow.Closed += newWindow_Closed;
            // The modal loop is deferred to Background priority, so the caller returns before the
            // dialog blocks. Any exceptions from ShowDialog are swallowed.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(arg =>
                {
                    try
                    {
                        newWindow.ShowDialog();
                    }
                    catch (Exception)
                    {
                    }

                    return true;
                }), null);
        }

        private void ShowSourceConnected(ConnectChangeSource source)
        {
            if (SuspendNotifications) return;
            string message = string.Empty;

            switch (source)
            {
                case ConnectChangeSource.DataServer:

                    message = Properties.Resources.DataServerConnected_Message;
                    break;

                case ConnectChangeSource.SqlServer:

                    message = Properties.Resources.SqlServerConnected_Message;
                    break;

                case ConnectChangeSource.FileCache:

                    message = Properties.Resources.FileCacheConnected_Message;
                    break;

                default:

                    message = Properties.Resources.DataServerConnected_Message;
                    break;
            }

            ShowMessageBox(message, Properties.Resources.DataServerConnectionStatus, MessageWindowIcon.Information, source);
        }

        private void ShowSourceNotConnected(ConnectChangeSource source)
        {
            if (SuspendNotifications) return;

            string message = string.Empty;

            switch (source)
            {
                case ConnectChangeSource.DataServer:

                    message = Properties.Resources.DataServerDisconnected_Message;
                    break;

                case ConnectChangeSource.SqlServer:

                    message = Properties.Resources.SqlServerDisconnected_Message;
                    break;

                case ConnectChangeSource.FileCache:

                    message = Properties.Resources.FileCacheDisconnected_Message;
                    break;

                default:

                    message = Properties.Resources.DataServerDisconnected_Message;
                    break;
            }

            // Once set, this is never cleared or read in this class.
            _NotifyUserAboutDisconnect = true;

            ShowMessageBox(message, Properties.Resources.DataServerConnectionStatus, MessageWindowIcon.Warning, source);
        }

        /// <summary>
        /// The handler unhooks and stops the timer, so each delay fires once. Only a lost
        /// connection is reported; a reconnection within the delay shows nothing.
        /// </summary>
        private void TimerTick(object sender, System.EventArgs e)
        {
            //Stop/remove the timer, notify if needed...

            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Tick -= TimerTick;
                timer.Stop();
            }

            _Timer = null;
            _NotifierStarted = false;

            if (!_ConnectionState) ShowSourceNotConnected(_CurrentSource);
        }
    }
}
