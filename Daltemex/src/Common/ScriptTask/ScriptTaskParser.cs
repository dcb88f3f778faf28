namespace Daltemex.Common.ScriptTask
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Helper class to parse XML for values from the Script Task definition.
    /// </summary>
    public static class ScriptTaskParser
    {
        /// <summary>
        /// The scriptname XML node
        /// </summary>
        public const string SCRIPTNAME = "ScriptName";
        /// <summary>
        /// The sheet offset indicator character.
        /// </summary>
        /// <remarks>This will only appear in a sheet number.  In an xml file it is not allowd so we give different escaped versions</remarks>
        public const string SHEETOFFSEINDICATOR = "^";
        /// <summary>
        /// The watched locators xml node
        /// </summary>
        public const string WATCHEDLOCATORSNAME = "WatchedLocators";
        /// <summary>
        /// The watched locator xml node
        /// </summary>
        public const string WATCHEDLOCATORNAME = "WatchedLocator";

        /// <summary>
        /// Gets the script locator string from the raw taskdefinition xml.
        /// </summary>
        /// <param name="rawTaskDefinition">The raw task xml.</param>
        /// <returns>ScriptLocator string if found, null otherwise</returns>
        public static string GetScriptLocator(string rawTaskDefinition)
        {
            try
            {
                if (string.IsNullOrEmpty(rawTaskDefinition)) return null;
                XElement rootNode = XElement.Parse(rawTaskDefinition);
                
                return rootNode.Descendants(SCRIPTNAME).Select(el => el).First().Value;
            }
            catch (Exception)
            {
                Trace.TraceError("Failed to parse task definition XML {0}", rawTaskDefinition);
            }

            return null;
        }

        /// <summary>
        /// Gets the ScriptNameElement from the given XML document.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns></returns>
        public static XmlNode GetScriptNameElement(XmlDocument xmlDoc)
        {
            try
            {
                if (xmlDoc == null) return null;

                XmlElement docElem = xmlDoc.DocumentElement;

                if (docElem == null) return null;

                XmlNodeList scriptNameEle = xmlDoc.GetElementsByTagName(SCRIPTNAME);
                return scriptNameEle.Cast<XmlNode>().ToList().FirstOrDefault();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                Trace.TraceError("Failed to get script name xml element {0}", e);
            }

            return null;
        }

        /// <summary>
        /// Gets the WatchedLocatorElement from the given XML document.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns></returns>
        public static XmlNode[] GetWatchedLocatorsElements(XmlDocument xmlDoc)
        {
            try
            {
                if (xmlDoc == null) return null;

                XmlElement docElem = xmlDoc.DocumentElement;

                if (docElem == null) return null;

                XmlNode watchedLocatorsParent = xmlDoc.GetElementsByTagName(WATCHEDLOCATORSNAME)
                    .Cast<XmlNode>().FirstOrDefault();

                var watchedLocatorElements = watchedLocatorsParent.ChildNodes.Cast<XmlNode>().Where(n => string.Compare(n.Name, WATCHEDLOCATORNAME, StringComparison.OrdinalIgnoreCase) == 0);
                return watchedLocatorElements.ToArray();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                Trace.TraceError("Failed to get watched locators xml elements {0}", e);
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified Locator string has a sheet offset specified.
        /// </summary>
        /// <param name="locatorString">The locator string.</param>
        /// <returns></returns>
        public static bool LocatorHasSheetOffsetSettings(string locatorString)
        {
            if (string.IsNullOrEmpty(locatorString)) return false;

            // NOTE - The index has to be more than 0.
            // This is so the DateTime assets don't break the check.
            return locatorString.IndexOf(SHEETOFFSEINDICATOR, StringComparison.OrdinalIgnoreCase) > 0;
        }
    }
}
