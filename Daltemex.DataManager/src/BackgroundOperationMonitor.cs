/*
 * Tracks background operations by Guid and forwards each one's step text to a status-bar callback.
 * RegisterOperation stores a progress holder and subscribes to its PropertyChanged event. Whenever
 * the holder reports a StepInfo or Progress change, its current StepInfo string is passed to the
 * callback given at construction. UnregisterOperation and Close remove those subscriptions, and
 * Close also drops the callback so that late events no longer reach the status bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.DataManager
{
    public class BackgroundOperationMonitor
    {
        /// <summary>
        /// Keyed by operation Guid. Only non-null holders are added, and each stored holder has
        /// exactly one PropertyChanged subscription from this monitor.
        /// </summary>
        private readonly Dictionary<Guid, IProgressOperationStepAndStage> _pendingOperations =
            new Dictionary<Guid, IProgressOperationStepAndStage>();

        private Action<string> _updateStatusBar;

        public BackgroundOperationMonitor(Action<string> updateStatusBar)
        {
            if (updateStatusBar == null)
            {
                throw new ArgumentNullException("updateStatusBar");
            }

            _updateStatusBar = updateStatusBar;
        }

        public bool HasOperationInProgress()
        {
            return _pendingOperations.Count > 0;
        }

        public IProgressOperationStepAndStage GetOperationInProgress()
        {
            // Returns null when nothing is registered. With several operations registered, which
            // one comes back depends on the dictionary's enumeration order.
            return _pendingOperations.Values.FirstOrDefault();
        }

        public void Close()
        {
            // Cleared before unwiring so that an event raised during teardown finds a null
            // callback and is dropped by notifier_PropertyChanged.
            _updateStatusBar = null;
            foreach (var notifier in _pendingOperations.Values)
            {
                UnwireNotifications(notifier);
            }
            _pendingOperations.Clear();
        }

        public void RegisterOperation(IProgressOperationStepAndStage progressHolder, Guid operationId)
        {
            if (progressHolder != null)
            {
                IProgressOperationStepAndStage operationMap = null;
                // A Guid that is already registered is ignored, so the first holder stays and no
                // second subscription is made.
                if (!_pendingOperations.TryGetValue(operationId, out operationMap) || (operationMap == null))
                {
                    _pendingOperations.Add(operationId, progressHolder);
                    WireNotifications(progressHolder);
                }
            }
        }

        public void UnregisterOperation(Guid operationId)
        {
            IProgressOperationStepAndStage notifier = null;

            if (_pendingOperations.TryGetValue(operationId, out notifier) && (notifier != null))
            {
                UnwireNotifications(notifier);
                _pendingOperations.Remove(operationId);
            }
        }

        private void WireNotifications(IProgressOperationStepAndStage notifier)
        {
            if (notifier != null)
            {
                notifier.PropertyChanged += notifier_PropertyChanged;
            }
        }

        private void UnwireNotifications(IProgressOperationStepAndStage notifier)
        {
            if (notifier != null)
            {
                notifier.PropertyChanged -= notifier_PropertyChanged;
            }
        }


        private void notifier_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var operation = sender as IProgressOperationStepAndStage;

            // Progress changes also push StepInfo, so the status-bar text is refreshed on every
            // progress tick even when the step text itself has not changed.
            if (((e.PropertyName == "StepInfo") || (e.PropertyName == "Progress")) &&
                (operation != null) && (_updateStatusBar != null))
            {
                var tooltipText = operation.StepInfo;
                _updateStatusBar(tooltipText);
            }
        }
    }
}
