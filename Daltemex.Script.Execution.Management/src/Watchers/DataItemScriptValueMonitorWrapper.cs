/*
 * Adapts a single data item to the monitor interface by passing Name, Pointer, Value and
 * ValueChanged subscriptions straight to the wrapped item. Handlers are attached to the wrapped
 * item itself and see its sender, and StopValueMonitor does not detach them, so subscribers must
 * remove their own handlers.
 */
using System;

using Daltemex.Data;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class DataItemScriptValueMonitorWrapper : IDataItemScriptValueMonitor
	{
		private IDataItem _wrappedDataItem;

		public DataItemScriptValueMonitorWrapper(IDataItem wrappedDataItem)
		{
			if (wrappedDataItem == null)
			{
				throw new ArgumentNullException("wrappedDataItem");
			}
			this._wrappedDataItem = wrappedDataItem;
		}

		// since this is a dummy class, this method does nothing
		public void StopValueMonitor()
		{}

		#region Implementation of IDataItem

		public string Name { get { return _wrappedDataItem.Name; } }
		public IDataPointer Pointer { get { return _wrappedDataItem.Pointer; } }
		public object Value { get { return _wrappedDataItem.Value; } }

		public event EventHandler ValueChanged
		{
			add { _wrappedDataItem.ValueChanged += value; }
			remove { _wrappedDataItem.ValueChanged -= value; }
		}

		#endregion
	}
}
