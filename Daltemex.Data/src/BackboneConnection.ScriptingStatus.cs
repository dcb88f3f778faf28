using System;
using System.Globalization;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// The item the script engines (064) watch: while its value is not empty they send their tasks' status at once,
        /// otherwise in their periodic batch.
        /// </summary>
        public const string ScriptingStatusRequestPath = "||System|Global Defaults|ScriptStatusReq";

        private bool _ScriptingStatusRequested;

        /// <summary>
        /// Asks the script engines for their tasks' status at once (the script manager, 055, while it has the focus):
        /// the request item gets the time of the request, unless it already holds a request and forceUpdate is false.
        /// </summary>
        public void EnableScriptingStatusRequests(bool forceUpdate)
        {
            _ScriptingStatusRequested = true;
            WriteScriptingStatusRequest(forceUpdate);
        }

        /// <summary>Ends this connection's request: the request item is emptied (rewritten when forceUpdate is true).</summary>
        public void DisableScriptingStatusRequests(bool forceUpdate)
        {
            _ScriptingStatusRequested = false;
            WriteScriptingStatusRequest(forceUpdate);
        }

        /// <summary>Renews the time of a running request, so the request item shows it is still wanted.</summary>
        public void UpdateScriptingStatusRequestDataItemValue()
        {
            if (_ScriptingStatusRequested)
            {
                WriteScriptingStatusRequest(true);
            }
        }

        private void WriteScriptingStatusRequest(bool forceUpdate)
        {
            if (_Root == null)
            {
                return;
            }
            var value = _ScriptingStatusRequested ? DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) : string.Empty;
            var item = DataTree.Find(_Root, new BackboneDataPointer(ScriptingStatusRequestPath)) as BackboneDataItem;
            if (item == null)
            {
                var folder = EnsureFullPath(ScriptingStatusRequestPath.Substring(0, ScriptingStatusRequestPath.LastIndexOf(BackboneDataPointer.Separator)));
                AppendPublishItem(folder, new BackboneDataItem(ScriptingStatusRequestPath.Substring(ScriptingStatusRequestPath.LastIndexOf(BackboneDataPointer.Separator) + 1), value, BackboneDataType.StringDataType));
            }
            else if (forceUpdate || string.IsNullOrEmpty(item.Value as string) == _ScriptingStatusRequested)
            {
                item.Value = value;
            }
        }
    }
}
