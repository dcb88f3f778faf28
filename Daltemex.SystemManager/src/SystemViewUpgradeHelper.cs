/*
 * Upgrades a saved system-view XML document in place according to the Version attribute on its
 * root. TryUpgrade reads that version, and for versions below 6.9, or exactly 6.9 with build 4297,
 * it runs the nested upgrade. That upgrade first increments every integer column name under
 * Columns. Then, if no column is named 0, it raises every column index by one and inserts a new
 * first column named 0 at index 0. TryUpgrade returns false only when the Version attribute is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.SystemManager
{
    public static class SystemViewUpgradeHelper
    {
        private const string VersionAttribute = "Version";

        public static bool TryUpgrade(XElement rootElement)
        {
            Version version;
            if (!TryGetVersion(rootElement, out version))
            {
                return false;
            }

            // Release versions are 4 digits format major.minor.build.buildrevision
            if ( version.Major < 6 || ( version.Major == 6 && ( version.Minor < 9 || ( version.Minor == 9 && version.Build == 4297) ) ) )
            {
                // Version 6.09 Build 4297
                Version6_09AddConnected.Upgrade(rootElement);
            }

            // True means a version was read, whether or not any upgrade step ran; for example a
            // document at 7.0 returns true and is left unchanged.
            return true;
        }

        private static bool TryGetVersion(XElement rootElement, out Version version)
        {
            XAttribute attribute = rootElement.Attribute(VersionAttribute);

            if (attribute != null)
            {
                // The Version constructor throws on a string it cannot parse, such as "6", so a
                // malformed attribute surfaces as an exception rather than a false return.
                version = new Version(attribute.Value);

                return true;
            }

            version = null;
            return false;

        }

        private static class Version6_09AddConnected
        {
            public static void Upgrade(XElement root)
            {
                XElement columns = root.Element("Columns");

                // Names are incremented before the zero-name check below, so a column named 0
                // beforehand is named 1 by the time the check runs.
                MapColumnNames(columns);

                EnsureConnectedColumnIsShowing(columns);
            }

            private static void EnsureConnectedColumnIsShowing(XElement columnsNode)
            {
                // This is a lazy query, so Any and the shift loop each enumerate the children
                // again; the new column is added after the shift, so its columnIndex of 0 is not
                // incremented.
                var columns = columnsNode.Elements("column");

                if (DoesTheConnectedColumnAlreadyExist(columns))
                {
                    ShiftColumnsToMakeSpaceForConnectedColumn(columns);

                    AddConnectedColumn(columnsNode);
                }
            }

            private static bool DoesTheConnectedColumnAlreadyExist(IEnumerable<XElement> columns)
            {
                // Returns true when no column's name parses as the integer 0, and that true result
                // is the case that triggers the shift and insert.
                return !columns.Any(c => IsNameZero(c));
            }

            private static void ShiftColumnsToMakeSpaceForConnectedColumn(IEnumerable<XElement> columns)
            {
                foreach (XElement column in columns)
                {
                    IncrementAttribute(column, "columnIndex");
                }
            }

            private static void AddConnectedColumn(XElement columnsNode)
            {
                // AddFirst places the element first in document order, which matches its
                // columnIndex of 0.
                columnsNode.AddFirst(new XElement("column",
                    new XAttribute("name", 0),
                    new XAttribute("columnIndex", 0),
                    new XAttribute("sort", string.Empty),
                    new XAttribute("width", "Auto")));
            }

            private static bool IsNameZero(XElement column)
            {
                int nameAttribute;
                XAttribute name = column.Attribute("name");
                // A missing or non-integer name, such as "Status", counts as not zero.
                return name != null && int.TryParse(name.Value, out nameAttribute) && nameAttribute == 0;
            }

            private static void MapColumnNames(XElement columns)
            {
                var columnsElement = columns.Elements("column");

                foreach (XElement column in columnsElement)
                {
                    IncrementAttribute(column, "name");
                }
            }

            private static void IncrementAttribute(XElement column, string attributeName)
            {
                XAttribute name = column.Attribute(attributeName);
                int id;
                // Attributes that are absent or not integers are left as they are; an integer
                // value such as "3" becomes "4".
                if (name != null && int.TryParse(name.Value, out id))
                {
                    name.Value = (id + 1).ToString();
                }
            }


        }


    }
}
