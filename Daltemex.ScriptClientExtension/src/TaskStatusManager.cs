/*
 * Collects a status message per task under a lock and passes the shared status data to a
 * caller-supplied updater, throttled by a 100 ms dispatcher timer. Add and remove calls only
 * change the data, mark it dirty and start the timer. Each tick hands the data to the updater if
 * it is dirty, and otherwise stops the timer.
 */
using System;
using System.Runtime.Remoting;
using System.Windows.Threading;
using Daltemex.Configuration;

namespace Daltemex.ScriptClientExtension
{
    public class TaskStatusManager: ITasksStatusManager
    {
        private object _statusLock = new object();
        private TaskCurrentStatusData _taskCurrentStatusData;
        private Func<TaskCurrentStatusData, string> _statusUpdater;
        /// <summary>
        /// Set by each change and cleared by the tick that reports it, so several changes within
        /// one interval share one updater call.
        /// </summary>
        private bool _needsUpdate;
        private DispatcherTimer _updateTimer;

        public TaskStatusManager(Func<TaskCurrentStatusData,string> statusUpdater)
        {
            _statusUpdater = statusUpdater;
            _taskCurrentStatusData = new TaskCurrentStatusData();
           
            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so
            // the updater runs on that thread.
            _updateTimer = new DispatcherTimer();
            _updateTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _updateTimer.Tick += _updateCurrentStatus_Tick;
        }

        /// <summary>
        /// Example: two adds 30 ms apart give one updater call at the next tick; the tick after
        /// that finds nothing pending and stops the timer.
        /// </summary>
        private void _updateCurrentStatus_Tick(object sender, EventArgs e)
        {
            if (!_needsUpdate)
            {
                _updateTimer.Stop();
                return;
            }

            UpdateCurrentStatusDataItem();

            _needsUpdate = false;
        }

        private void UpdateCurrentStatusDataItem()
        {
            if (_statusUpdater != null)
            {
                _statusUpdater(_taskCurrentStatusData);
            }
        }

        private string DTFormat(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm");
        }

        public void AddTaskStatus(string scriptTaskId, string status)
        {
            lock (_statusLock)
            {                
                _taskCurrentStatusData.UpdateTaskStatus(scriptTaskId,status);
                _needsUpdate = true;

                if (!_updateTimer.IsEnabled)
                {
                    _updateTimer.IsEnabled = true;
                }
            }
        }

        public void RemoveTaskStatus(string scriptTaskId)
        {
            if (!string.IsNullOrEmpty(scriptTaskId))
            {
                lock (_statusLock)
                {
                    if (_taskCurrentStatusData.TaskStatusCollection.ContainsKey(scriptTaskId))
                    {
                        _taskCurrentStatusData.TaskStatusCollection.Remove(scriptTaskId);
                        _needsUpdate = true;

                        if (!_updateTimer.IsEnabled)
                        {
                            _updateTimer.IsEnabled = true;
                        }
                    }
                }
            }
        }
    }
}
