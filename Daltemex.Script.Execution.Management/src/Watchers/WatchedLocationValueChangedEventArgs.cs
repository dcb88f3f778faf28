/*
 * Event data carrying the data item whose watched value changed; the item is fixed by the
 * constructor, and a null item is kept as given.
 */
using System;
using Daltemex.Data;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class WatchedLocationValueChangedEventArgs : EventArgs
	{
		private IDataItem _ChangedBackboneDataItem;

		public WatchedLocationValueChangedEventArgs(IDataItem changedBackboneDataItem)
		{
			_ChangedBackboneDataItem = changedBackboneDataItem;
		}

		public IDataItem ChangedBackboneDataItem
		{
			get { return _ChangedBackboneDataItem; }
			private set { _ChangedBackboneDataItem = value; }
		}
	}
}
