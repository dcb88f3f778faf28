/*
 * Streams an IList<T> as a CSV file download. Columns come from T's public properties, found by
 * reflection. WriteFile first builds the whole text in a memory stream: a header line of column
 * names, then one line per item. It then copies the bytes to the response. Every value is put in
 * double quotes, and embedded quotes are doubled. For the audit log entry interface, the Id
 * property is left out of the data lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite
{
    public class CsvActionResult<T> : FileResult
    {
        private readonly IList<T> _list;
        private readonly char _separator;

        /// <summary>
        /// Both the list and a non-empty download name are required; an empty list still yields a
        /// header line.
        /// </summary>
        public CsvActionResult(IList<T> list, string fileDownloadName, char separator = ',') : base("text/csv")
        {
            if (list == null) throw new ArgumentNullException("list");
            if (string.IsNullOrEmpty(fileDownloadName)) throw new ArgumentNullException("fileDownloadName");

            _list = list;
            FileDownloadName = fileDownloadName;
            _separator = separator;
        }

        protected override void WriteFile(HttpResponseBase response)
        {
            var outputStream = response.OutputStream;
            using (var memoryStream = new MemoryStream())
            {
                WriteList(memoryStream);
                // GetBuffer can be longer than the data written, so only Length bytes are copied
                // to the response.
                outputStream.Write(memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
            }
        }

        private void WriteList(Stream stream)
        {
            // The writer is flushed but not disposed, because disposing it would close the memory
            // stream before its bytes are copied out.
            var streamWriter = new StreamWriter(stream, Encoding.Default);
            WriteHeaderLine(streamWriter);
            streamWriter.WriteLine();
            WriteDataLines(streamWriter);
            streamWriter.Flush();
        }

        private void WriteHeaderLine(StreamWriter streamWriter)
        {
            foreach (var item in typeof (T).GetProperties())
            {
                var propertyInfo = (typeof (T)).GetProperty(item.Name);
                // A DisplayName attribute supplies the column title; without one the property name
                // is used.
                var attributes = GetPropertyAttributes(propertyInfo, "DisplayName");
                if (attributes == null)
                {
                    WriteValue(streamWriter, item.Name);
                }
                else if (typeof (T) == typeof (AuditLog.Interfaces.IAuditLogEntry) && item.Name != "Id")
                {
                    WriteValue(streamWriter, attributes.ToString());
                }
                else if (typeof (T) != typeof (AuditLog.Interfaces.IAuditLogEntry))
                {
                    WriteValue(streamWriter, attributes.ToString());
                }
            }
        }

        private void WriteDataLines(StreamWriter streamWriter)
        {
            foreach (var item in _list)
            {
                foreach (var prop in (typeof (T)).GetProperties())
                {
                    // For the audit log entry type, Id is skipped in every row; every property is
                    // written for other types.
                    if (typeof (T) == typeof (AuditLog.Interfaces.IAuditLogEntry) && prop.Name != "Id")
                    {
                        WriteValue(streamWriter, GetPropertyValue(item, prop.Name));
                    }
                    else if (typeof (T) != typeof (AuditLog.Interfaces.IAuditLogEntry))
                    {
                        WriteValue(streamWriter, GetPropertyValue(item, prop.Name));
                    }
                }
                streamWriter.WriteLine();
            }
        }

        /// <summary>
        /// Matches on the attribute type's name, with or without the Attribute suffix, and only
        /// when it was built with exactly one constructor argument, whose value is returned;
        /// [DisplayName("Created")] gives "Created".
        /// </summary>
        private object GetPropertyAttributes(PropertyInfo prop, string attributeName)
        {
            foreach (var attr in prop.GetCustomAttributesData())
            {
                var name = attr.Constructor.DeclaringType.Name;

                if (attr.ConstructorArguments.Count == 1)
                {
                    if (name == attributeName || name == attributeName + "Attribute")
                        return attr.ConstructorArguments[0].Value;
                }
            }
            return null;
        }

        private void WriteValue(StreamWriter writer, string value)
        {
            // A value such as He said "hi" is written as "He said ""hi""" followed by the
            // separator, which follows every value on the line.
            writer.Write("\"");
            writer.Write(value.Replace("\"", "\"\""));
            writer.Write("\"" + _separator);
        }

        /// <summary>
        /// Reads the property from the item's runtime type; DateTime values become year-month-day
        /// hours:minutes:seconds with " UTC" appended, and nullable DateTime? falls through to
        /// ToString.
        /// </summary>
        public static string GetPropertyValue(object src, string propName)
        {
            var property = src.GetType().GetProperty(propName);
            if (property.PropertyType == typeof(DateTime))
            {
                object dateTimeObj = property.GetValue(src, null);
                if (dateTimeObj == null) return string.Empty;
                return ((DateTime)dateTimeObj).ToString("yyyy-MM-dd HH:mm:ss") + " UTC";
            }

            var value = property.GetValue(src, null);
            // A null value becomes an empty string.
            return value == null ? "" : value.ToString() ?? "";
        }
    }
}
