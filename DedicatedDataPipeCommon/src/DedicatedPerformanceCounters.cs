/*
 * Registers a single-instance Windows performance counter category for the dedicated data pipe
 * service and exposes its seven counters as static properties for other code to update. Initialize
 * creates the category when it is absent, deletes categories listed as obsolete, and opens
 * writable counter handles, all under one lock. Dispose, under the same lock, closes those handles
 * and deletes the category. Failures are traced and swallowed except OutOfMemoryException, so
 * callers must expect any counter property to be null. The handle list and the _Initialized flag
 * are the state the two entry points share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DedicatedDataPipeCommon
{
    public static class DedicatedPerformanceCounters
    {
        private const string DedicatedDPServerCategory = "Daltemex Moxie DS Dedicated DataPipe Service";
        private const string DedicatedDPServerCategoryHelp = "Performance counters for Dedicated DataPipe Service.";
        private const string ConnectedClientsCountName = "Connected Clients Count";
        private const string ConnectedClientsCountHelp = "The number connected clients.";
        private const string SendMessageQueueCountName = "Send Queue Count";
        private const string SendMessageQueueCountHelp = "The number of messages in waiting to be sent and sending";
        private const string SendFailureCountName = "Send Failure Count";
        private const string SendFailureCountHelp = "Number of messages that were not sent due to transport failures.";
        private const string SendSuccessCountName = "Send Success Count";
        private const string SendSuccessCountHelp = "Number of messages sent.";
        private const string SendSuccessPerSecName = "Send Success/sec";
        private const string SendSuccessPerSecHelp = "Send Success/sec";
        private const string SentBytesName = "Sent Bytes";
        private const string SentBytesHelp = "Number total bytes of the messages sent.";
        private const string SentBytesPerSecName = "Sent Bytes/sec";
        private const string SentBytesPerSecHelp = "NumberOfMessageBytesPerSec.";

        /// <summary>
        /// Every handle opened by CreatePerformanceCounter is kept here so
        /// DisposePerformanceCounters can close it; the list is never cleared.
        /// </summary>
        private static readonly List<PerformanceCounter> _allPerformanceCounters = new List<PerformanceCounter>();

        /// <summary>
        /// Set only after counters have been opened, and it gates Dispose, so a process that never
        /// opened counters does not delete the category.
        /// </summary>
        private static bool _Initialized = false;
        private static readonly object _SyncRoot = new object();

        /// <summary>
        /// Null until SetupPerformanceCounters succeeds for this counter; each property below
        /// follows the same rule.
        /// </summary>
        public static PerformanceCounter ConnectedClientsCount { get; private set; }
        public static PerformanceCounter SendMessageQueueCount { get; private set; }
        public static PerformanceCounter SendFailureCount { get; private set; }
        public static PerformanceCounter SendSuccessCount { get; private set; }
        public static PerformanceCounter SendSuccessPerSec { get; private set; }
        public static PerformanceCounter SentBytes { get; private set; }
        public static PerformanceCounter SentBytesPerSec { get; private set; }

        /// <summary>
        /// A call that has to create the category returns right after creating it, leaving the
        /// counters unopened and _Initialized false. They are opened by a later call that finds the
        /// category already registered. If CreatePerformanceCounterCategory fails before creating
        /// the category, it returns false and setup still proceeds.
        /// </summary>
        public static void Initialize()
        {
            lock (_SyncRoot)
            {
                try
                {
                    if (CreatePerformanceCounterCategory())
                    {
                        return;

                    }
                    SetupPerformanceCounters();

                    _Initialized = true;
                }
                catch (Exception exception)
                {
                    // OutOfMemoryException is rethrown to the caller; every other exception is
                    // traced and swallowed, so Initialize surfaces no other error.
                    if (exception is OutOfMemoryException)
                    {
                        throw;
                    }
                    Trace.TraceError("Error on Initialize dedicated DataPipe performace counters {0}", exception);
                }
            }
        }

        /// <summary>
        /// Handles are closed before the category is deleted. This does nothing when counters were
        /// never opened, including after a first run that only created the category.
        /// </summary>
        public static void Dispose()
        {
            lock (_SyncRoot)
            {
                if (_Initialized)
                {
                    DisposePerformanceCounters();
                    RemoveCategory();
                }
            }
        }

        /// <summary>
        /// Returns true only when this call created the category. Obsolete categories are removed
        /// on every call, whether or not the current one already existed. An exception, including
        /// one from that cleanup after a successful create, is traced and the value reached so far
        /// is returned.
        /// </summary>
        private static bool CreatePerformanceCounterCategory()
        {
            bool newCategoryCreated = false;

            try
            {
                if (!PerformanceCounterCategory.Exists(DedicatedDPServerCategory))
                {
                    var counterCreationData = GetCounterCreationData();
                    PerformanceCounterCategory.Create(DedicatedDPServerCategory, DedicatedDPServerCategoryHelp, PerformanceCounterCategoryType.SingleInstance, counterCreationData);
                    newCategoryCreated = true;
                }

                RemoveAbsoliteCategories();
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Error on creating dedicated DataPipe performace counters {0}", exception);
            }

            return newCategoryCreated;
        }

        /// <summary>
        /// Seven definitions, one per public counter: five NumberOfItems64 raw counts and two
        /// RateOfCountsPerSecond64 counters that show the per-second change of their raw value. For
        /// example, SentBytesPerSec incremented by 3000 over two seconds reads 1500. Names must
        /// match those passed to CreatePerformanceCounter, because handles are opened by name.
        /// </summary>
        private static CounterCreationDataCollection GetCounterCreationData()
        {
            return new CounterCreationDataCollection()
                       {
                           new CounterCreationData(
                               ConnectedClientsCountName, ConnectedClientsCountHelp,
                               PerformanceCounterType.NumberOfItems64),
                           new CounterCreationData(
                               SendMessageQueueCountName, SendMessageQueueCountHelp,
                               PerformanceCounterType.NumberOfItems64),
                           new CounterCreationData(
                               SendFailureCountName, SendFailureCountHelp,
                               PerformanceCounterType.NumberOfItems64),
                           new CounterCreationData(
                               SendSuccessCountName, SendSuccessCountHelp,
                               PerformanceCounterType.NumberOfItems64),
                           new CounterCreationData(
                               SendSuccessPerSecName, SendSuccessPerSecHelp,
                               PerformanceCounterType.RateOfCountsPerSecond64),
                           new CounterCreationData(
                               SentBytesName, SentBytesHelp,
                               PerformanceCounterType.NumberOfItems64),
                           new CounterCreationData(
                               SentBytesPerSecName, SentBytesPerSecHelp,
                               PerformanceCounterType.RateOfCountsPerSecond64),
                       };
        }

        private static void RemoveCategory()
        {
            try
            {
                // The Exists check keeps a missing category from raising an error; other failures
                // are traced.
                if (PerformanceCounterCategory.Exists(DedicatedDPServerCategory))
                {
                    PerformanceCounterCategory.Delete(DedicatedDPServerCategory);
                }
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Error on removing dedicated DataPipe performace counters {0}", exception);
            }
        }

        /// <summary>
        /// Counters are opened in the order listed. If one fails, those before it stay assigned and
        /// those after it stay null. The method still returns normally, so Initialize goes on to
        /// set _Initialized.
        /// </summary>
        private static void SetupPerformanceCounters()
        {
            try
            {
                ConnectedClientsCount = CreatePerformanceCounter(ConnectedClientsCountName);
                SendMessageQueueCount = CreatePerformanceCounter(SendMessageQueueCountName);
                SendFailureCount = CreatePerformanceCounter(SendFailureCountName);
                SendSuccessCount = CreatePerformanceCounter(SendSuccessCountName);
                SendSuccessPerSec = CreatePerformanceCounter(SendSuccessPerSecName);
                SentBytes = CreatePerformanceCounter(SentBytesName);
                SentBytesPerSec = CreatePerformanceCounter(SentBytesPerSecName);
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Error on creating dedicated DataPipe performace counters {0}", exception);
            }
        }

        /// <summary>
        /// Opens a writable handle (readOnly false) and zeroes its raw value, so counts restart
        /// each time the process initializes. The handle joins the shared list before it is
        /// returned. Nulling the local afterwards tells the finally block that ownership has
        /// passed, so only a handle that failed partway, for example on the RawValue write, is
        /// disposed there, and the exception propagates to SetupPerformanceCounters.
        /// </summary>
        private static PerformanceCounter CreatePerformanceCounter(string counterName)
        {
            PerformanceCounter result = null;
            PerformanceCounter performanceCounter = null;
            try
            {
                performanceCounter = new PerformanceCounter(DedicatedDPServerCategory, counterName, false);
                performanceCounter.RawValue = 0;
                _allPerformanceCounters.Add(performanceCounter);
                result = performanceCounter;
                performanceCounter = null;

            }
            finally
            {
                if (performanceCounter != null)
                {
                    performanceCounter.Dispose();
                }
            }
            return result;
        }

        private static void DisposePerformanceCounters()
        {
            // Handles stay in the list after disposal, and the public properties keep referencing
            // the disposed counters.
            foreach(var performanceCounter in _allPerformanceCounters.Where(performanceCounter => performanceCounter != null))
            {
                performanceCounter.Dispose();
            }
        }

        /// <summary>
        /// Category names that are deleted on every Initialize when present on the machine.
        /// </summary>
        private static readonly string[] AbsolitePerformanceCounterCategories = new[]{"Daltemex Moxie DS Dedicated Data Pipe Service"};
        
        /// <summary>
        /// Deletes each listed category that exists; an exception ends the loop and is caught by
        /// CreatePerformanceCounterCategory.
        /// </summary>
        private static void RemoveAbsoliteCategories()
        {
            foreach (var absoliteCategory in AbsolitePerformanceCounterCategories)
            {
                if (PerformanceCounterCategory.Exists(absoliteCategory))
                {
                    PerformanceCounterCategory.Delete(absoliteCategory);
                }
            }
        }
    }
}
