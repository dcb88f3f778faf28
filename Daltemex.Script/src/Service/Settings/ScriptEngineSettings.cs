/*
 * Keeps the script engine's switches (whether it runs tasks, and whether it logs successful and
 * failed runs) and loads them from the XML held by a data item. The processor subscribes to one
 * item at a time, and when AutomaticallyUpdateSettingsInstance is true each value change of that
 * item reloads the shared Instance. Values absent from the XML or not readable as booleans leave
 * the current setting unchanged, so the defaults of true survive a partial item.
 */
using System;
using System.Xml.Linq;
using Daltemex.Data;

namespace Daltemex.Script.Service.Settings
{
    /// <summary>
    /// The script engine's settings kept in its ScriptEngineSettings item: whether it runs
    /// tasks, and which runs it writes to the execution log. Instance is the engine's own.
    /// </summary>
    public class ScriptEngineSettings
    {
        /// <summary>
        /// The single object that the parameterless LoadSettings and the automatic reload write to.
        /// </summary>
        private static readonly ScriptEngineSettings _Instance = new ScriptEngineSettings();
        private bool _IsEnabled = true;

        public ScriptEngineSettings()
        {
            LogFailedRuns = true;
            LogSuccessfulRuns = true;
        }

        public static ScriptEngineSettings Instance
        {
            get { return _Instance; }
        }

        public event EventHandler IsEnabledChanged;

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                // IsEnabledChanged is raised only on an actual change, so reloading the same value
                // does not notify.
                if (_IsEnabled == value)
                {
                    return;
                }
                _IsEnabled = value;
                var handler = IsEnabledChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public bool LogFailedRuns { get; set; }

        public bool LogSuccessfulRuns { get; set; }
    }

    /// <summary>
    /// Loads the settings from the XML of the settings item:
    /// &lt;ScriptEngineSettings&gt;&lt;IsEnabled/&gt;&lt;LogFailedRuns/&gt;&lt;LogSuccessfulRuns/&gt;&lt;/ScriptEngineSettings&gt;;
    /// an empty item or a missing value keeps the setting as it is.
    /// </summary>
    public static class ScriptEngineSettingsProcessor
    {
        private static BackboneDataItem _ScriptEngineSettingsDataItem;
        private static bool _AutomaticallyUpdateSettingsInstance;

        public static BackboneDataItem ScriptEngineSettingsDataItem
        {
            get { return _ScriptEngineSettingsDataItem; }
            set
            {
                // Unsubscribes from the previous item before subscribing to the new one, so
                // reassigning, even the same item, never leaves two handlers; setting null just
                // detaches.
                if (_ScriptEngineSettingsDataItem != null)
                {
                    _ScriptEngineSettingsDataItem.ValueChanged -= ScriptEngineSettingsDataItem_ValueChanged;
                }
                _ScriptEngineSettingsDataItem = value;
                if (_ScriptEngineSettingsDataItem != null)
                {
                    _ScriptEngineSettingsDataItem.ValueChanged += ScriptEngineSettingsDataItem_ValueChanged;
                }
            }
        }

        /// <summary>When true, each change of the settings item is loaded into ScriptEngineSettings.Instance.</summary>
        public static bool AutomaticallyUpdateSettingsInstance
        {
            get { return _AutomaticallyUpdateSettingsInstance; }
            set { _AutomaticallyUpdateSettingsInstance = value; }
        }

        public static void LoadSettings()
        {
            if (ScriptEngineSettingsDataItem == null)
                throw new InvalidOperationException("The ScriptEngineSettingsDataItem property must be set before calling the parameterless version of LoadSettings()");

            LoadSettings(ScriptEngineSettingsDataItem, ScriptEngineSettings.Instance);
        }

        /// <exception cref="System.Xml.XmlException">The item holds text that is not XML.</exception>
        public static void LoadSettings(BackboneDataItem dataItem, ScriptEngineSettings settings)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            if (settings == null)
                throw new ArgumentNullException("settings");

            // A null or whitespace value returns without change, so an empty item keeps the
            // defaults or the last loaded values.
            var text = dataItem.Value == null ? null : dataItem.Value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // The root's name is not checked, so any element whose children carry the three names
            // is accepted; text that is not XML throws here, also when called from the
            // ValueChanged handler.
            var root = XElement.Parse(text);
            // IsEnabled is applied first, so IsEnabledChanged handlers run before the two log
            // flags are updated from the same XML.
            settings.IsEnabled = Read(root, "IsEnabled", settings.IsEnabled);
            settings.LogFailedRuns = Read(root, "LogFailedRuns", settings.LogFailedRuns);
            settings.LogSuccessfulRuns = Read(root, "LogSuccessfulRuns", settings.LogSuccessfulRuns);
        }

        private static bool Read(XElement root, string name, bool fallback)
        {
            bool value;
            var element = root.Element(name);
            // bool.TryParse ignores case, and the text is trimmed first, so " False " gives false;
            // a missing element or text such as "0" or "yes" returns fallback, the setting's
            // current value.
            return element != null && bool.TryParse(element.Value.Trim(), out value) ? value : fallback;
        }

        private static void ScriptEngineSettingsDataItem_ValueChanged(object sender, EventArgs e)
        {
            // Reloads only when automatic updating is on and an item is still assigned.
            if (AutomaticallyUpdateSettingsInstance && ScriptEngineSettingsDataItem != null)
            {
                LoadSettings();
            }
        }
    }
}
