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

        /// <summary>
        /// The definition of the field (name compared ignoring case) in the default, additional, then favourite field
        /// definitions (a "field" element, or an element of a "Group"); a field defined nowhere is text without a format.
        /// </summary>
        public static MetadataFieldTypeFormat GetFieldTypeFormat(string fieldName, MetaDataStorage storage)
        {
            var field = FindField(fieldName, storage);
            if (field == null)
            {
                return new MetadataFieldTypeFormat(BackboneDataType.StringDataType, string.Empty);
            }
            return new MetadataFieldTypeFormat(TypeOf((string)field.Attribute("type")), (string)field.Attribute("format"));
        }

        /// <summary>The type of the field; null when no definition names it.</summary>
        public static BackboneDataType GetFieldType(string fieldName, MetaDataStorage storage)
        {
            var field = FindField(fieldName, storage);
            return field == null ? null : TypeOf((string)field.Attribute("type"));
        }

        private static XElement FindField(string fieldName, MetaDataStorage storage)
        {
            if (storage == null || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            return new[] { storage.DefaultFieldsMetaData, storage.AdditionalFieldsMetaData, storage.FavoriteFieldsMetaData }
                .Where(definitions => definitions != null)
                .SelectMany(definitions => definitions.Descendants())
                .Where(e => e.Name.LocalName == "field" || (e.Parent != null && string.Equals(e.Parent.Name.LocalName, "Group", StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(f => string.Equals((string)f.Attribute("name"), fieldName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A type given by id, by a data type's name, or by a field definition's type name.</summary>
        private static BackboneDataType TypeOf(string type)
        {
            int id;
            if (string.IsNullOrEmpty(type))
            {
                return BackboneDataType.StringDataType;
            }
            if (int.TryParse(type, out id))
            {
                return BackboneDataType.GetDataType(id);
            }
            var named = BackboneDataType.GetDataType(type);
            return named != BackboneDataType.UnknownDataType ? named : DataTypeOf(type);
        }
    }
}
