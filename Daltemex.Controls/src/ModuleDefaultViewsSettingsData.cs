/*
 * Stores and reads a list of default-view paths as one string item in the Private area of a local
 * Backbone server, named by a fixed prefix plus the storage id. The list overload joins non-empty
 * entries, each followed by a semicolon, and passes the text to the string save, which overwrites
 * the item or creates it. Reading returns the stored string, or an empty string after creating an
 * empty item when none exists.
 */
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daltemex.Controls
{
    public class ModuleDefaultViewsSettingsData : IModuleDefaultViewsSettingsProvider
    {
        private const string PrefixNameFieldDefaultViewSettings = "DefaultViewSettings";
        private LocalBackboneServer _LocalBackboneServer;
        private readonly string _StorageIdValue;
        private readonly string _NameFieldDefaultViewSettings;

        /// <summary>
        /// Initialize the Module Default Views Settings Data with specific local server and storageIdValue.
        /// This means any instance of ModuleDefaultViewsSettingsData will attempt to save and retrieve
        /// to BBIDs on the local Data Powered by Backbone server using 
        /// the storageIdValue string to create a unique name for the BBIDs.
        /// </summary>
        /// <param name="localServer">Local Backbone Server provideded in the UIDesigner Custom Properties.</param>
        /// <param name="storageIdValue">Identifier used to create a unique name of the BBID on the Local Backbone Server.</param>
        public ModuleDefaultViewsSettingsData(LocalBackboneServer localServer, string storageIdValue)
        {
            if (localServer == null)
            {
                throw new ArgumentNullException("localServer");
            }

            if (storageIdValue == null)
            {
                throw new ArgumentNullException("storageIdValue");
            }

            // An empty or whitespace-only id throws ArgumentException, after a null id has already
            // thrown ArgumentNullException above.
            if (string.IsNullOrEmpty(storageIdValue) || string.IsNullOrWhiteSpace(storageIdValue))
            {
                throw new ArgumentException("storageIdValue");
            }

            _LocalBackboneServer = localServer;
            _StorageIdValue = storageIdValue;
            // For example, the id "Main" gives the item name "DefaultViewSettingsMain"; instances
            // built with the same id read and write the same item.
            _NameFieldDefaultViewSettings = string.Format(CultureInfo.InvariantCulture,
                "{0}{1}",
                PrefixNameFieldDefaultViewSettings,
                storageIdValue);
        }

        public void SaveDefaultViewsSettings(IEnumerable<string> settingsToSave)
        {
            SaveDefaultViewsSettingsInternal(settingsToSave);
        }

        public void SaveDefaultViewsSettings(string settingsToSave)
        {
            SaveDefaultViewsSettingsInternal(settingsToSave);
        }

        public string GetDefaultViewsSettings()
        {
            return GetDefaultViewsSettingsInternal();
        }

        private void SaveDefaultViewsSettingsInternal(IEnumerable<string> settingsToSave)
        {
            var textToSave = string.Empty;

            // A null list saves an empty string, which clears any stored value.
            if (settingsToSave != null)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (var itemToSave in settingsToSave)
                {
                    if (string.IsNullOrEmpty(itemToSave) == false)
                    {
                        // Each kept entry ends with a semicolon, so ["a", "", "b"] is saved as
                        // "a;b;"; the adapter's split drops the trailing empty piece.
                        stringBuilder.Append(itemToSave).Append(";");
                    }
                }
                textToSave = stringBuilder.ToString();
            }

            SaveDefaultViewsSettingsInternal(textToSave);
        }

        private void SaveDefaultViewsSettingsInternal(string defaultViewsSettings)
        {
            // Without a Private area the save does nothing and raises no error.
            if (_LocalBackboneServer != null && _LocalBackboneServer.Private != null)
            {
                var bbidFound = _LocalBackboneServer.Private.FindItem(_NameFieldDefaultViewSettings);
                if (bbidFound == null)
                {
                    // A missing item is created as a string-typed data item and added to the
                    // Private area through the server.
                    bbidFound = new BackboneDataItem(_NameFieldDefaultViewSettings, defaultViewsSettings,
                                                     BackboneDataType.StringDataType);
                    _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, bbidFound);
                }
                else
                {
                    bbidFound.Value = defaultViewsSettings;
                }
            }
        }

        private string GetDefaultViewsSettingsInternal()
        {
            var settingsFound = string.Empty;

            if (_LocalBackboneServer != null && _LocalBackboneServer.Private != null)
            {
                var bbidFound = _LocalBackboneServer.Private.FindItem(_NameFieldDefaultViewSettings);
                if (bbidFound != null && bbidFound.Value != null)
                {
                    // A stored value that is not a string comes back as null.
                    settingsFound = bbidFound.Value as string;
                }
                else
                {
                    // A missing item, or one with a null value, is written as an empty string so
                    // it exists for later saves and reads; the method then returns the empty
                    // string.
                    SaveDefaultViewsSettings(string.Empty);
                }
            }

            return settingsFound;
        }
    }
}
