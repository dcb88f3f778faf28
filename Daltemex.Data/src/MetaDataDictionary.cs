/*
 * Keeps the metadata fields of a folder or item keyed by name with case ignored, and reports every
 * edit through Changed; a BeginUpdate/EndUpdate counter can hold these edits back into one raise.
 * Each stored field is adopted: it points back to this dictionary and its PropertyChanged goes to
 * OnChanged, so editing a value counts like adding or removing a field. ToXml and LoadXml turn the
 * fields into the server's XML and back. Loading replaces all fields without raising Changed and
 * reports only the names that came or went through CollectionChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The metadata fields of a folder or item, by field name (case ignored). Every change, to
    /// the set of fields or to a field's value, raises Changed; the owning data object writes the
    /// metadata to the data server then.
    /// </summary>
    public partial class MetaDataDictionary : IDictionary<string, MetaDataField>
    {
        /// <summary>
        /// Because case is ignored, "floor" and "Floor" name one field; LoadXml copies this
        /// dictionary with the same comparer so its diff follows the same rule.
        /// </summary>
        private readonly Dictionary<string, MetaDataField> _Fields = new Dictionary<string, MetaDataField>(StringComparer.OrdinalIgnoreCase);

        public event EventHandler Changed;

        public MetaDataField this[string key]
        {
            get { return _Fields[key]; }
            set
            {
                MetaDataField old;
                // TryGetValue leaves old null for a missing key, so only a new key sends Add;
                // replacing an existing field raises Changed but no CollectionChanged.
                bool added = !_Fields.TryGetValue(key, out old);
                if (!added)
                {
                    // Detaching the replaced field stops it from raising Changed after it has left
                    // the dictionary.
                    old.PropertyChanged -= Field_PropertyChanged;
                }
                _Fields[key] = value;
                Adopt(value);
                OnChanged();
                if (old == null)
                {
                    OnFieldAdded(key, value);
                }
            }
        }

        public ICollection<string> Keys { get { return _Fields.Keys; } }

        public ICollection<MetaDataField> Values { get { return _Fields.Values; } }

        public int Count { get { return _Fields.Count; } }

        public bool IsReadOnly { get { return false; } }

        public void Add(string key, MetaDataField value)
        {
            _Fields.Add(key, value);
            Adopt(value);
            OnChanged();
            OnFieldAdded(key, value);
        }

        public void Add(KeyValuePair<string, MetaDataField> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(string key)
        {
            MetaDataField old;
            if (!_Fields.TryGetValue(key, out old))
            {
                return false;
            }
            old.PropertyChanged -= Field_PropertyChanged;
            _Fields.Remove(key);
            OnChanged();
            OnFieldRemoved(key, old);
            return true;
        }

        public bool Remove(KeyValuePair<string, MetaDataField> item)
        {
            return Remove(item.Key);
        }

        public void Clear()
        {
            // Each field is detached before clearing so that later edits to it stay silent.
            foreach (var field in _Fields.Values)
            {
                field.PropertyChanged -= Field_PropertyChanged;
            }
            _Fields.Clear();
            OnChanged();
            // Clearing sends one Reset rather than a Remove per field, so handlers must read the
            // fields again.
            OnFieldsReset();
        }

        public bool ContainsKey(string key)
        {
            return _Fields.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<string, MetaDataField> item)
        {
            return _Fields.ContainsKey(item.Key);
        }

        public bool TryGetValue(string key, out MetaDataField value)
        {
            return _Fields.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<string, MetaDataField>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, MetaDataField>>)_Fields).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, MetaDataField>> GetEnumerator()
        {
            return _Fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged();
        }

        private void OnChanged()
        {
            // Inside a batch the edit is only flagged; for example, with BeginUpdate twice, three
            // edits and EndUpdate twice, Changed is raised once, at the second EndUpdate.
            if (_UpdateCount > 0)
            {
                _ChangedWhileUpdating = true;
                return;
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The fields as the XML the data server stores.</summary>
        internal string ToXml()
        {
            // Each field becomes a field element holding its name, its DataType.Id as the type
            // attribute, and its value as text converted by that type.
            var root = new XElement("metadata",
                _Fields.Values.Select(f => new XElement("field",
                    new XAttribute("name", f.Name),
                    new XAttribute("type", f.DataType.Id),
                    f.DataType.ConvertToString(f.Value))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Replaces the fields by those of the stored XML, without raising Changed (the fields that came or went raise CollectionChanged).</summary>
        internal void LoadXml(string xml)
        {
            // The copy must be taken before LoadFields clears _Fields, because OnFieldsLoaded
            // compares it with the new set.
            var previous = new Dictionary<string, MetaDataField>(_Fields, StringComparer.OrdinalIgnoreCase);
            try
            {
                LoadFields(xml);
            }
            finally
            {
                // Running this in finally means that if the XML fails partway, the fields already
                // cleared or loaded are still reported.
                OnFieldsLoaded(previous);
            }
        }

        private void LoadFields(string xml)
        {
            foreach (var field in _Fields.Values)
            {
                field.PropertyChanged -= Field_PropertyChanged;
            }
            _Fields.Clear();
            // Null or empty text leaves the dictionary with no fields.
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            foreach (var element in XElement.Parse(xml).Elements("field"))
            {
                var type = BackboneDataType.GetDataType((int)element.Attribute("type"));
                var field = new MetaDataField((string)element.Attribute("name"), type.ConvertFromString(element.Value), type);
                // Storing by name means that when two elements differ only in case, the later one
                // is the one kept.
                _Fields[field.Name] = field;
                Adopt(field);
            }
        }
    }
}
