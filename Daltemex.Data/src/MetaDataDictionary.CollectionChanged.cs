using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Daltemex.Data
{
    /// <summary>
    /// The fields added and removed, as collection changes whose items are the fields' key and value pairs (the player
    /// views refresh the columns of a player's metadata field when it comes or goes).
    /// </summary>
    public partial class MetaDataDictionary : INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnFieldsChanged(NotifyCollectionChangedAction action, string key, MetaDataField field)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(action, new KeyValuePair<string, MetaDataField>(key, field)));
            }
        }

        private void OnFieldsReset()
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>After the data server's fields replaced the ones before: the fields gone, then the fields new.</summary>
        private void OnFieldsLoaded(Dictionary<string, MetaDataField> before)
        {
            foreach (var pair in before)
            {
                if (!_Fields.ContainsKey(pair.Key))
                {
                    OnFieldsChanged(NotifyCollectionChangedAction.Remove, pair.Key, pair.Value);
                }
            }
            foreach (var pair in _Fields)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    OnFieldsChanged(NotifyCollectionChangedAction.Add, pair.Key, pair.Value);
                }
            }
        }
    }
}
