/*
 * Measures idle time with a stopwatch that activity from any source restarts, and raises
 * InactivityTimeout when elapsed time reaches the configured minutes. It does not time itself: a
 * caller must call Check periodically, and Check does nothing until Enable runs. On timeout it
 * disables itself before raising the event, so the event fires once per Enable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Daltemex.Studio.UserInactivity
{
    internal sealed class UserInactivityDetector
    {

        private event EventHandler _inactivityTimeout;
        
        public event EventHandler InactivityTimeout
        {
            add { _inactivityTimeout += value; }
            remove { _inactivityTimeout -= value; }
        }

        public bool IsEnabled { get; private set; }

        private readonly Stopwatch _inactivityStopWatch = new Stopwatch();

        private uint _inactivityTimeoutInMinutes;

        public UserInactivityDetector(IEnumerable<UserActivitySourceBase> sources)
        {
            if (sources == null) throw new ArgumentNullException("sources");

            // Null sources are skipped; the subscriptions are never removed.
            foreach (var userActivitySourceBase in sources.Where(userActivitySourceBase => userActivitySourceBase != null))
            {
                userActivitySourceBase.UserActivityRecorded += userActivitySourceBase_UserActivityRecorded;
            }

        }

        public void Enable()
        {
            IsEnabled = true;
            ResetInactivityTime(); 
        }

        public void Disable()
        {
            IsEnabled = false;
            _inactivityStopWatch.Reset();
        }

        public void Reset()
        {
            ResetInactivityTime();
        }
        
        public void UpdateTimeout(uint minutes)
        {
            _inactivityTimeoutInMinutes = minutes;
        }

        public void Check()
        {
            CheckHasInactivityTimeOutOccured();
        }

        private void CheckHasInactivityTimeOutOccured()
        {
            // A timeout of 0 minutes fires at the first Check after Enable.
            if (IsEnabled && _inactivityStopWatch.Elapsed >= TimeSpan.FromMinutes(_inactivityTimeoutInMinutes))
            {
                // Disabling first means a handler that calls Enable again is not undone
                // afterwards.
                Disable();
                RaiseEvent();
            }
        }
        
        private void ResetInactivityTime()
        {
            _inactivityStopWatch.Restart();
        }

        private void RaiseEvent()
        {
            EventHandler handler = _inactivityTimeout;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region Event handlers

        /// <summary>
        /// Activity while disabled restarts the stopwatch, but Check still requires IsEnabled, and
        /// Enable restarts it anyway.
        /// </summary>
        void userActivitySourceBase_UserActivityRecorded(object sender, EventArgs e)
        {
            Trace.TraceInformation("User activity detected on source: {0}", sender as UserActivitySourceBase);
            ResetInactivityTime();
        }

        #endregion

    }
}
