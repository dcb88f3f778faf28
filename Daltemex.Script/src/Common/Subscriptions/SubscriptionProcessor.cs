using Daltemex.BackboneShared;
using Daltemex.Data;
using System;
using System.Linq;
using System.Xml;

namespace Daltemex.Script.Common.Subscriptions {
    /// <summary>
    /// Manage the list of shared file subscriptions.
    /// </summary>
    public static class SubscriptionProcessor {
        //--------------------------------------------------------------------------

        #region Public Static Properties
        /// <summary>
        /// Gets or sets the Subscriptions.xml file path.
        /// </summary>
        public static string SubscriptionsFilePath { get; set; }
        #endregion Public Static Properties

        #region Public Static Functions

        /// <summary>
        /// Saves the subscriptions to the 'SubscriptionsFilePath' file if specified.
        /// </summary>
        /// <param name="subscriptions">An array holding the list of subscriptions to save.</param>
        public static void SaveSubscriptions(Subscription[] subscriptions) {
            // A blank path is refused rather than writing to an unnamed file.
            if (string.IsNullOrWhiteSpace(SubscriptionsFilePath)) {
                throw new InvalidOperationException();
            }
            SaveSubscriptions(SubscriptionsFilePath, subscriptions);
        }

        /// <summary>
        /// Saves the subscriptions to the 'SubscriptionsFilePath' file if specified.
        /// </summary>
        /// <param name="subscriptions">A <see cref="SubscriptionCollection"/> holding the list of subscriptions to save.</param>
        public static void SaveSubscriptions(SubscriptionCollection subscriptions) {
            SaveSubscriptions(subscriptions.ToArray());
        }

        /// <summary>
        /// Saves the subscriptions to the specifed file.
        /// </summary>
        /// <param name="filename">The full path to the file save as.</param>
        /// <param name="subscriptions">An array holding the list of subscriptions to save.</param>
        public static void SaveSubscriptions(string filename, Subscription[] subscriptions) {
            //Create new xml document
            XmlDocument xmlDocument = new XmlDocument();

            //create version
            XmlDeclaration xmldecl;
            // Declares UTF-8 so paths with non-ASCII characters load back unchanged.
            xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDocument.AppendChild(xmldecl);

            //build a node
            XmlNode rootNode = xmlDocument.CreateElement("Subscriptions");
            xmlDocument.AppendChild(rootNode);

            //We do not want to save any Subscriptions whose FullPath is an empty string
            foreach(var sub in subscriptions.Where(item => !String.IsNullOrWhiteSpace(item.FullPath))) {
                XmlNode child = xmlDocument.CreateElement("Subscription");
                rootNode.AppendChild(child);
                // The attribute is always written, empty when DateTime is null, so loading can
                // read it without a null check.
                XmlAttribute dateTimeAttribute = xmlDocument.CreateAttribute("DateTime");
                if (sub.DateTime != null) {
                    // Seconds precision, no time zone; for example 2:05:09 PM on the 3rd of March
                    // is written as "yyyy-03-03 14:05:09". Milliseconds are lost on a round trip.
                    dateTimeAttribute.InnerText = sub.DateTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                child.Attributes.Append(dateTimeAttribute);

                XmlAttribute fullPathAttribute = xmlDocument.CreateAttribute("FullPath");
                // Always true here because of the filter above.
                if (!String.IsNullOrWhiteSpace(sub.FullPath)) {
                    fullPathAttribute.InnerText = sub.FullPath;
                }
                child.Attributes.Append(fullPathAttribute);
            }

            //save the document
            xmlDocument.Save(filename);
        }

        /// <summary>
        /// Saves the subscriptions to the specifed file.
        /// </summary>
        /// <param name="filename">The full path to the file save as.</param>
        /// <param name="subscriptions">A <see cref="SubscriptionCollection"/> holding the list of subscriptions to save.</param>
        public static void SaveSubscriptions(string filename, SubscriptionCollection subscriptions) {
            SaveSubscriptions(filename, subscriptions.ToArray());
        }

        /// <summary>
        /// Loads a list of subscriptions from the 'SubscriptionsFilePath' file if it is specified.
        /// </summary>
        /// <returns>A <see cref="SubscriptionCollection"/> with the loaded subscriptions.</returns>
        public static SubscriptionCollection LoadSubscriptions() {
            // Same rule as saving: a blank path throws before any file access.
            if (string.IsNullOrWhiteSpace(SubscriptionsFilePath)) {
                throw new InvalidOperationException();
            }
            return LoadSubscriptions(SubscriptionsFilePath);
        }

        /// <summary>
        /// Load the subscriptions frome the specified file.
        /// </summary>
        /// <param name="path">The full path of the subscription xml file to load.</param>
        /// <returns>The list of loaded <see cref="SubscriptionCollection"/>.</returns>
        public static SubscriptionCollection LoadSubscriptions(string path) {
            //Create new xml document
            XmlDocument xmlDocument = new XmlDocument();
            // Throws if the file is missing or not well-formed XML.
            xmlDocument.Load(path);

            SubscriptionCollection subs = new SubscriptionCollection();
            // Expects a root element named Subscriptions; any other root makes the indexer return
            // null and this line throws. Every child node is read, so comments or text nodes under
            // the root would fail on the attribute lookups.
            foreach (XmlNode subNode in xmlDocument["Subscriptions"].ChildNodes) {
                Subscription sub = new Subscription();
                DateTime parsedDateTime = new DateTime();
                // An empty or unparsable DateTime leaves sub.DateTime unset rather than failing.
                // Parsing uses the current culture.
                if (DateTime.TryParse(subNode.Attributes["DateTime"].InnerText, out parsedDateTime)) {
                    sub.DateTime = parsedDateTime;
                }
                // A child without a FullPath attribute throws here.
                sub.FullPath = subNode.Attributes["FullPath"].InnerText;
                subs.Add(sub);
            }
            return subs;

        }


        #endregion Public Static Private Functions
    }
}
