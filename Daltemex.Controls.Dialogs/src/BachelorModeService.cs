using Daltemex.Data;


namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    ///     Bachlor mode can leave settings without a full tree of parents
    ///     and the normal backbonesetting thing all goes up to the root and back..
    ///     This still tracks them rooted at an item so we dont have to modify our current behaviors.
    /// </summary>
    public class BachelorModeService : IBachelorModeService
    {
        private readonly LocalBackboneServer _localServer;
        private readonly string _name;

        public BachelorModeService(LocalBackboneServer connection, string name)
        {
            _localServer = connection;
            _name = name;
        }

        public int GetValue(string item, int defaultValue)
        {
            return GetLocalValue(item, defaultValue);
        }

        /// <summary>
        /// Keys are namespaced by the service name, e.g. name "Refs" and item "Width" give
        /// "Refs_Width", so services with different names never share a value.
        /// </summary>
        private string FullPath(string item)
        {
            return string.Format("{0}_{1}", _name, item);
        }

        private int GetLocalValue(string item, int defaultValue)
        {
            int returnValue = defaultValue;
            // With no server, reads always return the default and writes are silently dropped.
            if (_localServer != null)
            {
                BackboneDataItem returnItem = _localServer.Private.FindItem(FullPath(item));
                if (returnItem != null)
                {
                    // This cast throws if the stored value is not a boxed int.
                    returnValue = (int)returnItem.Value;
                }
            }
            return returnValue;
        }

        public void SetValue(string item, int value)
        {
            SaveLocalValue(item, value);
        }

        private void SaveLocalValue(string item, int value)
        {
            if (_localServer != null)
            {
                BackboneDataItem returnItem = _localServer.Private.FindItem(FullPath(item));
                if (returnItem == null)
                {
                    // A new entry is created already holding the value, so the return skips the
                    // update branch.
                    returnItem = new BackboneDataItem(FullPath(item), value, BackboneDataType.IntegerDataType);
                    _localServer.AddItem(_localServer.Private, returnItem);
                    return;
                }
                // An existing entry is forced to the integer type before its value is replaced.
                returnItem.DataType = BackboneDataType.IntegerDataType;
                returnItem.Value = value;
            }
        }
    }
}
