/*
 * Records a module item the user opened, with when it was last used and whether it is pinned. It
 * writes and reads the record as one RecentItem XML element through IXmlSerializable. Each
 * attribute that WriteXml writes, ReadXml reads back, and LastUsed is stored in UTC in a fixed
 * invariant format.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Daltemex.Module.Services;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.RecentItems
{
    public class RecentItem : BasicItem, IXmlSerializable       // Recent items are serialized to XML
    {
        #region Properties

        public DateTime LastUsed
        {
            get { return DateTime; }
            set { DateTime = value; }
        }

        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion

        #region Constructors

        /// <summary>
        /// New items are stamped with the current local time; ReadXml assigns dateTime again after
        /// parsing.
        /// </summary>
        public RecentItem()     // We can not remove this constructor
        {
            dateTime = DateTime.Now;
        }

        /// <summary>
        /// Copies display data from the source item, always starts enabled, and stamps the current
        /// time as the last use.
        /// </summary>
        public RecentItem(BasicItem item)
        {
            ModuleName = item.ModuleName;
            text = item.Text;
            path = item.Path;
            IsSet = item.IsSet;
            enabled = true;
            dateTime = DateTime.Now;
            icon = item.Icon;
            mediumIcon = item.MediumIcon;
        }

        #endregion

        #region Methods

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // A reader not positioned on a RecentItem start element is left where it is.
            if (!reader.IsStartElement("RecentItem"))
                return;

            ModuleName = reader.GetAttribute("ModuleName");
            Text = reader.GetAttribute("Text");
            Path = reader.GetAttribute("Path");
            // Pinned holds IsSet as written by bool.ToString, "True" or "False", which bool.Parse
            // accepts.
            IsSet = bool.Parse(reader.GetAttribute("Pinned"));
            string lastUsed = reader.GetAttribute("LastUsed");

            try
            {
                DateTime dateTime;

                // AssumeUniversal without AdjustToUniversal turns the stored UTC text into local
                // time, matching WriteXml; at UTC+2, a stored 12:00:00 reads back as 14:00:00
                // local.
                DateTime.TryParseExact(
                    lastUsed,
                    DateTimeFormat,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal,
                    out dateTime);

                this.dateTime = dateTime;
            }
            catch (Exception)
            {
                // Leave the value alone
            }

            // Skip moves past the whole element, so the caller's reader continues at the next
            // sibling.
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RecentItem");

            writer.WriteAttributeString("ModuleName", ModuleName);
            writer.WriteAttributeString("Text", Text);
            writer.WriteAttributeString("Path", Path);
            writer.WriteAttributeString("Pinned", IsSet.ToString());
            // The time is written in UTC with the invariant culture, so the text does not depend
            // on the machine's time zone or locale.
            string lastUsed = LastUsed.ToUniversalTime().ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            writer.WriteAttributeString("LastUsed", lastUsed);

            writer.WriteEndElement();
        }

        #endregion
    }
}
