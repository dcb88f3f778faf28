/*
 * Holds static lookup tables for application properties: the locator suffix for each property
 * name, whether scripts may change the property, and the default property lists fetched for each
 * application type. The helpers read these tables to check names, build or strip locators, and
 * compare requested property lists, all ignoring case. Computer maps to a label instead of a Data
 * or Settings path, so BuildLocatorForItem builds no locator for it.
 */
using System;
using System.Collections.Generic;

using Daltemex.IdType.IdTypeConstants;
using System.Linq;

namespace Daltemex.Script.Api.Concrete.V3
{
    internal static class MoxieAppPropertyMap
    {
        /// <summary>
        /// This is the suffix for Computer in AllPropertiesMap, the only entry outside the Data and
        /// Settings branches.
        /// </summary>
        internal const string ComputerMapLabel = "ComputerCalculated";

        /// <summary>
        /// Each suffix is appended directly to an application locator, so each one starts with the
        /// '|' separator. Keys ignore case, and a duplicate key among the property names would
        /// throw when the class is initialized.
        /// </summary>
        internal static Dictionary<string, string> AllPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { MoxieApplicationProperty.Instance.Computer, $"|{ComputerMapLabel}" },
            { MoxieApplicationProperty.Instance.Connected, "|Data|Connected" },
            { MoxieApplicationProperty.Instance.CurrentStatus, "|Data|Current Status" },
            { MoxieApplicationProperty.Instance.ScriptStatus, "|Data|ScriptStatus" },
            { MoxieApplicationProperty.Instance.Location, "|Data|Location" },
            { MoxieApplicationProperty.Instance.Name, "|Data|Name" },
            { MoxieApplicationProperty.Instance.Version, "|Data|Version" },
            { MoxieApplicationProperty.Instance.FreeSpace, "|Data|Hard Drive|Free Space" },
            { MoxieApplicationProperty.Instance.TotalSize, "|Data|Hard Drive|Total Size" },
            { MoxieApplicationProperty.Instance.CurrentProgress, "|Data|Current Progress" },
            { MoxieApplicationProperty.Instance.PlayerID, "|Data|Player ID" },
            { MoxieApplicationProperty.Instance.Column, "|Settings|Offsets|Column" },
            { MoxieApplicationProperty.Instance.Row, "|Settings|Offsets|Row" },
            { MoxieApplicationProperty.Instance.Sheet, "|Settings|Offsets|Sheet" },
            { MoxieApplicationProperty.Instance.Top, "|Settings|Window|Top" },
            { MoxieApplicationProperty.Instance.Left, "|Settings|Window|Left" },
            { MoxieApplicationProperty.Instance.Width, "|Settings|Window|Width" },
            { MoxieApplicationProperty.Instance.Height, "|Settings|Window|Height" },
            { MoxieApplicationProperty.Instance.State, "|Settings|Window|State" },
            { MoxieApplicationProperty.Instance.Style, "|Settings|Window|Style" },
            { MoxieApplicationProperty.Instance.Lock, "|Settings|Window|Lock" },
            { MoxieApplicationProperty.Instance.MouseCursor, "|Settings|Window|Mouse Cursor" },
            { MoxieApplicationProperty.Instance.Config, "|Settings|Config" },
            { MoxieApplicationProperty.Instance.CurrentSchedule, "|Settings|Current Schedule" },
            { MoxieApplicationProperty.Instance.Logging, "|Settings|Logging" },
            { MoxieApplicationProperty.Instance.Monitor, "|Settings|Monitor" }
        };

        /// <summary>
        /// A name missing from this map counts as read-only in CanItemValueBeUpdated. Data entries
        /// and Computer are read-only except Name, and every Settings entry is writable.
        /// </summary>
        internal static Dictionary<string, bool> PropertiesReadWriteMap = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase)
        {
            { MoxieApplicationProperty.Instance.Computer, false },
            { MoxieApplicationProperty.Instance.Connected, false },
            { MoxieApplicationProperty.Instance.CurrentStatus, false },
            { MoxieApplicationProperty.Instance.ScriptStatus, false },
            { MoxieApplicationProperty.Instance.Location, false },
            { MoxieApplicationProperty.Instance.Name, true },
            { MoxieApplicationProperty.Instance.Version, false },
            { MoxieApplicationProperty.Instance.FreeSpace, false },
            { MoxieApplicationProperty.Instance.TotalSize, false },
            { MoxieApplicationProperty.Instance.CurrentProgress, false },
            { MoxieApplicationProperty.Instance.PlayerID, false },
            { MoxieApplicationProperty.Instance.Column, true },
            { MoxieApplicationProperty.Instance.Row, true },
            { MoxieApplicationProperty.Instance.Sheet, true },
            { MoxieApplicationProperty.Instance.Top, true },
            { MoxieApplicationProperty.Instance.Left, true },
            { MoxieApplicationProperty.Instance.Width, true },
            { MoxieApplicationProperty.Instance.Height, true },
            { MoxieApplicationProperty.Instance.State, true },
            { MoxieApplicationProperty.Instance.Style, true },
            { MoxieApplicationProperty.Instance.Lock, true },
            { MoxieApplicationProperty.Instance.MouseCursor, true },
            { MoxieApplicationProperty.Instance.Config, true },
            { MoxieApplicationProperty.Instance.CurrentSchedule, true },
            { MoxieApplicationProperty.Instance.Logging, true },
            { MoxieApplicationProperty.Instance.Monitor, true }
        };

        /// <summary>
        /// These arrays are public, static and mutable, and GetDefaultApplicationPropertiesForType
        /// returns them directly, so a caller that changes an element changes the default for every
        /// later caller.
        /// </summary>
        public static string[] DefaultPlayerProperties = new[]
        {
            MoxieApplicationProperty.Instance.Computer,
            MoxieApplicationProperty.Instance.Connected,
            MoxieApplicationProperty.Instance.CurrentStatus,
            MoxieApplicationProperty.Instance.ScriptStatus,
            MoxieApplicationProperty.Instance.Name,
            MoxieApplicationProperty.Instance.Version,
            MoxieApplicationProperty.Instance.Top,
            MoxieApplicationProperty.Instance.Left,
            MoxieApplicationProperty.Instance.Width,
            MoxieApplicationProperty.Instance.Height,
            MoxieApplicationProperty.Instance.State,
            MoxieApplicationProperty.Instance.Style,
            MoxieApplicationProperty.Instance.CurrentSchedule,
            MoxieApplicationProperty.Instance.Config
        };

        public static string[] DefaultApplicationProperties = new[]
        {
            MoxieApplicationProperty.Instance.Computer,
            MoxieApplicationProperty.Instance.Connected,
            MoxieApplicationProperty.Instance.CurrentStatus,
            MoxieApplicationProperty.Instance.ScriptStatus,
            MoxieApplicationProperty.Instance.Name,
            MoxieApplicationProperty.Instance.Location,
            MoxieApplicationProperty.Instance.Version
        };

        public static string[] DefaultScriptEngineProperties = new[]
        {
            MoxieApplicationProperty.Instance.Computer,
            MoxieApplicationProperty.Instance.Connected,
            MoxieApplicationProperty.Instance.CurrentStatus,
            MoxieApplicationProperty.Instance.ScriptStatus,
            MoxieApplicationProperty.Instance.Name,
            MoxieApplicationProperty.Instance.Location,
            MoxieApplicationProperty.Instance.Version,
            MoxieApplicationProperty.Instance.Config
        };

        public static string[] DefaultAllApplicationProperties = new[]
        {
            MoxieApplicationProperty.Instance.Computer,
            MoxieApplicationProperty.Instance.Connected,
            MoxieApplicationProperty.Instance.CurrentStatus,
            MoxieApplicationProperty.Instance.ScriptStatus,
            MoxieApplicationProperty.Instance.Name,
            MoxieApplicationProperty.Instance.Location,
            MoxieApplicationProperty.Instance.Version
        };

        /// <summary>
        /// Strips a property's suffix off a data-item locator to get the application locator back.
        /// Example: locator "|App1|Data|Name" with name Name finds "|Data|Name" at index 5 and
        /// returns "|App1".
        /// </summary>
        public static string GetParentLocatorForDataItem(string locator, string name)
        {
            string target = null;
            string retVal = null;
            if (AllPropertiesMap.TryGetValue(name, out target))
            {
                // Uses the first occurrence; IndexOf(string) compares culture-sensitively.
                int nIdx = locator.IndexOf(target);
                // Returns null when the name is unknown, when the suffix is not found, or when the
                // suffix sits at index 0, which would give an empty parent.
                if (nIdx > 0)
                {
                    retVal = locator.Substring(0, nIdx);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get default / always fetched application properties for an application by its IdType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string[] GetDefaultApplicationPropertiesForType(string type)
        {
            // Only Player and ScriptEngine have their own lists; any other type, null included,
            // gets DefaultApplicationProperties.
            if (string.Compare(type, MoxieApplicationType.Instance.Player, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DefaultPlayerProperties;
            }
            else if (string.Compare(type, MoxieApplicationType.Instance.ScriptEngine, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DefaultScriptEngineProperties;
            }
            return DefaultApplicationProperties;
        }

        /// <summary>
        /// Check if property name can be requested by the device
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static bool IsValidPropertyName(string propertyName)
        {
            // The lookup ignores case, and a null name gives false.
            return AllPropertiesMap.Keys.Contains(propertyName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Check if property name can have its value changed by a script
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static bool CanItemValueBeUpdated(string propertyName)
        {
            // A name that is not in the map is treated as read-only; a null name throws
            // ArgumentNullException from ContainsKey.
            return PropertiesReadWriteMap.ContainsKey(propertyName) && PropertiesReadWriteMap[propertyName];
        }

        /// <summary>
        /// Build locator for specific MoxieApplication.GetProperty(x) call by target property
        /// </summary>
        /// <param name="appLocator"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static string BuildLocatorForItem(string appLocator, string propertyName)
        {
            // Computer has no data path, so no locator is built for it.
            if (string.Compare(propertyName, MoxieApplicationProperty.Instance.Computer, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return null;
            }

            // Example: appLocator "|App1" with Row gives "|App1|Settings|Offsets|Row". A name that
            // is not in the map throws KeyNotFoundException.
            return $"{appLocator}{AllPropertiesMap[propertyName]}";
        }

        /// <summary>
        /// Check if current list of properties intercepted by player is missing something from the requested one.
        /// </summary>
        /// <param name="currentAppPropertyList"></param>
        /// <param name="newAppPropertyList"></param>
        /// <returns></returns>
        public static bool ApplicationNeedsMoreProperties(string[] currentAppPropertyList, string[] newAppPropertyList)
        {
            // The same array instance, or both null, needs no comparison.
            if (newAppPropertyList == currentAppPropertyList)
            {
                return false;
            }

            // Returns true as soon as one requested name is missing from the current list,
            // ignoring case; extra names in the current list don't matter. Example: current [Name,
            // Version] and new [name, Top] gives true because of Top.
            foreach (var newPropRequest in newAppPropertyList)
            {
                var matched = currentAppPropertyList.FirstOrDefault(i => string.Compare(i, newPropRequest, StringComparison.OrdinalIgnoreCase) == 0);
                if (matched == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the entries of right that are not in left, ignoring case, in right's order and
        /// keeping repeats. Example: left [A] and right [a, B, B] gives [B, B]. Each lookup scans
        /// left, so the cost grows with the product of the two lengths.
        /// </summary>
        public static List<string> ComputeDiff(string[] left, string[] right)
        {
            var result = new List<string>();

            foreach (var item in right)
            {
                var l = left.FirstOrDefault(i => string.Compare(i, item, StringComparison.OrdinalIgnoreCase) == 0);
                if (l == null)
                {
                    result.Add(item);
                }
            }

            return result;
        }

    }
}
