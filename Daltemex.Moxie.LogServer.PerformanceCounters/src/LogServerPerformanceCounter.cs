/*
 * Keeps the log server's performance counters in memory in six categories and hands them out as
 * XML text or, one value at a time, over a named pipe. Producers call IncreasePerformanceCounter,
 * which builds the categories on first use, routes the counter to its category, adds the amount
 * and marks the counter as changed. GetPerformanceCounterDataAsString later serializes either
 * every counter or the marked ones, and clears the marks only when serialization succeeds. Both
 * methods share the counters, the change marks and the serializer, and take one lock around that
 * state. A named-pipe server can be attached at any time, and until one is attached and has a
 * connected client the monitor methods send nothing.
 */
namespace Daltemex.Moxie.LogServer.PerformanceCounters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Daltemex.Moxie.Serialization;
    using Daltemex.Moxie.NamedPipes;
    using Daltemex.Moxie.PerformanceCounters;
    using Daltemex.Moxie.PerformanceCounters.InMemory;
    using Daltemex.Moxie.PerformanceCounters.Snapshotting;
    using Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization;

    /// <summary>
    /// Common performance counter object for the log processor services.
    /// </summary>
    public static class LogServerPerformanceCounter
    {
        #region Fields

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _ContainerCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.Containers.ToString());

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _DatabaseCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.Database.ToString());

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _LogsCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.Logs.ToString());

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _RecordProcessingCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.LogProcessing.ToString());

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _StatusCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.Status.ToString());

        /// <summary>
        /// Define category and associated counters here
        /// </summary>
        private static IPerformanceCounterCategory _StatusRequestCategory = new InMemoryPerformanceCounterCategory(PerfCategoryName.StatusRequest.ToString());

        /// <summary>
        /// boolean set to true if perfc ounters are defined
        /// </summary>
        private static bool _IsDefined = false;
        
        /// <summary>
        /// Boolean set to true if perf counters have been modified
        /// </summary>
        private static bool _Modified = false;

        /// <summary>
        /// Performance counters manager instance
        /// </summary>
        private static InMemoryPerformanceManager _PerformanceCountersManager = new InMemoryPerformanceManager();

        /// <summary>
        /// Serializer service for serialization methods
        /// </summary>
        private static ISerializerService _SerializerService = new SerializerService();

        /// <summary>
        /// Dictionary containing the counters that have been modified
        /// </summary>
        private static Dictionary<string, bool> _ModifiedPerfCounters = new Dictionary<string, bool>();

        /// <summary>
        /// A thread safe synchronization object that all locks must use
        /// </summary>
        private static object _SyncRootObject = new object();

        /// <summary>
        /// Associated named pipes server object, referenced from logprocessor
        /// </summary>
        private static NamedPipesServer _NamedPipesServer;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Convert a dictionary to a string
        /// </summary>
        /// <param name="dic">The dic.</param>
        /// <returns></returns>
        public static string DictionaryToString(Dictionary<int, string> dic)
        {
            // A null dictionary gives an empty string, the same result as an empty one. Otherwise
            // each entry is written as key|value, and the entries are joined by commas in the
            // dictionary's enumeration order. For {1:"a", 2:"b"} the result is 1|a,2|b. The method
            // reads none of the class's counter state and takes no lock.
            if (dic != null)
            {
                StringBuilder sb = new StringBuilder();

                // The order of the pairs is whatever order the dictionary enumerates in, so
                // callers should not rely on keys coming out sorted.
                foreach (KeyValuePair<int, string> k in dic)
                {
                    // Every pair, including the last, is followed by a comma, which is why the
                    // finished text is trimmed below.
                    sb.Append(k.Key).Append("|").Append(k.Value).Append(',');
                }

                // TrimEnd removes every trailing comma, so a comma that ends the last value is
                // removed too. For {3:"x,"} the builder holds 3|x,, and the result is 3|x.
                return sb.ToString().TrimEnd(',');
            }

            // Reached only when dic is null.
            return string.Empty;
        }

        /// <summary>
        /// Get the counter data as a dataset for status serialization
        /// request from log processor
        /// </summary>
        /// <param name="force">True if the data is returned forcibly if the perfcounters are empty.</param>
        /// <param name="modifiedCounters">True only if the modified counters are what we want</param>
        /// <returns>String of counter and value seperated by |</returns>
        public static string GetPerformanceCounterDataAsString(bool force, bool modifiedCounters)
        {
            // Setup, the snapshot and the clearing of the change marks run as one step under the
            // same lock that IncreasePerformanceCounter takes. Without it an increment could land
            // between the snapshot and the reset, and its mark would then be cleared although its
            // new value was never sent.
            lock (_SyncRootObject)
            {
                // Setup must run before any snapshot so that the six categories exist in the
                // manager. After the first call it returns at once, and it relies on the caller
                // holding this lock.
                SetupPerformanceCounters();

                //if a request form the status request process is made and our perf counters have actually changed
                //serialize out the counters and write them to the pipe
                if (force || _Modified)
                {
                    // This point is reached only if force is set or some counter was increased
                    // since the last successful serialization. The shared service is replaced on
                    // every call that gets here by one holding these five XML serializers. The
                    // parameterless instance made with the field is read nowhere else, so it stays
                    // in place only until the first serialization.
                    ISerializer[] serializers = new ISerializer[]
                    {
                        new PerformanceCounterSnapshotXmlSerializer(),
                        new PerformanceCounterSnapshotCollectionXmlSerializer(),
                        new PerformanceCounterCategorySnapshotXmlSerializer(),
                        new PerformanceCounterCategorySnapshotCollectionXmlSerializer(),
                        new PerformanceSnapshotXmlSerializer()
                    };

                    _SerializerService = new SerializerService(serializers);
                    // With modifiedCounters set and force clear, only the names held in the change
                    // dictionary are snapshotted. Names are never removed from that dictionary,
                    // only flagged false, so this covers every counter increased since startup and
                    // not just those increased since the last call. For example, if
                    // ContainerReceived was increased before the last successful call and
                    // LogCorrupt after it, both names are passed. Setting force always takes a
                    // full snapshot, whatever modifiedCounters says.
                    IPerformanceSnapshot snapshot =
                        modifiedCounters && !force ?
                        _PerformanceCountersManager.GetSnapshot(_ModifiedPerfCounters.Keys.ToArray()) :
                        _PerformanceCountersManager.GetSnapshot();
                    System.Xml.Linq.XElement element;
                    string[] validationErrors;

                    // The validation errors are not read. A failed serialization reaches the
                    // caller only as an empty string, which looks the same as having nothing to
                    // send.
                    bool result =
                        _SerializerService.TrySerializeToXElement(snapshot, out element, out validationErrors);

                    // On failure the global flag and the per-counter marks stay set, so the next
                    // call without force tries again with the same data plus anything added since.
                    if (result)
                    {
                        // The marks are cleared only here, after the XML has been produced. The
                        // entries stay in the dictionary with the value false, so later
                        // modified-only snapshots still include those names.
                        _Modified = false;
                        // The loop walks a copy of the keys, so it can write through the indexer
                        // without enumerating the collection that it changes.
                        foreach (string counter in _ModifiedPerfCounters.Keys.ToArray())
                        {
                            if (_ModifiedPerfCounters[counter])
                            {
                                _ModifiedPerfCounters[counter] = false;
                            }
                        }

                        // Returns the snapshot's XML as text, and this is the only path that
                        // returns something other than an empty string.
                        return element.ToString();
                    }
                }

                // Reached when force is clear and nothing was increased since the last successful
                // serialization, or when serialization failed.
                return string.Empty;
            }
        }

        /// <summary>
        /// Increase a performance counter by the given amount.
        /// </summary>
        /// <param name="name">The name of the counter</param>
        /// <param name="value">The amount to inrease the current value by.</param>
        public static void IncreasePerformanceCounter(PerfCounterName name, long value)
        {
            // Takes the same lock as GetPerformanceCounterDataAsString, so an increment and its
            // change mark are never split by a snapshot running at the same time.
            lock (_SyncRootObject)
            {
                // The first increment of the process may be what builds the categories, so setup
                // must come before any counter is looked up.
                SetupPerformanceCounters();

                // The enum member's name is the counter key. SetupPerformanceCounters registers
                // each counter under the same text, so a new enum member must be added to this
                // switch and to setup under the same category, or the lookup below is made against
                // a category that lacks that name.
                string counterName = name.ToString();

                // Each case list names the same counters that setup adds to that category, one for
                // one. The target category decides which snapshot group the counter appears under.
                switch (name)
                {
                    // The three Logs counters, matching the three that setup adds to the Logs
                    // category.
                    case PerfCounterName.LogUnpacked:
                    case PerfCounterName.LogCorrupt:
                    case PerfCounterName.FilesConverted:
                        _LogsCategory.Counters[counterName].IncrementBy(value);
                        break;
                    // The ten Containers counters, matching the ten that setup adds to the
                    // Containers category.
                    case PerfCounterName.ContainerReceived:
                    case PerfCounterName.ContainerProcessed:
                    case PerfCounterName.ContainerCorrupt:
                    case PerfCounterName.ContainerUnpackagingTime: //the time it took to unpackage: difference between packaging time and unpackaging time
                    case PerfCounterName.ContainerIOException:
                    case PerfCounterName.ContainerUnpackageEvents:
                    case PerfCounterName.ContainersConverted:
                    case PerfCounterName.MscuDecompressErrorsPerSec:
                    case PerfCounterName.MscuDecompressFilesErrorsPerSec:
                    case PerfCounterName.NumberOfUploadedContainers:
                        _ContainerCategory.Counters[counterName].IncrementBy(value);
                        break;

                    // The Database case list gathers three groups that setup also adds to
                    // Database: the connection and status counters here, then the processing and
                    // retry counters below.
                    case PerfCounterName.DatabaseConnectionStage1Success:
                    case PerfCounterName.DatabaseConnectionStage1Failure:
                    case PerfCounterName.DatabaseConnectionStatusSuccess:
                    case PerfCounterName.DatabaseConnectionStatusFailure:
                    case PerfCounterName.DatabaseStatusTransactionDeadlock:
                    case PerfCounterName.DatabaseStatusTransactionDeadlockRetry:
                    case PerfCounterName.DatabaseStatusTransactionDeadlockCancel:
                    case PerfCounterName.DatabaseConnectionFailed:
                    case PerfCounterName.NumberOfSuccessfulConnectionsToMSSQLServer:
                    case PerfCounterName.NumberOfFailedConnectionsToMSSQLServer:
                    case PerfCounterName.TimeToBulkCopyInTicks:
                    case PerfCounterName.SendStatusDatabaseConnectSucceeded:
                    case PerfCounterName.SendStatusDatabaseConnectFailed:
                    case PerfCounterName.SendStatusDatabaseDeadlock:
                    case PerfCounterName.SendStatusDatabaseDeadlockFailure:
                    case PerfCounterName.SendStatusDatabaseDeadlockRetry:
                    case PerfCounterName.StatusInsertionFails:

                    // The processing counters share the Database category with the connection
                    // counters above instead of having a category of their own.
                    case PerfCounterName.DatabaseProcessingCycles:
                    case PerfCounterName.DatabaseRecordsToProcess:
                    case PerfCounterName.DatabaseLogsSuccessful:
                    case PerfCounterName.DatabaseLogsFailed:
                    case PerfCounterName.DatabaseProcessingTime:

                    // The retry counters mirror the five processing counters above, and they are
                    // added to the same Database category.
                    case PerfCounterName.DatabaseProcessingCyclesRetry:
                    case PerfCounterName.DatabaseRecordsToProcessRetry:
                    case PerfCounterName.DatabaseLogsSuccessfulRetry:
                    case PerfCounterName.DatabaseLogsFailedRetry:
                    case PerfCounterName.DatabaseProcessingTimeRetry:

                        _DatabaseCategory.Counters[counterName].IncrementBy(value);
                        break;

                    // These counters belong to the LogProcessing category, which the class holds
                    // in _RecordProcessingCategory. Setup adds exactly these names there.
                    case PerfCounterName.LogProcessingHashTime:
                    case PerfCounterName.LogProcessingHashesComputed:
                    case PerfCounterName.LogProcessingFileReadSuccess:
                    case PerfCounterName.LogProcessingFileReadFail:
                    case PerfCounterName.LogProcessingFileReadTime:
                    case PerfCounterName.LogProcessingFileReadContentsTime: //containerunpackaging time
                    case PerfCounterName.LogProcessingFileParseXmlTime: //describingtime
                    case PerfCounterName.LogProcessingFileDeserializeTime: //deserializationtime
                    case PerfCounterName.LogProcessingGetStatusRecordsTime:
                    case PerfCounterName.LogProcessingWriteLogsTime:
                    case PerfCounterName.LogProcessingCleanupTime:
                    case PerfCounterName.LogProcessingFlatteningTime:
                    case PerfCounterName.LogProcessingFlattenedLogs:
                    case PerfCounterName.LogProcessingDataTableGenerationTime:
                    case PerfCounterName.LogProcessingDataTableRecords:
                    case PerfCounterName.LogProcessingDatabaseBulkInsertTime:
                    case PerfCounterName.LogProcessingDatabaseSerialInsertTime:
                    case PerfCounterName.Hashes:
                    case PerfCounterName.TicksHashing:
                    case PerfCounterName.SerialFlatContentLogFactory_TotalTicksToFlattenLogs:
                    case PerfCounterName.SerialFlatContentLogFactory_TotalNumberOfContentLogsFlattened:
                    case PerfCounterName.FlatContentLogDataTableFactory_TotalTicksToCreateDataTable:
                    case PerfCounterName.FlatContentLogDataTableFactory_TotalNumberOfContentLogsConvertedToData:
                    case PerfCounterName.LogServerXmlFileLoadTotalTime:
                    case PerfCounterName.LogServerXmlDeserializationTotalTime:
                    case PerfCounterName.LogServerLogFileReaderTotalTime:
                    case PerfCounterName.LogSvrReconcileContentLogXMLParseTime:
                    case PerfCounterName.LogSvrReconcileContentLogExtractFieldsTime:
                    case PerfCounterName.LogSvrReconcileContentLogTime:
                        _RecordProcessingCategory.Counters[counterName].IncrementBy(value);
                        break;

                    // The fifteen Status counters, matching the fifteen that setup adds to the
                    // Status category.
                    case PerfCounterName.StatusFilesTotal:
                    case PerfCounterName.StatusFilesSucceeded:
                    case PerfCounterName.StatusFilesFailed:
                    case PerfCounterName.StatusFileWriteTime:
                    case PerfCounterName.StatusRecordsWritten:
                    case PerfCounterName.StatusRecordsDeleted:
                    case PerfCounterName.StatusRecordDeleteTime:
                    case PerfCounterName.StatusFileAlreadyExists:
                    case PerfCounterName.StatusFileCreateAttempts:
                    case PerfCounterName.StatusFileCreateFailures:
                    case PerfCounterName.StatusFileCreateSuccesses:
                    case PerfCounterName.StatusFileLastWriteTime:
                    case PerfCounterName.StatusFileRecordsDeleted:
                    case PerfCounterName.StatusFileRecordsWritten:
                    case PerfCounterName.StatusFileSumTimeOfDbQueryAndDeletes:
                        _StatusCategory.Counters[counterName].IncrementBy(value);
                        break;

                    // The eight StatusRequest counters, including the average and its base, each
                    // increased by the given amount like every other counter here.
                    case PerfCounterName.StatusRequestProcessingTotal:
                    case PerfCounterName.StatusRequestProcessingSucceeded:
                    case PerfCounterName.StatusRequestProcessingFailed:
                    case PerfCounterName.StatusRequestProcessingTime:
                    case PerfCounterName.AverageStatusRequestFileProcessingTime:
                    case PerfCounterName.AverageStatusRequestFileProcessingTimeBase:
                    case PerfCounterName.FilesCsvProcessed:
                    case PerfCounterName.InternalErrorsCsvProcessing:
                        _StatusRequestCategory.Counters[counterName].IncrementBy(value);
                        break;

                    // Only None and StatusFileAlreadyExist, plus any number that is not a named
                    // member, fall through to here.
                    default:
                        // Returning before the marking code leaves every counter, the change mark
                        // and the global flag untouched, so an ignored name never makes the next
                        // snapshot run.
                        return;
                }

                // The counter's mark ends up true whether its name is new or was cleared by an
                // earlier serialization, and both branches leave the same state.
                if (!_ModifiedPerfCounters.ContainsKey(counterName))
                {
                    _ModifiedPerfCounters.Add(counterName, true);
                }
                else
                {
                    _ModifiedPerfCounters[counterName] = true;
                }

                // This global flag lets GetPerformanceCounterDataAsString skip serialization
                // entirely when nothing has been increased since its last success.
                _Modified = true;
            }
        }

        /// <summary>
        /// Associate the named pipes server with this static class
        /// </summary>
        /// <param name="server">Instance of a named pipes server object</param>
        public static void AssociateNamedPipesServer(NamedPipesServer server)
        {
            // No lock is taken and the reference is simply replaced. Passing null makes both
            // monitor methods send nothing, because MonitorIsConnected tests for null first.
            _NamedPipesServer = server;
        }

        /// <summary>
        /// Sends the message to monitor.
        /// </summary>
        /// <param name="id">The message Id.</param>
        /// <param name="message">The message to be written to the monitor.</param>
        public static void SendMessageToMonitor(int id, string message)
        {
            // When no server is attached or no client is connected, the message is dropped without
            // any error.
            if (MonitorIsConnected())
            {
                // The key is the caller's id. The value is the local time formatted with the
                // invariant culture, then three spaces, then the message.
                _NamedPipesServer.SendMessageToClient(
                    new IPCMessageData()
                    {
                        Key = id,
                        Value = string.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, message),
                    });
            }
        }

        /// <summary>
        /// Monitors the state of the connection.
        /// </summary>
        /// <returns><c>true</c> if the state is connecteed, <c>false</c> otherwise.</returns>
        public static bool MonitorIsConnected()
        {
            // The null test short-circuits, so HasConnectedClients is read only after a server has
            // been attached.
            return _NamedPipesServer != null && _NamedPipesServer.HasConnectedClients;
        }

        /// <summary>
        /// Sends a performance counter to monitoring threa
        /// </summary>
        /// <param name="name">The name of the performance counter</param>
        /// <param name="value">The value the performance counter should be incremented.</param>
        public static void SendPerfCounterToMonitor(PerfCounterName name, long value)
        {
            // Only reports the value to a connected monitor. It changes no counter and no change
            // mark, so a value that should also be counted needs a separate
            // IncreasePerformanceCounter call.
            if (MonitorIsConnected())
            {
                // Unlike SendMessageToMonitor, the key is fixed and no timestamp is added. For
                // ContainerReceived and 5 the value is ContainerReceived=5, with the number
                // written in the invariant culture.
                _NamedPipesServer.SendMessageToClient(
                    new IPCMessageData()
                    {
                        Key = (int)100, //perfcounter
                        Value = $"{name.ToString()}={value.ToString(CultureInfo.InvariantCulture)}",
                    });
            }
        }

        /// <summary>
        /// Use in-memory performance counter objects to accomplish the same
        ///  as what we use the "real" performance counters for.
        /// Method called to setup category and associated counters.
        /// </summary>
        private static void SetupPerformanceCounters()
        {
            // Setup runs at most once per process. Both callers hold _SyncRootObject, and that
            // lock is what keeps two threads from both passing this test.
            if (_IsDefined)
            {
                return;
            }

            // The flag is set before any category is added, so every later call returns at once
            // whatever the code below does.
            _IsDefined = true;

            // Categories are built only while the manager holds none. Each Add on the manager
            // returns the new category, which replaces the standalone object the field was created
            // with, so increments land in the manager and show up in its snapshots.
            if (_PerformanceCountersManager.Categories.Count() == 0)
            {
                // Logs
                _LogsCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.Logs.ToString());
                // Counter names are the enum members' text, the same keys that
                // IncreasePerformanceCounter looks up.
                _LogsCategory.Counters.Add(PerfCounterName.LogUnpacked.ToString());
                _LogsCategory.Counters.Add(PerfCounterName.LogCorrupt.ToString());
                _LogsCategory.Counters.Add(PerfCounterName.FilesConverted.ToString());

                // Containers
                _ContainerCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.Containers.ToString());
                // Ten Containers counters, the same set as the Containers case list in the switch.
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerReceived.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerProcessed.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerCorrupt.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerUnpackagingTime.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerIOException.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainerUnpackageEvents.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.ContainersConverted.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.MscuDecompressErrorsPerSec.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.MscuDecompressFilesErrorsPerSec.ToString());
                _ContainerCategory.Counters.Add(PerfCounterName.NumberOfUploadedContainers.ToString());

                // Record Processing Steps
                _RecordProcessingCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.LogProcessing.ToString());
                // The LogProcessing category is kept in _RecordProcessingCategory. Its 29 counters
                // are the same set as the LogProcessingHashTime case list, although the order here
                // differs.
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingHashesComputed.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingHashTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileReadSuccess.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileReadFail.ToString());

                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileReadTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileReadContentsTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileParseXmlTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFileDeserializeTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingGetStatusRecordsTime.ToString());

                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingWriteLogsTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingCleanupTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFlatteningTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingFlattenedLogs.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingDataTableGenerationTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingDataTableRecords.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingDatabaseBulkInsertTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogProcessingDatabaseSerialInsertTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.Hashes.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.TicksHashing.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.SerialFlatContentLogFactory_TotalTicksToFlattenLogs.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.SerialFlatContentLogFactory_TotalNumberOfContentLogsFlattened.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.FlatContentLogDataTableFactory_TotalTicksToCreateDataTable.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.FlatContentLogDataTableFactory_TotalNumberOfContentLogsConvertedToData.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogServerXmlFileLoadTotalTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogServerXmlDeserializationTotalTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogServerLogFileReaderTotalTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogSvrReconcileContentLogXMLParseTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogSvrReconcileContentLogExtractFieldsTime.ToString());
                _RecordProcessingCategory.Counters.Add(PerfCounterName.LogSvrReconcileContentLogTime.ToString());

                // Database
                _DatabaseCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.Database.ToString());
                // Database takes 27 counters in three groups: processing, retry, then connection
                // and status. Together they match the Database case lists.
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseProcessingCycles.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseRecordsToProcess.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseLogsSuccessful.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseLogsFailed.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseProcessingTime.ToString());

                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseProcessingCyclesRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseRecordsToProcessRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseLogsSuccessfulRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseLogsFailedRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseProcessingTimeRetry.ToString());

                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseConnectionStage1Success.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseConnectionStage1Failure.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseConnectionStatusSuccess.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseConnectionStatusFailure.ToString());

                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseStatusTransactionDeadlock.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseStatusTransactionDeadlockRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseStatusTransactionDeadlockCancel.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.DatabaseConnectionFailed.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.NumberOfSuccessfulConnectionsToMSSQLServer.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.NumberOfFailedConnectionsToMSSQLServer.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.TimeToBulkCopyInTicks.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.SendStatusDatabaseConnectSucceeded.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.SendStatusDatabaseConnectFailed.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.SendStatusDatabaseDeadlock.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.SendStatusDatabaseDeadlockFailure.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.SendStatusDatabaseDeadlockRetry.ToString());
                _DatabaseCategory.Counters.Add(PerfCounterName.StatusInsertionFails.ToString());

                // Status handling
                _StatusCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.Status.ToString());
                // Fifteen Status counters. StatusFileAlreadyExist is not among them, while
                // StatusFileAlreadyExists is.
                _StatusCategory.Counters.Add(PerfCounterName.StatusFilesTotal.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFilesSucceeded.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFilesFailed.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileWriteTime.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusRecordsWritten.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusRecordsDeleted.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusRecordDeleteTime.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileAlreadyExists.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileCreateAttempts.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileCreateFailures.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileCreateSuccesses.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileLastWriteTime.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileRecordsDeleted.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileRecordsWritten.ToString());
                _StatusCategory.Counters.Add(PerfCounterName.StatusFileSumTimeOfDbQueryAndDeletes.ToString());

                // Status Reqeust handling
                _StatusRequestCategory = _PerformanceCountersManager.Categories.Add(PerfCategoryName.StatusRequest.ToString());
                // Eight StatusRequest counters, the last category built.
                _StatusRequestCategory.Counters.Add(PerfCounterName.StatusRequestProcessingTotal.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.StatusRequestProcessingSucceeded.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.StatusRequestProcessingFailed.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.StatusRequestProcessingTime.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.AverageStatusRequestFileProcessingTime.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.AverageStatusRequestFileProcessingTimeBase.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.FilesCsvProcessed.ToString());
                _StatusRequestCategory.Counters.Add(PerfCounterName.InternalErrorsCsvProcessing.ToString());
            }
        }

        #endregion Methods
    }
}
