using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Dialogs
{
    /// <summary>
    /// Provides a localized value converter between ScriptRunMode and their (en)enumerations in the properties file
    /// </summary>
    public sealed class RunModeToResourceStringConverter : IValueConverter
    {
        /// <summary>
        /// Returns a localized string based on a value from the ScriptRunMode enumeration
        /// </summary>
        /// <param name="value">A single or enumerable of ScriptRunMode values to convert</param>
        /// <param name="targetType">The expected return type of this method</param>
        /// <param name="parameter">The parameter (not used by this converter)</param>
        /// <param name="culture">The culture information (not used by this converter)</param>
        /// <returns>A single localized string or a list of localized strings that represent the run mode</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ScriptRunMode? mode = null;
            try
            {
                // An enum value boxed as ScriptRunMode always yields a value here, so HasValue is
                // always true once the cast runs.
                if (value is ScriptRunMode)
                {
                    mode = (ScriptRunMode) value;
                    if (mode.HasValue)
                    {
                        return ToLocalizedString(mode.Value);
                    }
                }
                if (value is IEnumerable<ScriptRunMode>)
                {
                    var result = new List<string>();
                    foreach (ScriptRunMode t in value as IEnumerable<ScriptRunMode>)
                    {
                        // Each element goes through its name rather than the switch, so both
                        // overloads must stay in step; a name with no match adds an empty string
                        // to the list instead of being dropped.
                        result.Add(ToLocalizedString(t.ToString()));
                    }
                    return result;
                }
                // Any other input, such as a string holding an enum name, is matched by name
                // ignoring case, e.g. "timed" gives the Timed text; unknown text gives an empty
                // string.
                return ToLocalizedString(value.ToString());
            }
            catch (Exception)
            {
                // ignored
            }
            // A null value makes value.ToString() throw, which lands here, so null input shows as
            // an empty string rather than failing the binding.
            return string.Empty;
        }

        /// <summary>
        /// Converts a ScriptRunMode to its localized string equivalent which is based on the string's enumeration name
        /// </summary>
        /// <param name="mode">The run mode to convert</param>
        /// <returns>The localized string</returns>
        private string ToLocalizedString(ScriptRunMode mode)
        {
            switch (mode)
            {
                case ScriptRunMode.Manual:
                    return Properties.Resources.RunModeManual;
                case ScriptRunMode.Timed:
                    return Properties.Resources.RunModeTimed;
                case ScriptRunMode.ValueChanged:
                    return Properties.Resources.RunModeValueChanged;
                case ScriptRunMode.PlayerManager:
                    return Properties.Resources.RunModePlayerManager;
                case ScriptRunMode.OnStartup:
                    return Properties.Resources.RunModeOnStartup;
                // Modes added to ScriptRunMode later show as empty text until a case and a
                // resource are added here and in the string overload.
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Converts a ScriptRunMode to its localized string equivalent which is based on the string's value
        /// </summary>
        /// <param name="mode">The run mode to convert</param>
        /// <returns>The localized string</returns>
        private string ToLocalizedString(string mode)
        {
            // Names come from the enum itself, so renaming a member changes which text matches
            // without touching this method.
            if (string.Compare(mode, ScriptRunMode.Manual.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Properties.Resources.RunModeManual;
            }
            if (string.Compare(mode, ScriptRunMode.Timed.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Properties.Resources.RunModeTimed;
            }
            if (string.Compare(mode, ScriptRunMode.ValueChanged.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Properties.Resources.RunModeValueChanged;
            }
            if (string.Compare(mode, ScriptRunMode.PlayerManager.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Properties.Resources.RunModePlayerManager;
            }
            if (string.Compare(mode, ScriptRunMode.OnStartup.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Properties.Resources.RunModeOnStartup;
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts a localized value back into its invariant ScriptRunMode enumeration
        /// </summary>
        /// <param name="value">The localized value</param>
        /// <param name="targetType">The type this method expects on return</param>
        /// <param name="parameter">A parameter (unused)</param>
        /// <param name="culture">The localization culture (unused)</param>
        /// <returns>The ScriptRunMode value mapped to the localized value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            // Null maps to Manual, the same fallback used for text that matches no resource.
            if (value == null)
                return ScriptRunMode.Manual;

            // Matching is exact and against the current resource strings, so text shown in one
            // language and read back under another falls through to Manual.
            if (stringValue == (Properties.Resources.RunModeManual))
            {
                return ScriptRunMode.Manual;
            }
            if (stringValue == (Properties.Resources.RunModeTimed))
            {
                return ScriptRunMode.Timed;
            }
            if (stringValue == (Properties.Resources.RunModeValueChanged))
            {
                return ScriptRunMode.ValueChanged;
            }
            if (stringValue == (Properties.Resources.RunModePlayerManager))
            {
                return ScriptRunMode.PlayerManager;
            }
            if (stringValue == (Properties.Resources.RunModeOnStartup))
            {
                return ScriptRunMode.OnStartup;
            }
            // Unmatched text, including non-string values and the empty string Convert returns for
            // unknown modes, becomes Manual, so a round trip can silently change the mode.
            return ScriptRunMode.Manual;
        }
    }
}
