/*
 * Persists serialized script execution logs as a string item in the local backbone server's
 * private data, and reads that item back. A save is skipped when its text equals the last text
 * passed in. Ordinary saves are queued on the supplied WPF dispatcher. Forced saves write the item
 * immediately and then ask the server to store its memory items in the database.
 */
namespace Daltemex.ScriptClientExtension
{
    using System;
    using System.Windows.Threading;
    using Daltemex.Data;

    public class ScriptExecutionLogsStorage : IScriptExecutionLogsStorage
    {
        /// <summary>
        /// Signature used to queue SavePrivateValue on the dispatcher; the parameter names differ,
        /// but the call passes the item name first and the XML second.
        /// </summary>
        private delegate void SavePrivateValueDelegate(string savedExecutionsLogsString, string serializedXmlExecutionLogs);

        private const string ScriptExecutionsLogsDataItem = "ScriptExecutionLogs";

        private readonly LocalBackboneServer _localServer;

        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// True only while a forced save is running; any save request that arrives in that window
        /// is not written.
        /// </summary>
        private bool executingForce;
        /// <summary>
        /// The last text passed to SaveExecutionLogsToStorage, used to skip repeat saves; because
        /// it starts empty, an initial empty save returns at once.
        /// </summary>
        private string _previousSerializedXmlExecutionLogs = string.Empty;

        public ScriptExecutionLogsStorage(LocalBackboneServer backboneServer, Dispatcher dispatcher)
        {
            if (backboneServer == null)
            {
                throw new ArgumentNullException("backboneServer");
            }

            _localServer = backboneServer;

            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Returns an empty string when no item exists, and null when the item's value is not a
        /// string.
        /// </summary>
        public string LoadExecutionLogsFromStorage()
        {
            string storageValue = string.Empty;
            LoadPrivateValue(ScriptExecutionsLogsDataItem, ref storageValue);
            return storageValue;
        }

        public void SaveExecutionLogsToStorage(string serializedXmlExecutionLogs, bool force)
        {
            if (string.Equals(_previousSerializedXmlExecutionLogs, serializedXmlExecutionLogs))
            {
                // Dont save if there is no change.
                return;
            }
            // This is recorded before the empty and in-progress checks, so a value that is not
            // written (empty, or arriving during a forced save) still counts as the previous
            // value, and an identical later call is skipped too.
            _previousSerializedXmlExecutionLogs = serializedXmlExecutionLogs;
            if (!string.IsNullOrEmpty(serializedXmlExecutionLogs) && !executingForce)
            {
                if (force == false)
                {
                    // Queued at Normal priority, so the write happens later on the dispatcher's
                    // thread and this method returns at once.
                    _dispatcher.BeginInvoke
                        (
                           DispatcherPriority.Normal,
                           new SavePrivateValueDelegate(SavePrivateValue),
                           ScriptExecutionsLogsDataItem, serializedXmlExecutionLogs);

                }
                else
                {
                    //continue execution if the Save is forced

                    try
                    {
                        // The flag is reset in finally, so an exception from the write or the
                        // database flush does not leave later saves blocked.
                        executingForce = true;
                        SavePrivateValue(ScriptExecutionsLogsDataItem, serializedXmlExecutionLogs);
                        if (_localServer != null)
                        {
                            _localServer.SaveMemoryItemsIntoDatabase();
                        }
                    }
                    finally
                    {
                        executingForce = false;
                    }
                }

            }
        }

        private void LoadPrivateValue(string name, ref string value)
        {
            if (_localServer != null)
            {
                var stateItem = _localServer.Private.FindItem(name);
                if (stateItem != null)
                {
                    value = stateItem.Value as string;
                }
            }
        }

        private void SavePrivateValue(string name, string value)
        {
            if (_localServer != null)
            {
                var dataItem = _localServer.Private.FindItem(name);
                if (dataItem == null)
                {
                    // The first save creates the item with the string data type inside the private
                    // collection; later saves overwrite its value in place.
                    dataItem = new BackboneDataItem(name, value, BackboneDataType.StringDataType);
                    _localServer.AddItem(_localServer.Private, dataItem);
                }
                else
                {
                    dataItem.Value = value;
                }

            }
        }

    }
}
