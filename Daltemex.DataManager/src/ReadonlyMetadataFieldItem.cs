using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    /// <summary>
    /// A metadata field of the selected folders and items shown in the property window and not edited there: the
    /// field's value through the formatter when all of them agree, empty when they differ.
    /// </summary>
    public class ReadonlyMetadataFieldItem : EditPropertyItem
    {
        private readonly Func<object, string> _Formatter;

        public ReadonlyMetadataFieldItem(IEnumerable<MetaDataDictionary> dictionaries, string fieldName, Func<object, string> formatter)
        {
            Dictionaries = dictionaries;
            Name = fieldName;
            _Formatter = formatter;
            Transactional = false;
            IsEnabled = false;
            Initialize();
        }

        public IEnumerable<MetaDataDictionary> Dictionaries { get; private set; }

        protected override object GetSourceValue()
        {
            var texts = Dictionaries.Select(d =>
            {
                MetaDataField field;
                return _Formatter(d.TryGetValue(Name, out field) ? field.Value : null);
            }).Distinct().ToList();
            return texts.Count == 1 ? texts[0] : string.Empty;
        }

        protected override void CommitSourceValue(object value)
        {
        }
    }
}
