namespace Daltemex.ClientLoggingAgent {
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Microsoft.Win32;
    using Daltemex.Common.Diagnostics;

    /// <summary>
    /// Service helper class used to load and store config state
    /// </summary>
    public static class WindowsServiceHelper {
        /// <summary>
        /// The service name
        /// </summary>
        public const string SERVICENAME = "ClientLoggingAgentService";

        /// <summary>
        /// Configuration registry value
        /// </summary>
        private const string CONFIG = "Configuration";

        /// <summary>
        /// Defines the current control set.
        /// </summary>
        private const string CURRENT_CONTROL_SET = "CurrentControlSet";

        /// <summary>
        /// The description registry key
        /// </summary>
        private const string DESCRIPTION = "Description";

        /// <summary>
        /// moxie name
        /// </summary>
        private const string MOXIE = "Moxie";

        /// <summary>
        /// daltemex name
        /// </summary>
        private const string DALTEMEX = "Daltemex";

        /// <summary>
        /// Services registry key
        /// </summary>
        private const string SERVICES = "Services";

        /// <summary>
        /// software name
        /// </summary>
        private const string SOFTWARE = "SOFTWARE";

        /// <summary>
        /// system name
        /// </summary>
        private const string SYSTEM = "System";

        /// <summary>
        /// Loads the configuration Xml from the registry location specified
        /// </summary>
        /// <param name="location">registry location</param>
        /// <returns>Xml string representation of the configuration</returns>
        public static string LoadConfigFromRegistry(string location) {
            try {
                // get the daltemex client logging agent sub key
                var subKey = GetDaltemexClientLoggingAgentSubKey(location);
                if (subKey != null) {
                    // A missing Configuration value yields the empty-string default, so callers
                    // see the same result for "never saved" and for a registry failure.
                    return subKey.GetValue(CONFIG, string.Empty).ToString();
                }
            }
            catch (Exception) {
                // maybe we can't add to the event log, so just log
                // and hope someone is watching the log
                CommonMethods.UpdateEventLog(EventLogEntryType.Error, DateTime.Now.ToLongTimeString() +
                     string.Format(CultureInfo.CurrentCulture, " {0} {1}", Properties.Resources.Separator,
                                   Properties.Resources.ServiceRegistryFailed),
                     EventLogArea.LoadConfigFromRegistry);
            }
            // Reached both when the key could not be opened and after a logged exception; an empty
            // string means no stored configuration.
            return string.Empty;
        }

        /// <summary>
        /// Saves the configuration Xml to the registry location specified
        /// </summary>
        /// <param name="location">registry location</param>>
        /// <param name="configXml">Xml string representation of the configuration</param>
        public static void SaveConfigToRegistry(string location, string configXml) {
            // Unlike the load path, this has no catch: an exception from SetValue reaches the
            // caller, while a null key makes the save a silent no-op.
            var subKey = GetDaltemexClientLoggingAgentSubKey(location);
            if (subKey != null) {
                // The whole configuration XML is stored as one string value and overwrites any
                // earlier one.
                subKey.SetValue(CONFIG, configXml);
            }
        }

        /// <summary>
        /// sets the service's description.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="description">The description.</param>
        public static void SetServiceDescription(string location, string description) {
            // The description lives under SYSTEM\CurrentControlSet\Services\location, the
            // service's own key, so location is expected to be the service name rather than the
            // settings location used above.
            try {
                // open the system sub key
                var subKey = Registry.LocalMachine.OpenSubKey(SYSTEM);
                // Each missing parent key ends the call quietly; the description is optional, so
                // nothing is logged on these paths.
                if (subKey == null) {
                    return;
                }

                // open the current control set sub key
                var currentControlSetSubKey = subKey.OpenSubKey(CURRENT_CONTROL_SET);
                if (currentControlSetSubKey == null) {
                    return;
                }

                // open the services sub key
                var servicesSubKey = currentControlSetSubKey.OpenSubKey(SERVICES);
                if (servicesSubKey == null) {
                    return;
                }

                // open the daltemex client logging agent location
                var daltemexClientLoggingAgentLocationKey = servicesSubKey.OpenSubKey(location, true);
                if (daltemexClientLoggingAgentLocationKey != null) {
                    daltemexClientLoggingAgentLocationKey.SetValue(DESCRIPTION, description);
                }
            }
            catch (Exception) {
                // maybe we can't add to the event log, so just log
                // and hope someone is watching the log
                CommonMethods.UpdateEventLog(EventLogEntryType.Warning, DateTime.Now.ToLongTimeString() +
                     string.Format(CultureInfo.CurrentCulture, " {0} {1}", Properties.Resources.Separator,
                                   Properties.Resources.ServiceRegistryFailed),
                     EventLogArea.ServiceRegistry);
            }
        }

        /// <summary>
        /// Gets the Daltemex Moxie Client Logging Agent sub key
        /// </summary>
        /// <param name="location">registry location</param>
        /// <returns></returns>
        private static RegistryKey GetDaltemexClientLoggingAgentSubKey(string location) {
            RegistryKey result = null;
            // Every failure here, including a denied registry open or create, ends up returning
            // null, so callers treat null as "registry unavailable" and never see the exception.
            try {
                // open the software sub key in read/write mode
                var subKey = Registry.LocalMachine.OpenSubKey(SOFTWARE, true);
                if (subKey == null) {
                    return null;
                }

                // open or create the daltemex sub key
                var daltemexSubKey = subKey.OpenSubKey(DALTEMEX, true);
                // Each level is opened first and created only when missing, so repeated calls
                // reuse existing keys and the first save builds the whole
                // SOFTWARE\Daltemex\Moxie\location path.
                if (daltemexSubKey == null) {
                    daltemexSubKey = subKey.CreateSubKey(DALTEMEX, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (daltemexSubKey == null) {
                        return null;
                    }
                }

                // open or create the moxie sub key
                var moxieSubKey = daltemexSubKey.OpenSubKey(MOXIE, true);
                if (moxieSubKey == null) {
                    moxieSubKey = daltemexSubKey.CreateSubKey(MOXIE, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (moxieSubKey == null) {
                        return null;
                    }
                }

                // open or create the daltemex client logging agent location
                var daltemexClientLoggingAgentLocationKey = moxieSubKey.OpenSubKey(location, true);
                if (daltemexClientLoggingAgentLocationKey == null) {
                    daltemexClientLoggingAgentLocationKey = moxieSubKey.CreateSubKey(location, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (daltemexClientLoggingAgentLocationKey == null) {
                        return null;
                    }
                }

                // The returned key is open for read/write on the location key; the intermediate
                // keys opened on the way are not closed here.
                result = daltemexClientLoggingAgentLocationKey;
            }
            catch (Exception) {
                // maybe we can't add to the event log, so just log
                // and hope someone is watching the log
                CommonMethods.UpdateEventLog(EventLogEntryType.Warning, DateTime.Now.ToLongTimeString() +
                    string.Format(CultureInfo.CurrentCulture, " {0} {1}", Properties.Resources.Separator,
                             Properties.Resources.ServiceRegistryFailed),
                    EventLogArea.ServiceRegistry);
            }

            return result;
        }
    }
}
