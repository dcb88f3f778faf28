/*
 * The named data types of data-server items and their conversions. Each static field below runs
 * the private constructor, which files the new instance in two lookup tables by id and by name, so
 * GetDataType can find it by either. ConvertToString writes a value as the text the server keeps,
 * in invariant culture, and ConvertFromString reads that text back according to ValueType. Coerce
 * brings a caller's value to ValueType by returning it as it is, parsing text with
 * ConvertFromString, writing text with ConvertToString, or calling Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daltemex.Data
{
    /// <summary>
    /// The named data types of data-server items. Each type has a fixed id (the number stored by
    /// the data server) and converts an item value to and from the text the server keeps.
    /// </summary>
    public sealed partial class BackboneDataType
    {
        /// <summary>
        /// Both tables must be declared above the static type fields: static initializers run in
        /// textual order, and each type's constructor writes into these tables, so placing them
        /// lower would leave them null and make the class fail to initialize.
        /// </summary>
        private static readonly Dictionary<int, BackboneDataType> _ById = new Dictionary<int, BackboneDataType>();
        private static readonly Dictionary<string, BackboneDataType> _ByName = new Dictionary<string, BackboneDataType>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The fallback of both GetDataType overloads, used for ids and names no type has.
        /// </summary>
        public static readonly BackboneDataType UnknownDataType = new BackboneDataType(0, "Unknown", typeof(string));
        public static readonly BackboneDataType StringDataType = new BackboneDataType(1, "String", typeof(string));
        public static readonly BackboneDataType IntegerDataType = new BackboneDataType(2, "Integer", typeof(int));
        public static readonly BackboneDataType DoubleDataType = new BackboneDataType(3, "Double", typeof(double));
        public static readonly BackboneDataType BooleanDataType = new BackboneDataType(4, "Boolean", typeof(bool));
        public static readonly BackboneDataType DateTimeDataType = new BackboneDataType(5, "DateTime", typeof(DateTime));
        public static readonly BackboneDataType TimeSpanDataType = new BackboneDataType(6, "TimeSpan", typeof(TimeSpan));
        public static readonly BackboneDataType DataSheetDataType = new BackboneDataType(7, "DataSheet", typeof(BackboneDataSheet));
        public static readonly BackboneDataType UnknownFileDataType = new BackboneDataType(8, "UnknownFile", typeof(Uri));
        public static readonly BackboneDataType AccessAttributesDataType = new BackboneDataType(9, "AccessAttributes", typeof(string));
        public static readonly BackboneDataType StringChoiceDataType = new BackboneDataType(10, "StringChoice", typeof(string));
        public static readonly BackboneDataType StringSingleChoiceDataType = new BackboneDataType(11, "StringSingleChoice", typeof(string));
        public static readonly BackboneDataType DataItemDataType = new BackboneDataType(12, "DataItem", typeof(string));
        public static readonly BackboneDataType BitmapImageDataType = new BackboneDataType(13, "BitmapImage", typeof(Uri));
        public static readonly BackboneDataType EventDataType = new BackboneDataType(14, "Event", typeof(string));
        public static readonly BackboneDataType EventItemDataType = new BackboneDataType(15, "EventItem", typeof(string));
        public static readonly BackboneDataType LayoutDataType = new BackboneDataType(20, "Layout", typeof(string));
        public static readonly BackboneDataType LayoutDesignerDataType = new BackboneDataType(21, "LayoutDesigner", typeof(string));
        public static readonly BackboneDataType PlaylistDataType = new BackboneDataType(22, "Playlist", typeof(string));
        public static readonly BackboneDataType ScheduleDataType = new BackboneDataType(23, "Schedule", typeof(string));
        public static readonly BackboneDataType TransmissionScheduleDataType = new BackboneDataType(24, "TransmissionSchedule", typeof(string));
        public static readonly BackboneDataType ScriptDataType = new BackboneDataType(25, "Script", typeof(string));
        public static readonly BackboneDataType ScriptTaskDataType = new BackboneDataType(26, "ScriptTask", typeof(string));
        public static readonly BackboneDataType ScriptProtocolDataType = new BackboneDataType(27, "ScriptProtocol", typeof(string));
        public static readonly BackboneDataType AssignedTaskDataType = new BackboneDataType(28, "AssignedTask", typeof(string));
        public static readonly BackboneDataType DataConverterDataType = new BackboneDataType(29, "DataConverter", typeof(string));
        public static readonly BackboneDataType DataManagerViewDataType = new BackboneDataType(30, "DataManagerView", typeof(string));
        public static readonly BackboneDataType MapDataType = new BackboneDataType(31, "Map", typeof(string));
        public static readonly BackboneDataType MatrixMapDataType = new BackboneDataType(32, "MatrixMap", typeof(string));
        public static readonly BackboneDataType PlayerViewDataType = new BackboneDataType(33, "PlayerView", typeof(string));
        public static readonly BackboneDataType LogViewDataType = new BackboneDataType(34, "LogView", typeof(string));
        // A Guid value (the metadata "ApplicationType" of an application's folder, which the modules compare with Guids).
        public static readonly BackboneDataType GuidDataType = new BackboneDataType(16, "Guid", typeof(Guid));
        public static readonly BackboneDataType EndOfDataType = new BackboneDataType(99, "EndOf", typeof(string));

        /// <summary>
        /// Each instance registers itself here; a second type with the same id or name would
        /// replace the first in that table, because the indexer overwrites.
        /// </summary>
        private BackboneDataType(int id, string name, Type valueType)
        {
            Id = id;
            Name = name;
            ValueType = valueType;
            _ById[id] = this;
            _ByName[name] = this;
        }

        /// <summary>The number the data server stores for this type.</summary>
        public int Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>The .NET type an item of this type holds in its Value.</summary>
        public Type ValueType { get; private set; }

        /// <summary>
        /// The type of the given id; an id no type has gives UnknownDataType.
        /// </summary>
        public static BackboneDataType GetDataType(int id)
        {
            BackboneDataType type;
            // For example, no type has id 17 or 35, so either gives UnknownDataType rather than
            // null.
            return _ById.TryGetValue(id, out type) ? type : UnknownDataType;
        }

        /// <summary>
        /// The type of the given name (case ignored); a name no type has gives UnknownDataType.
        /// </summary>
        public static BackboneDataType GetDataType(string name)
        {
            BackboneDataType type;
            // The null check matters because Dictionary.TryGetValue throws ArgumentNullException
            // on a null key; a null name gives UnknownDataType instead.
            return name != null && _ByName.TryGetValue(name, out type) ? type : UnknownDataType;
        }

        /// <summary>
        /// Converts a value to the text the server stores (invariant culture, round-trip forms).
        /// </summary>
        public string ConvertToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is BackboneDataSheet sheet)
            {
                // A sheet is stored as its XML, which ConvertFromString turns back into a sheet
                // through BackboneDataSheet.FromXml.
                return sheet.ToXml();
            }
            // DateTime and TimeSpan are tested before IFormattable because both implement it and
            // would otherwise get their default format instead of the round-trip "o" and constant
            // "c" forms.
            if (value is DateTime dateTime)
            {
                return dateTime.ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is TimeSpan timeSpan)
            {
                return timeSpan.ToString("c", CultureInfo.InvariantCulture);
            }
            // Invariant culture keeps the text the same on every machine: 2.5 is written "2.5"
            // even where the current culture would write "2,5", so double.Parse in
            // ConvertFromString reads it back.
            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            // Values that are not IFormattable, such as bool and Uri, fall back to ToString; true
            // becomes "True", which bool.Parse accepts.
            return value.ToString();
        }

        /// <summary>
        /// Converts the stored text to a value of this type. Text that does not parse as the
        /// type raises FormatException.
        /// </summary>
        public object ConvertFromString(string text)
        {
            text = text ?? string.Empty;
            if (ValueType == typeof(string))
            {
                // Every string-valued type takes the text unchanged, an empty text included.
                return text;
            }
            if (text.Length == 0)
            {
                // For all other types an empty text means no value: a sheet type gets a new empty
                // sheet, every other type gets null rather than 0 or false.
                return ValueType == typeof(BackboneDataSheet) ? new BackboneDataSheet() : null;
            }
            if (ValueType == typeof(int))
            {
                // Text that is not an integer raises FormatException; a number beyond the int
                // range raises OverflowException.
                return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            if (ValueType == typeof(double))
            {
                return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (ValueType == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (ValueType == typeof(DateTime))
            {
                // RoundtripKind keeps the Kind that the "o" form wrote, so a UTC value read back
                // is still UTC.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (ValueType == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            if (ValueType == typeof(Uri))
            {
                // RelativeOrAbsolute lets a file value be a relative path as well as a full
                // address.
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (ValueType == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            // Of the value types used by the fields above, only BackboneDataSheet is left at this
            // point, so the text is parsed as sheet XML.
            return BackboneDataSheet.FromXml(text);
        }

        /// <summary>
        /// Brings a value given by a caller to this type's value type: text is parsed, numbers
        /// are converted; a value that cannot be converted raises FormatException/InvalidCastException.
        /// </summary>
        public object Coerce(object value)
        {
            // A null or a value already of ValueType is returned unchanged; for a string-valued
            // type any string stops here.
            if (value == null || ValueType.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is string text)
            {
                // Text is parsed as stored text: Coerce("42") on IntegerDataType gives the int 42,
                // and Coerce("") gives null.
                return ConvertFromString(text);
            }
            if (ValueType == typeof(string))
            {
                // A non-text value for a string-valued type is written as the server would store
                // it: 42 becomes "42".
                return ConvertToString(value);
            }
            // Other conversions go through IConvertible: the int 42 for DoubleDataType becomes
            // 42.0, while a value with no conversion to ValueType, such as an int for a Uri type,
            // raises InvalidCastException.
            return Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
