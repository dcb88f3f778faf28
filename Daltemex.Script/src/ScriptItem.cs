/*
 * Holds a script's code, description, change details and variables as a ScriptItem, and converts
 * it to and from its XML text. GetScriptItem and RefreshScriptItem read text: XML whose root is
 * named ScriptItem fills the properties from its child elements, while any other text becomes the
 * code alone. GetXml writes every property back, with dates in round-trip form that ReadDate
 * parses back with their kind. Each property setter raises PropertyChanged, so refreshing an
 * existing item notifies its bound users one property at a time.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.Script
{
    /// <summary>
    /// A script as the data server keeps it in a script item: the code, its description, who
    /// changed it and when, and its variables. Stored as the XML ScriptItemProcessor reads and
    /// writes (root "ScriptItem", the code in its "Script" element).
    /// </summary>
    public class ScriptItem : INotifyPropertyChanged
    {
        /// <summary>
        /// String fields start empty and their setters turn null into empty, so readers and GetXml
        /// never see null text.
        /// </summary>
        private string _Script = string.Empty;
        private string _Description = string.Empty;
        private DateTime? _CreatedDateTime;
        private DateTime? _LastModifiedDateTime;
        private string _LastModifiedMoxieVersion = string.Empty;
        private string _ModifiedBy = string.Empty;
        /// <summary>
        /// Readonly and exposed without a setter, so the same collection lives as long as the item
        /// and RefreshScriptItem refills it in place.
        /// </summary>
        private readonly ScriptItemVariableCollection _Variables = new ScriptItemVariableCollection();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Script
        {
            get { return _Script; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set { _Script = value ?? string.Empty; OnPropertyChanged("Script"); }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value ?? string.Empty; OnPropertyChanged("Description"); }
        }

        public DateTime? CreatedDateTime
        {
            get { return _CreatedDateTime; }
            set { _CreatedDateTime = value; OnPropertyChanged("CreatedDateTime"); }
        }

        public DateTime? LastModifiedDateTime
        {
            get { return _LastModifiedDateTime; }
            set { _LastModifiedDateTime = value; OnPropertyChanged("LastModifiedDateTime"); }
        }

        public string LastModifiedMoxieVersion
        {
            get { return _LastModifiedMoxieVersion; }
            set { _LastModifiedMoxieVersion = value ?? string.Empty; OnPropertyChanged("LastModifiedMoxieVersion"); }
        }

        public string ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value ?? string.Empty; OnPropertyChanged("ModifiedBy"); }
        }

        public ScriptItemVariableCollection Variables
        {
            get { return _Variables; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Reads and writes the XML of a script item. Text that is not script-item XML is taken as
    /// the bare code of a script.
    /// </summary>
    public static class ScriptItemProcessor
    {
        public const string RootElementName = "ScriptItem";

        /// <summary>
        /// A new item filled through RefreshScriptItem: null or non-XML text gives an item whose
        /// Script is that text (empty for null), with all other properties at their defaults.
        /// </summary>
        public static ScriptItem GetScriptItem(string contents)
        {
            var item = new ScriptItem();
            RefreshScriptItem(contents, item);
            return item;
        }

        /// <summary>Fills the existing item from the stored text, so its users keep the same object.</summary>
        public static void RefreshScriptItem(string contents, ScriptItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Plain code path: only Script is replaced, and Description, dates, author and
            // variables keep whatever the item held before.
            if (!IsValidScriptItemXml(contents))
            {
                item.Script = contents ?? string.Empty;
                return;
            }
            var root = XElement.Parse(contents);
            // Casting a missing element to string gives null, which falls back to empty; a present
            // element gives its text content.
            item.Script = (string)root.Element("Script") ?? string.Empty;
            item.Description = (string)root.Element("Description") ?? string.Empty;
            item.CreatedDateTime = ReadDate(root.Element("CreatedDateTime"));
            item.LastModifiedDateTime = ReadDate(root.Element("LastModifiedDateTime"));
            item.LastModifiedMoxieVersion = (string)root.Element("LastModifiedMoxieVersion") ?? string.Empty;
            item.ModifiedBy = (string)root.Element("ModifiedBy") ?? string.Empty;
            // Cleared first so a refresh replaces the variables rather than appending to those of
            // an earlier load.
            item.Variables.Clear();
            var variables = root.Element("Variables");
            if (variables != null)
            {
                foreach (var variable in variables.Elements("Variable"))
                {
                    // Each Variable element supplies Type, Name and Value attributes; a missing
                    // Value becomes empty, while a missing Type or Name is passed on as null.
                    item.Variables.Add((string)variable.Attribute("Type"), (string)variable.Attribute("Name"), (string)variable.Attribute("Value") ?? string.Empty);
                }
            }
        }

        /// <summary>True when the text is XML with a ScriptItem root.</summary>
        public static bool IsValidScriptItemXml(string contents)
        {
            // Text that does not start with '<' after leading whitespace is taken as code without
            // trying the parser, so ordinary scripts never reach the exception path.
            if (string.IsNullOrWhiteSpace(contents) || !contents.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                return false;
            }
            try
            {
                // Only the local name is compared; for example "<Other/>" parses but returns
                // false, so that XML is kept as script code.
                return XElement.Parse(contents).Name.LocalName == RootElementName;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }

        public static string GetXml(ScriptItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Variables with a null Type, Name or Value are written with empty attributes, which
            // read back as empty strings rather than null.
            var root = new XElement(RootElementName,
                new XElement("Script", item.Script),
                new XElement("Description", item.Description),
                new XElement("CreatedDateTime", WriteDate(item.CreatedDateTime)),
                new XElement("LastModifiedDateTime", WriteDate(item.LastModifiedDateTime)),
                new XElement("LastModifiedMoxieVersion", item.LastModifiedMoxieVersion),
                new XElement("ModifiedBy", item.ModifiedBy),
                new XElement("Variables", item.Variables.Select(v => new XElement("Variable",
                    new XAttribute("Type", v.Type ?? string.Empty), new XAttribute("Name", v.Name ?? string.Empty), new XAttribute("Value", v.Value ?? string.Empty)))));
            return root.ToString();
        }

        private static DateTime? ReadDate(XElement element)
        {
            DateTime value;
            // Parsed with the invariant culture and RoundtripKind, so the "o" text from WriteDate
            // keeps its UTC, local or unspecified kind; the empty element written for a null date,
            // or any unparsable text, yields null.
            if (element == null || !DateTime.TryParse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return null;
            }
            return value;
        }

        private static string WriteDate(DateTime? value)
        {
            return value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
