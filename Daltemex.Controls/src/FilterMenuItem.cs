using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// Menu entry that carries the filter field it stands for, so a click handler can read the
    /// field back from the item.
    /// </summary>
    class FilterMenuItem : MenuItem
    {
        public FilterField Field { get; set; }
    }
    public partial class FilterField
    {

        /// <summary>
        /// The string to show in the UI, the display string
        /// <para>This is one needs to be localized</para>
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// The name of the field within the DataDB that we filter on
        /// </summary>
        public string FieldName { get; set; }


        /// <summary>
        /// Set from the constructor argument as passed; nothing in this class derives it from
        /// FieldName or Table.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// The Type of the filtering control for this part of the filter
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// string.format friendly format string, this is how the data is/should be formatted
        /// <para>Format="{0:yyyy/MMM/dd}" would convert: 2/21/2014 to 2014/Feb/21</para>
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Adornment for the Settings dialog.  
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Adornment for the Settings dialog.  
        /// </summary>
        public bool XMLStorage { get; set; }

        /// <summary>
        /// Adornment that helps to connect a set of filters
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Flags whether the field is readonly or not
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Field Table
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// Lets you specify a value converter to apply before setting the value
        /// on the UI
        /// </summary>
        public IValueConverter EnumConverter { get; set; }

        /// <summary>
        /// Builds a field with no converter, so EnumConverter stays null and values reach the UI
        /// unconverted.
        /// </summary>
        public FilterField(string fieldName, string localizedString, string newFullName, string filterFieldType, string newTable, string newFormat, string group, bool newDefault, bool newXMLStorage)
        {
            FieldName = fieldName;
            DisplayString = localizedString;
            FullName = newFullName;
            Type = filterFieldType;
            Format = newFormat;
            Group = group;
            Table = newTable;
            Default = newDefault;
            XMLStorage = newXMLStorage;
        }

        /// <summary>
        /// Same as the other constructor, plus a converter applied to the value before it is shown.
        /// </summary>
        public FilterField(string fieldName, string localizedString, string newFullName, string filterFieldType, string newTable, string newFormat, string group, bool newDefault, bool newXMLStorage, IValueConverter valueConverter)
        {
            FieldName = fieldName;
            DisplayString = localizedString;
            FullName = newFullName;
            Type = filterFieldType;
            Format = newFormat;
            Group = group;
            Table = newTable;
            Default = newDefault;
            XMLStorage = newXMLStorage;
            this.EnumConverter = valueConverter;
        }

        /// <summary>
        /// Shows the group before the display text, e.g. Group "Media", DisplayString "Name" gives
        /// "Media : Name"; a null Group gives " : Name".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1}", Group, DisplayString);
        }
    }

}
