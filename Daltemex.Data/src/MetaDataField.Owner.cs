namespace Daltemex.Data
{
    public partial class MetaDataDictionary
    {
        /// <summary>The folder, item or cell the metadata belongs to; null for a dictionary of its own.</summary>
        public BackboneData Owner { get; internal set; }

        /// <summary>The fields of metadata stored as text (the data server's metadata XML); empty for none.</summary>
        public static MetaDataDictionary FromString(string text)
        {
            var dictionary = new MetaDataDictionary();
            dictionary.LoadXml(text);
            return dictionary;
        }

        /// <summary>The fields as the data server's metadata XML, the form FromString reads.</summary>
        public override string ToString()
        {
            return ToXml();
        }

        private void Adopt(MetaDataField field)
        {
            field.Dictionary = this;
            field.PropertyChanged += Field_PropertyChanged;
        }
    }

    public partial class MetaDataField
    {
        internal MetaDataDictionary Dictionary { get; set; }

        /// <summary>
        /// The field's locator: the locator of the data it belongs to, then "|@" and the field's name; the name
        /// alone while the field belongs to nothing.
        /// </summary>
        public BackboneDataPointer Pointer
        {
            get
            {
                var owner = Dictionary == null ? null : Dictionary.Owner;
                return new BackboneDataPointer(owner == null ? Name : owner.FullPath + BackboneDataPointer.Separator + "@" + Name);
            }
        }

        /// <summary>The field as data of its own: an item with the field's name, value and type.</summary>
        public static implicit operator BackboneData(MetaDataField field)
        {
            return field == null ? null : new BackboneDataItem(field.Name, field.Value, field.DataType ?? BackboneDataType.UnknownDataType);
        }
    }
}
