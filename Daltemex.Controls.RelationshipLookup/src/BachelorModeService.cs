/*
 * Stores and reads integer settings in the private area of a local backbone server, keying each
 * one as the service name and the item name joined by an underscore. GetValue and SetValue pass
 * straight to private helpers that find the item by that full key. A read falls back to the
 * caller's default, and a write either creates the item or overwrites its type and value. With no
 * server, reads return the default and writes do nothing.
 */
using Daltemex.Data;

namespace Daltemex.Controls.RelationshipLookup
{
    public class BachelorModeService : IBachelorModeService
    {
        private LocalBackboneServer _localServer = null;
        private string _name;

        public BachelorModeService(LocalBackboneServer connection, string name)
        {
            _localServer = connection;
            _name = name;
        }

        public int GetValue(string item, int defaultValue)
        {
            return GetLocalValue(item, defaultValue);
        }

        private string FullPath(string item)
        {
            // For example, the name "RelationShipDialog" and the item "Zoom" give the key
            // "RelationShipDialog_Zoom".
            return string.Format("{0}_{1}", _name, item);
        }

        private int GetLocalValue(string item, int defaultValue)
        {
            int retVal = defaultValue;
            if (_localServer != null)
            {
                BackboneDataItem dataItem = _localServer.Private.FindItem(FullPath(item));
                if (dataItem != null)
                {
                    // This is an unboxing cast, so a stored value that is not a boxed int throws
                    // InvalidCastException rather than returning the default.
                    retVal = (int)dataItem.Value;
                }
            }
            return retVal;
        }

        public void SetValue(string item, int value)
        {
            SaveLocalValue(item, value);
        }

        private void SaveLocalValue(string item, int value)
        {
            if (_localServer != null)
            {
                BackboneDataItem dataItem = _localServer.Private.FindItem(FullPath(item));
                if (dataItem == null)
                {
                    // A missing item is created as an integer item and added to the Private area
                    // through the server's AddItem.
                    dataItem = new BackboneDataItem(FullPath(item), value, BackboneDataType.IntegerDataType);
                    _localServer.AddItem(_localServer.Private, dataItem);
                }
                else
                {
                    // An existing item is forced back to the integer type before its value is
                    // replaced.
                    dataItem.DataType = BackboneDataType.IntegerDataType;
                    dataItem.Value = value;
                }
            }
        }
    }
}
