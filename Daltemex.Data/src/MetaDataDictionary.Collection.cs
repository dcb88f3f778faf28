using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The fields coming and going: CollectionChanged tells each field added or removed (the items are
    /// KeyValuePair&lt;string, MetaDataField&gt;), also when another client's change of the metadata is loaded.
    /// </summary>
    public partial class MetaDataDictionary : INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>The fields for a reader, "name=value" in name order, separated by "; " (e.g. "Floor=2; Region=West").</summary>
        public string ToFriendlyString()
        {
            return string.Join("; ", _Fields.Values.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                .Select(f => f.Name + "=" + Convert.ToString(f.Value, CultureInfo.CurrentCulture)));
        }

        private void OnFieldAdded(string key, MetaDataField field)
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<string, MetaDataField>(key, field)));
        }

        private void OnFieldRemoved(string key, MetaDataField field)
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<string, MetaDataField>(key, field)));
        }

        private void OnFieldsReset()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Tells the fields the loaded metadata dropped, then those it brought.</summary>
        private void OnFieldsLoaded(Dictionary<string, MetaDataField> previous)
        {
            if (CollectionChanged == null)
            {
                return;
            }
            foreach (var gone in previous.Where(p => !_Fields.ContainsKey(p.Key)).ToList())
            {
                OnFieldRemoved(gone.Key, gone.Value);
            }
            foreach (var added in _Fields.Where(p => !previous.ContainsKey(p.Key)).ToList())
            {
                OnFieldAdded(added.Key, added.Value);
            }
        }
    }
}
