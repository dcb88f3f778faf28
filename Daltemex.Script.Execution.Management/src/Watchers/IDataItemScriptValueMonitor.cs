/*
 * A data item that can be told to stop watching the values it monitors.
 */
using Daltemex.Data;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public interface IDataItemScriptValueMonitor : IDataItem
	{
		void StopValueMonitor();
	}
}
