/*
 * Describes a log field by its names, type, format, group, table and flags, and orders such fields
 * for display. LogField only holds properties, which one of two constructors fills, and its
 * ToString shows the group with the display name. SortLogFieldClass orders LogField objects by
 * Group and then by DisplayString, through either its generic or its non-generic Compare.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Daltemex.Controls
{
    public class LogField
    {
        /// <summary>
        /// Friendly Field Name
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// Shortened Field Name
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// LogField Full Name
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Log Field Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Log Field format specification(hh:mm:ss or MM/dd/yyyy)
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Default Log Field
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Stored In the XML
        /// </summary>
        public bool XMLStorage { get; set; }

        public string Group { get; set; }

        public string Table { get; set; }

        public bool ReadOnly { get; set; }

        public IValueConverter EnumConverter { get; set; }

        /// <summary>
        /// Leaves EnumConverter null and ReadOnly false. The other constructor differs only in also
        /// setting EnumConverter.
        /// </summary>
        public LogField(string fieldName, string localizedString, string newFullName, string logFieldType, string newTable, string newFormat, string group, bool newDefault, bool newXMLStorage)
        {
            FieldName = fieldName;
            DisplayString = localizedString;
            FullName = newFullName;
            Type = logFieldType;
            Format = newFormat;
            Group = group;
            Table = newTable;
            Default = newDefault;
            XMLStorage = newXMLStorage;
        }

        public LogField(string fieldName, string localizedString, string newFullName, string logFieldType, string newTable, string newFormat, string group, bool newDefault, bool newXMLStorage,IValueConverter valueConverter)
        {
            FieldName = fieldName;
            DisplayString = localizedString;
            FullName = newFullName;
            Type = logFieldType;
            Format = newFormat;
            Group = group;
            Table = newTable;
            Default = newDefault;
            XMLStorage = newXMLStorage;
            EnumConverter = valueConverter;
        }

        public override string ToString()
        {
            // Gives text such as "Time : Date" for Group "Time" and DisplayString "Date". A null
            // Group prints as empty text.
            return String.Format("{0} : {1}",Group,DisplayString);
        }
    }

    public class SortLogFieldClass<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {

        /// <summary>
        /// Both arguments must be LogField instances with non-null Group and DisplayString.
        /// Otherwise the as-casts give null and the member access throws.
        /// </summary>
        public int Compare(T x, T y)
        {
            string name1 = (x as LogField).DisplayString;
            string name2 = (y as LogField).DisplayString;

            string group1 = (x as LogField).Group;
            string group2 = (y as LogField).Group;


            // Group decides first, so each group's fields stay together: ("A","Zeta") sorts before
            // ("B","Alpha"). String.CompareTo compares by the current culture.
            int returnValue = group1.CompareTo(group2);

            if (returnValue == 0)
            {
                returnValue = name1.CompareTo(name2);
            }

            return returnValue;
        }

        public int Compare(object x, object y)
        {
            // Casts and delegates so the comparer also works where a non-generic IComparer is
            // required. An argument that is not a T throws InvalidCastException.
            return Compare((T)x, (T)y);
        }

    } 
}
