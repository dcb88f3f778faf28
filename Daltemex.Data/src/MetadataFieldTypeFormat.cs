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
    public partial class MetadataFieldTypeFormat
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
        /// The definition of the field (name compared ignoring case) in the default, then the additional field
        /// definitions; a field defined nowhere is text without a format.
        /// </summary>
        public static MetadataFieldTypeFormat GetFieldTypeFormat(string fieldName, MetaDataStorage storage)
        {
            var field = FindField(fieldName, storage);
            if (field == null)
            {
                return new MetadataFieldTypeFormat(BackboneDataType.StringDataType, string.Empty);
            }
            return new MetadataFieldTypeFormat(DataTypeOf((string)field.Attribute("type")), (string)field.Attribute("format"));
        }

        private static XElement FindField(string fieldName, MetaDataStorage storage)
        {
            return storage == null ? null : new[] { storage.DefaultFieldsMetaData, storage.AdditionalFieldsMetaData }
                .Where(definitions => definitions != null)
                .SelectMany(definitions => definitions.Descendants("field"))
                .FirstOrDefault(f => string.Equals((string)f.Attribute("name"), fieldName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
