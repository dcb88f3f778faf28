/*
 * Watches the main window for user activity and, once the configured idle period passes while the
 * data server is connected, disconnects the local server and shows a modal notice that offers a
 * reconnect. Callers construct it, call BuildMainSourceOfUserActivity to create the detector, then
 * UpdateConnection to subscribe to connection changes and locate the configuration data item. Each
 * serialized configuration value is deserialized and applied by EnsureCurrentConfigurationIsUsed.
 * That method enables the detector and its 2-second polling timer only when the server is
 * connected and the configuration turns detection on. A timeout runs StartUserInteraction, which
 * blocks in ShowDialog until the notice closes and then reapplies the configuration.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Daltemex.Data;
using Daltemex.Studio.Properties;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using Daltemex.Common;

namespace Daltemex.Studio.UserInactivity
{
    internal class StudioInactivityManager
    {
        /// <summary>
        /// ExecuteReconnect loads this into the view model's countdown, and ReconnectCountDownTick
        /// takes one second off per tick, so the outcome is decided after 60 ticks.
        /// </summary>
        private const uint ReconnectTimeoutSeconds = 60;
        
        
        private readonly IDataServerStatusNotifier _statusNotifier;
        /// <summary>
        /// Owner of each notice window; set once in BuildMainSourceOfUserActivity.
        /// </summary>
        private Window _studioMainForm;

        private BackboneDataItem _studioInactivityRuleDataItem;
        private BackboneConnection _connection;

        
        /// <summary>
        /// Null until BuildMainSourceOfUserActivity runs; the check timer is only enabled in
        /// EnsureCurrentConfigurationIsUsed after it confirms this is non-null, so Check is never
        /// reached while it is null.
        /// </summary>
        private UserInactivityDetector _userInactivityDetector;

        /// <summary>
        /// Last configuration that deserialized successfully; stays null until the first valid
        /// value, and a value that fails to deserialize leaves the previous one in place.
        /// </summary>
        private ApplicationInactivityConfiguration _currentInactivityConfiguration;

        /// <summary>
        /// These two fields are non-null only while a notice is open in StartUserInteraction; the
        /// command and timer handlers test them to know whether a notice is showing.
        /// </summary>
        private Window _currentInactivityNotificationWindow;
        private UserInactivityViewModel _currentInactivityNotificationViewModel;

        private readonly RoutedUICommand _reconnect = new RoutedUICommand("Reconnect", "Reconnect", typeof (StudioInactivityManager));
        private readonly DispatcherTimer _reconectTimer = new DispatcherTimer();
        /// <summary>
        /// Background priority lets input and rendering run before the idle check.
        /// </summary>
        private readonly DispatcherTimer _inactivityCheckTimer = new DispatcherTimer(DispatcherPriority.Background);

        public StudioInactivityManager(IDataServerStatusNotifier statusNotifier)
        {
            if (statusNotifier == null) throw new ArgumentNullException("statusNotifier");
            
            // The detector does not time itself, so this poll drives Check; a timeout is noticed
            // up to about 2 seconds late.
            _inactivityCheckTimer.Interval = TimeSpan.FromSeconds(2);
            _inactivityCheckTimer.Tick += OnInactivityCheckTimerTick;
            _statusNotifier = statusNotifier;
        }

        public void BuildMainSourceOfUserActivity(Window studioMainForm)
        {
            if (studioMainForm == null) throw new ArgumentNullException("studioMainForm");
            // A second call is ignored, so only one detector ever subscribes to the window.
            if (_userInactivityDetector != null) return;

            _studioMainForm = studioMainForm;

            var userInActivitySourceBases =
                new List<UserActivitySourceBase>()
                {
                   new UserWindowActivitySource(studioMainForm, "main studio window"),
                };

            _userInactivityDetector = new UserInactivityDetector(userInActivitySourceBases.ToArray());
            _userInactivityDetector.InactivityTimeout += _userInactivityDetector_InactivityTimeout;

            // Default of 15 minutes until configuration arrives; the detector starts disabled, so
            // nothing fires until EnsureCurrentConfigurationIsUsed enables it.
            _userInactivityDetector.UpdateTimeout(15);
        }
 
        /// <summary>
        /// Restarts the idle stopwatch so a download counts as activity; does nothing before the
        /// detector exists.
        /// </summary>
        public void ModuleDownloadInProgress()
        {
            if(_userInactivityDetector != null)
                _userInactivityDetector.Reset();
        }

        public void UpdateConnection(BackboneConnection connection)
        {

            // Only the first non-null connection is taken, so the connection-changed handler is
            // subscribed once and later calls are ignored.
            if (_connection == null && connection != null)
            {
                _connection = connection;
                _connection.LocalServer.IsDataServerConnectedChanged += LocalServer_IsDataServerConnectedChanged;
                EnsureInactivityConfigurationSource();

            }

        }
        
        private void OnInactivityCheckTimerTick(object sender, EventArgs e)
        {
            CheckHasInactivityTimeOutOccured();
        }
   
        private void CheckHasInactivityTimeOutOccured()
        {
            _userInactivityDetector.Check();
        }

        private void StartUserInteraction()
        {
            // Polling stops before the disconnect so no further Check runs while the notice is up.
            _inactivityCheckTimer.IsEnabled = false;
            _statusNotifier.SuspendNotifications = true;
            _connection.LocalServer.DisconnectOnUserInactivity();

            // The newline argument is {0}, so the output is part 1, a newline, then part 2.
            var message = string.Format("{1}{0}{2}", Environment.NewLine,Resources.InactivityDisconnected1, Resources.InactivityDisconnected2);

            var inactivityVM =
                new UserInactivityViewModel()
                {
                    Message = message,
                    CanReconnect = true,
                    CloseCommand = ApplicationCommands.Close,
                    ReconnectCommand = _reconnect,
                };

            var inactivityWindow = new UserInactivityWindow();

            inactivityWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, ExecuteClose,CanExecuteClose));
            inactivityWindow.CommandBindings.Add(new CommandBinding(_reconnect, ExecuteReconnect, CanExecuteReconnect));

            _currentInactivityNotificationWindow = inactivityWindow;
            _currentInactivityNotificationViewModel = inactivityVM;

            inactivityWindow.Owner = _studioMainForm;
            inactivityWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            inactivityWindow.ShowInTaskbar = false;
            inactivityWindow.DataContext = inactivityVM;

            // Blocks until the notice closes through ExecuteClose, a successful countdown, or the
            // connection-changed handler; the reconnect command and timer ticks run inside this
            // nested message loop.
            inactivityWindow.ShowDialog();

            _statusNotifier.SuspendNotifications = false;
            inactivityWindow.DataContext = null;

            // Stops the countdown and clears the fields so the handlers treat the notice as gone,
            // then reapplies the configuration, which keeps detection off if the server is still
            // disconnected.
            _reconectTimer.Tick -= ReconnectCountDownTick;
            _reconectTimer.IsEnabled = false;

            _currentInactivityNotificationViewModel = null;
            _currentInactivityNotificationWindow = null;

            EnsureCurrentConfigurationIsUsed();
        }

        private void ReconnectCountDownTick(object sender, EventArgs e)
        {
            if (_currentInactivityNotificationWindow == null || 
                _currentInactivityNotificationViewModel == null)
                return;

            // Whole seconds are subtracted from a whole-second start, so 60 reaches exactly zero
            // after 60 ticks and the equality test below matches.
            _currentInactivityNotificationViewModel.CountDown = TimeSpan.FromSeconds(_currentInactivityNotificationViewModel.CountDown.TotalSeconds - 1);
            _currentInactivityNotificationViewModel.Message = string.Format(Resources.InactivityAttemptReconnect, _currentInactivityNotificationViewModel.CountDown.TotalSeconds);

            _statusNotifier.SuspendNotifications = false;

            if (_currentInactivityNotificationViewModel.CountDown == TimeSpan.Zero)
            {
                _reconectTimer.Stop();

                _currentInactivityNotificationViewModel.ReconnectVisibility = Visibility.Hidden;
                _currentInactivityNotificationViewModel.OKVisibility = Visibility.Visible;
                _currentInactivityNotificationViewModel.CanClose = true;

                // Makes WPF re-query CanExecuteClose now that CanClose is true, so the close
                // command becomes available at once.
                CommandManager.InvalidateRequerySuggested();

                // If still disconnected, the notice stays open with the failure message and only
                // closing remains; otherwise it closes itself.
                if (!_connection.LocalServer.IsDataServerConnected)
                {
                    var messagePart1 = Resources.InactivityUnableToReconnect1;
                    var messagePart2 = Resources.InactivityUnableToReconnect2;

                    var message = string.Format("{1}{0}{2}", Environment.NewLine, messagePart1, messagePart2);
                    
                    _currentInactivityNotificationViewModel.Message = message;
                    return;
                }
                _currentInactivityNotificationWindow.Close();
            }
        }

        /// <summary>
        /// With no notice open, CanExecute keeps its default value.
        /// </summary>
        private void CanExecuteReconnect(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_currentInactivityNotificationWindow == null ||
                _currentInactivityNotificationViewModel == null)
                return;

            e.CanExecute = _currentInactivityNotificationViewModel.CanReconnect;
        }

        /// <summary>
        /// Sets CanReconnect to false, which CanExecuteReconnect reports, so reconnect runs at most
        /// once per notice and adds only one Tick subscription.
        /// </summary>
        private void ExecuteReconnect(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentInactivityNotificationWindow == null ||
                _currentInactivityNotificationViewModel == null)
                return;

            _currentInactivityNotificationViewModel.Message = string.Format(Resources.InactivityAttemptReconnect, ReconnectTimeoutSeconds);
            _currentInactivityNotificationViewModel.CountDown = TimeSpan.FromSeconds(ReconnectTimeoutSeconds);
            _currentInactivityNotificationViewModel.CanReconnect = false;

            _connection.LocalServer.ReconnectAfterUserInactivity();

            _reconectTimer.Tick += ReconnectCountDownTick;
            _reconectTimer.Interval = TimeSpan.FromSeconds(1);
            _reconectTimer.IsEnabled = true;
        }

        /// <summary>
        /// Enabled only when the view model's CanClose is true; ReconnectCountDownTick sets it when
        /// the countdown reaches zero.
        /// </summary>
        private void CanExecuteClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentInactivityNotificationViewModel != null && _currentInactivityNotificationViewModel.CanClose;
        }

        /// <summary>
        /// Closing ends ShowDialog in StartUserInteraction, which also detaches the tick handler; a
        /// second removal of the same handler does nothing.
        /// </summary>
        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            _currentInactivityNotificationWindow.Close();
            _reconectTimer.Tick -= ReconnectCountDownTick;
            _reconectTimer.IsEnabled = false;
        }

        /// <summary>
        /// Example: connected, UseAppInactivityConfig true, 10 minutes, so the timeout becomes 10,
        /// Enable restarts the idle stopwatch, and polling resumes every 2 seconds; any other state
        /// disables both.
        /// </summary>
        private void EnsureCurrentConfigurationIsUsed()
        {
            if (_currentInactivityConfiguration == null || _userInactivityDetector == null) return;

            _userInactivityDetector.UpdateTimeout(_currentInactivityConfiguration.InactivityDurationInMinutes);

            if (_connection.LocalServer.IsDataServerConnected && _currentInactivityConfiguration.UseAppInactivityConfig)
            {
                _userInactivityDetector.Enable();
                _inactivityCheckTimer.IsEnabled = true;
            }
            else
            {
                _userInactivityDetector.Disable();
                _inactivityCheckTimer.IsEnabled = false;
            }
        }

        private void EnsureInactivityConfigurationSource()
        {
            if (_connection == null) return;

            ResolveAndInitializeStudioInactivityRule();
        }

        /// <summary>
        /// One-shot: unsubscribes before acting, so a later resolution does not apply the item
        /// twice.
        /// </summary>
        private void StudioInactivityRulePointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var resolvedPointer = sender as BackboneDataPointer;

            if (resolvedPointer == null) return;

            resolvedPointer.PointerResolved -= StudioInactivityRulePointerResolved;

            if (resolvedPointer.IsValid)
                StudioInactivityStorageItemAvailable(resolvedPointer);
            else
                Trace.TraceError("Could not get inactivity configuration." +
                                   "Pointer to data item was not valid");
        }
        
        private void ResolveAndInitializeStudioInactivityRule()
        {
            var pointer = "||System|Global Defaults|AppInactivityConfig";

            var pointerToStudioInactivityRule = _connection.ResolvePointer(pointer);

            // A pointer that is already valid is used immediately; otherwise the item is taken up
            // when PointerResolved fires.
            if (pointerToStudioInactivityRule == null) return;

            if (pointerToStudioInactivityRule.IsValid)
            {
                StudioInactivityStorageItemAvailable(pointerToStudioInactivityRule);
                return;
            }

            pointerToStudioInactivityRule.PointerResolved += StudioInactivityRulePointerResolved;
        }

        private void StudioInactivityRuleDataItem_ValueChanged(object sender, EventArgs e)
        {
           UpdateCurrentConfiguration();
        }

        private void StudioInactivityStorageItemAvailable(BackboneDataPointer pointer)
        {
            _studioInactivityRuleDataItem = _connection[pointer] as BackboneDataItem;

            if (_studioInactivityRuleDataItem == null) return;

            // Subscribing keeps the configuration current whenever the stored value changes.
            _studioInactivityRuleDataItem.ValueChanged += StudioInactivityRuleDataItem_ValueChanged;

            UpdateCurrentConfiguration();
        }

        /// <summary>
        /// A missing item, a non-string value, or a failed deserialize all return early and leave
        /// the current configuration untouched.
        /// </summary>
        private void UpdateCurrentConfiguration()
        { 
            if (_studioInactivityRuleDataItem == null) return;

            var serializedConfiguration = _studioInactivityRuleDataItem.Value as string;

            if (serializedConfiguration == null) return;
           
            var currentConfig = ApplicationInactivityConfiguration.Deserialize(serializedConfiguration);
            if (currentConfig == null) return;
            
            _currentInactivityConfiguration = currentConfig;
            EnsureCurrentConfigurationIsUsed();
        }


        void _userInactivityDetector_InactivityTimeout(object sender, EventArgs e)
        {
            StartUserInteraction();
        }

        /// <summary>
        /// A reconnection while the notice is open closes it and ends ShowDialog; the configuration
        /// is then reapplied so detection follows the new connection state.
        /// </summary>
        private void LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            if (_currentInactivityNotificationWindow != null && _connection.LocalServer.IsDataServerConnected)
            {
                _currentInactivityNotificationWindow.Close();
            }
            EnsureCurrentConfigurationIsUsed();
        }
    }
}
