using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Daltemex.Data;
using Daltemex.Script.Extensions;

namespace Daltemex.Script.Editor.Module
{
    /// <summary>
    /// This class in intended to serialize and deserialize the settings for the ScriptEditor to and from a persistent
    /// backuing store in the Moxie Database. This class makes no attempt to save or restore any preferences to the
    /// system's registry.
    /// </summary>
    public static class ScriptEditorSettingsProcessor
    {
        private static BackboneDataItem _ScriptEditorSettingsDataItem = null;
        
        /// <summary>
        /// Notifies that a different BackboneDataItem object was assigned for this class to use when reading and writing script editor settings
        /// </summary>
        public static event EventHandler ScriptEditorSettingsDataItemChanged;
        private static void OnScriptEditorSettingsDataItemChanged()
        {
            if (ScriptEditorSettingsDataItemChanged != null)
                ScriptEditorSettingsDataItemChanged(null, new EventArgs());
        }
        
        /// <summary>
        /// This event is fired whenever the settings get saved via an explicit call to the parameterless SaveSettings overload
        /// </summary>
        public static event EventHandler SettingsSaved;
        private static void OnSettingsSaved()
        {
            if (SettingsSaved != null)
                SettingsSaved(null, new EventArgs());
        }

        /// <summary>
        /// Indicates that the script editor settings in the current backing store were loaded E.G. when the parameterless LoadSettings overload is explicitly called
        /// </summary>
        public static event EventHandler SettingsLoaded;
        private static void OnSettingsLoaded()
        {
            if (SettingsLoaded != null)
                SettingsLoaded(null, new EventArgs());
        }

        /// <summary>
        /// This property gets and sets the data item in which all of the settings specific to the Script Editor are stored
        /// </summary>
        public static BackboneDataItem ScriptEditorSettingsDataItem
        { 
            get
            {
                return _ScriptEditorSettingsDataItem;
            }
            set
            {
                _ScriptEditorSettingsDataItem = value; 
                OnScriptEditorSettingsDataItemChanged();
            }
        }

        /// <summary>
        /// The parameterless overload of LoadSettings requires that the ScriptEditorSettingsDataItem already be set. The settings found therein 
        /// are loaded into the single instance of the settings singleton for use throughout the Script Editor
        /// </summary>
        public static void LoadSettings()
        {
            if (ScriptEditorSettingsDataItem == null)
                throw new InvalidOperationException("The ScriptEditorSettingsDataItem property must be set before calling the parameterless version of LoadSettings()");

            LoadSettings(ScriptEditorSettingsDataItem, ScriptEditorSettings.Instance);
            OnSettingsLoaded();
        }

        /// <summary>
        /// This is hte core implementation for deserializing script editors setting from the specified data item into the specified settings instance
        /// </summary>
        private static void LoadSettings(BackboneDataItem dataItem, ScriptEditorSettings settings)
        {
            if (dataItem == null)
                throw new ArgumentNullException();

            if (settings == null)
                throw new ArgumentNullException();

            // An empty stored value leaves every setting at its current value, so a new data item
            // keeps the defaults instead of failing.
            var backingStoreString = dataItem.Value.ToString();
            if (!String.IsNullOrEmpty(backingStoreString))
            {
                try
                {
                    var xml = new XmlDocument();
                    xml.LoadXml(backingStoreString);

                    // Every element must be present; a missing one makes the indexer return null
                    // and the load throws, possibly after earlier settings were already applied.
                    settings.FontFamily = new FontFamily(xml["ScriptEditorSettings"]["FontFamily"].InnerText);
                    // Parsed with the current culture to match FontSize.ToString() in
                    // GetXmlString, so a value saved under one decimal separator may not parse
                    // under another.
                    settings.FontSize = double.Parse(xml["ScriptEditorSettings"]["FontSize"].InnerText);
                    // The stored text must be the exact name of a FontStyles property, as written
                    // by FontStyle.ToString() when saving.
                    settings.FontStyle = GetFontStyle(xml["ScriptEditorSettings"]["FontStyle"].InnerText);
                    // The stored text must match a FontWeights property name exactly and
                    // case-sensitively, for example "Bold".
                    settings.FontWeight = GetFontWeight(xml["ScriptEditorSettings"]["FontWeight"].InnerText);
                    settings.ShowLineNumbers = Boolean.Parse(xml["ScriptEditorSettings"]["ShowLineNumbers"].InnerText);
                    // Colors are stored in the "#AARRGGBB" form produced by Color.ToString(), for
                    // example "#FF808080", which ColorConverter reads back.
                    settings.LineNumbersForeground = (Color)ColorConverter.ConvertFromString(xml["ScriptEditorSettings"]["LineNumbersForeground"].InnerText);
                    settings.LineNumbersBackground = (Color)ColorConverter.ConvertFromString(xml["ScriptEditorSettings"]["LineNumbersBackground"].InnerText);
                }
                catch (Exception)
                {
                    // The rethrow keeps the original stack, so callers see XML, format and lookup
                    // errors unchanged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps a property name of FontStretches to its value by reflection; any name without a
        /// matching property throws ArgumentException.
        /// </summary>
        private static FontStretch GetFontStretch(string name)
        {
            var itemResult = typeof(FontStretches).GetProperties(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(
                item => item.PropertyType == typeof(FontStretch) && item.Name == name);

            if (itemResult != null)
                return (FontStretch)itemResult.GetValue(typeof(ScriptEditorSettingsProcessor), null);

            throw new ArgumentException();
        }

        /// <summary>
        /// Uses the same reflection lookup as GetFontStretch, applied to FontWeights.
        /// </summary>
        private static FontWeight GetFontWeight(string name)
        {
            var itemResult = typeof(FontWeights).GetProperties(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(
                item => item.PropertyType == typeof(FontWeight) && item.Name == name);

            if (itemResult != null)
                return (FontWeight)itemResult.GetValue(typeof(ScriptEditorSettingsProcessor), null);

            throw new ArgumentException();
        }

        /// <summary>
        /// Uses the same reflection lookup as GetFontStretch, applied to FontStyles.
        /// </summary>
        private static FontStyle GetFontStyle(string name)
        {
            var itemResult = typeof(FontStyles).GetProperties(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(
                item => item.PropertyType == typeof(FontStyle) && item.Name == name);

            if (itemResult != null)
                return (FontStyle)itemResult.GetValue(typeof(ScriptEditorSettingsProcessor), null);

            throw new ArgumentException();
        }

        /// <summary>
        /// The parameterless overload of SaveSettings requires that the ScriptEditorSettingsDataItem already be set. The settings currently found in the 
        /// settings singleton in use throughout the script editor are serialized to the data item.
        /// </summary>
        public static void SaveSettings()
        {
            if (ScriptEditorSettingsDataItem == null)
                throw new InvalidOperationException("The ScriptEditorSettingsDataItem property must be set before calling the parameterless version of SaveSettings()");

            SaveSettings(ScriptEditorSettingsDataItem, ScriptEditorSettings.Instance);
            OnSettingsSaved();
        }

        /// <summary>
        /// This is the core implementation for serializing script editors settings from the specified settings instance to the specified data item. The data 
        /// item is set with an xml string that is a snapshot of the settings at time of this call.
        /// </summary>
        private static void SaveSettings(BackboneDataItem dataItem, ScriptEditorSettings settings)
        {
            if (dataItem == null)
                throw new ArgumentNullException();

            if (settings == null)
                throw new ArgumentNullException();

            string xmlString = GetXmlString(settings);
            // The type is set before the value so the item holds the XML as a string.
            dataItem.DataType = BackboneDataType.StringDataType;
            dataItem.Value = xmlString;
        }

        /// <summary>
        /// This convenience helper method allows the returning of the xml string for the current state of settings in use throughout the script editor
        /// </summary>
        public static string GetXmlString()
        {
            return GetXmlString(ScriptEditorSettings.Instance);
        }

        /// <summary>
        /// This is the implementation for preparing the 'snapshot' of settings to be stored. This string is generated by building an xml document
        /// and serializing it to a string.
        /// </summary>
        private static string GetXmlString(ScriptEditorSettings settings)
        {
            // Element names and order must stay in step with the reads in LoadSettings, since that
            // method looks each element up by name.
            var xml = new XmlDocument();

            var rootNode = xml.CreateElement("ScriptEditorSettings");
            xml.AppendChild(rootNode);

            var node = xml.CreateElement("FontFamily");
            // Source keeps the family name string that the FontFamily constructor in LoadSettings
            // accepts.
            node.InnerText = settings.FontFamily.Source;
            rootNode.AppendChild(node);

            node = xml.CreateElement("FontSize");
            // Culture-dependent text; see the matching double.Parse in LoadSettings.
            node.InnerText = settings.FontSize.ToString();
            rootNode.AppendChild(node);

            node = xml.CreateElement("FontStyle");
            node.InnerText = settings.FontStyle.ToString();
            rootNode.AppendChild(node);

            node = xml.CreateElement("FontWeight");
            node.InnerText = settings.FontWeight.ToString();
            rootNode.AppendChild(node);

            node = xml.CreateElement("ShowLineNumbers");
            node.InnerText = settings.ShowLineNumbers.ToString();
            rootNode.AppendChild(node);

            node = xml.CreateElement("LineNumbersForeground");
            node.InnerText = settings.LineNumbersForeground.ToString();
            rootNode.AppendChild(node);

            node = xml.CreateElement("LineNumbersBackground");
            node.InnerText = settings.LineNumbersBackground.ToString();
            rootNode.AppendChild(node);

            return xml.GetXmlString();
        }
    }
}
