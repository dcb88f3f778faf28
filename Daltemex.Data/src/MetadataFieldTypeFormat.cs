using System;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The type and format of a metadata field as the field definitions of the data server name them (a "field"
    /// element with "name", "type" and "format" in a "group"): Text, Integer, Double, Boolean, Date, Time,
    /// Timespan, Choice and SingleChoice; the format of a choice field is its choices, separated by commas.
    /// </summary>
    public class MetadataFieldTypeFormat
    {
        public MetadataFieldTypeFormat(BackboneDataType fieldType, string fieldFormat)
        {
            FieldType = fieldType;
            FieldFormat = fieldFormat ?? string.Empty;
        }

        public BackboneDataType FieldType { get; private set; }

        public string FieldFormat { get; private set; }

        /// <summary>The data type of a field definition's type name; unknown names are text.</summary>
        public static BackboneDataType DataTypeOf(string typeName)
        {
            switch ((typeName ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "integer":
                    return BackboneDataType.IntegerDataType;
                case "double":
                    return BackboneDataType.DoubleDataType;
                case "boolean":
                    return BackboneDataType.BooleanDataType;
                case "date":
                case "time":
                case "datetime":
                    return BackboneDataType.DateTimeDataType;
                case "timespan":
                    return BackboneDataType.TimeSpanDataType;
                case "choice":
                    return BackboneDataType.StringChoiceDataType;
                case "singlechoice":
                    return BackboneDataType.StringSingleChoiceDataType;
                default:
                    return BackboneDataType.StringDataType;
            }
        }

        public string FieldName { get; private set; }

        /// <summary>
        /// The definition of the field (name compared ignoring case) in the default, the additional, then the favourite
        /// field definitions; a field defined nowhere is text without a format.
        /// </summary>
        public static MetadataFieldTypeFormat GetFieldTypeFormat(string fieldName, MetaDataStorage storage)
        {
            return Find(fieldName, storage) ?? new MetadataFieldTypeFormat(BackboneDataType.StringDataType, string.Empty) { FieldName = fieldName };
        }

        /// <summary>The type of the field; null when no definition names it.</summary>
        public static BackboneDataType GetFieldType(string fieldName, MetaDataStorage storage)
        {
            var format = Find(fieldName, storage);
            return format == null ? null : format.FieldType;
        }

        /// <summary>
        /// A definition is a "field" element, or an element of a "Group", with name, type (a type id, a data type's
        /// name or a definition's type name) and format attributes.
        /// </summary>
        private static MetadataFieldTypeFormat Find(string fieldName, MetaDataStorage storage)
        {
            if (storage == null || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            var field = new[] { storage.DefaultFieldsMetaData, storage.AdditionalFieldsMetaData, storage.FavoriteFieldsMetaData }
                .Where(definitions => definitions != null)
                .SelectMany(definitions => definitions.Descendants())
                .Where(e => e.Name.LocalName == "field" || (e.Parent != null && string.Equals(e.Parent.Name.LocalName, "Group", StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(e => string.Equals((string)e.Attribute("name"), fieldName, StringComparison.OrdinalIgnoreCase));
            if (field == null)
            {
                return null;
            }
            int id;
            var type = (string)field.Attribute("type");
            var dataType = string.IsNullOrEmpty(type) ? BackboneDataType.StringDataType
                : int.TryParse(type, out id) ? BackboneDataType.GetDataType(id) : BackboneDataType.GetDataType(type);
            if (dataType == BackboneDataType.UnknownDataType)
            {
                dataType = DataTypeOf(type);
            }
            return new MetadataFieldTypeFormat(dataType, (string)field.Attribute("format")) { FieldName = fieldName };
        }
    }
}
