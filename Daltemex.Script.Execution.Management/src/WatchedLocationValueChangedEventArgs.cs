/*
 * Event data naming the data item whose watched value changed. The item is set in the constructor
 * and cannot be replaced afterwards, and it may be null.
 */
using System;
using Daltemex.Data;

namespace Daltemex.Script.Execution.Management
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
