/*
 * Keeps one process-wide collection of recently used colors, lends it to the color selection
 * dialog and stores it as XML in a private backbone data item. SetStorage must come first: it
 * attaches the server and swaps the default empty collection for the stored one. Save writes
 * nothing before that, because SaveSetting needs the server. SelectColor gives every dialog it
 * opens the same collection object, so colors recorded there stay in memory until Save writes them
 * back.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
namespace Daltemex.Script.Dialogs
{
    public sealed class ColorSelector
    {
        /// <summary>
        /// Name of the private backbone item that holds the XML produced by ColorCollection.Save.
        /// </summary>
        private const string DataItemForColors = "ScriptLastUsedColors";


        #region Singleton

        /// <summary>
        /// Created eagerly with an empty collection, so SelectColor can run even if SetStorage is
        /// never called.
        /// </summary>
        private static readonly ColorSelector _instance = new ColorSelector { Colors = new ColorCollection() };
        private LocalBackboneServer _localBackboneServer;
        #endregion

        private ColorCollection Colors { get; set; }


        public static void SetStorage(LocalBackboneServer localBackboneServer)
        {
            if (_instance == null || localBackboneServer == null)
            {
                return;
            }

            try
            {
                _instance._localBackboneServer = localBackboneServer;

                string data = null;
                // If the item does not exist yet, LoadSetting creates it with the null value and
                // leaves data null, so the current collection is kept.
                _instance.LoadSetting(DataItemForColors, ref data);
                if (data != null)
                {
                    var colorCollection = ColorCollection.LoadXML(data);
                    // A null parse result also keeps the current collection.
                    if (colorCollection != null)
                    {
                        _instance.Colors = colorCollection;
                    }
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown; any other exception is only traced, and Colors keeps
                // whatever it held before the failing step.
                if (ex is OutOfMemoryException) throw;
                Trace.TraceError("Ex {0}", ex);
            }
        }


        public static void Save()
        {
            if (_instance == null)
            {
                return;
            }

            try
            {
                string data = _instance.Colors.Save();
                _instance.SaveSetting(DataItemForColors, data);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException) throw;
                Trace.TraceError("Ex {0}", ex);
            }
        }


        public static bool SelectColor(Color currentColor, Window owner, out Color newColor)
        {
            var dialog = new ColorSelectDialog
                        {
                            Owner = owner,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Colors = _instance.Colors,
                            Color = currentColor
                        };

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; a null or false result returns currentColor
            // unchanged with false.
            if (result != null && (bool)result)
            {
                newColor = dialog.Color;
                return true;
            }

            newColor = currentColor;
            return false;
        }


        private void SaveSetting(string name, string value)
        {
            // Without attached storage there is nowhere to write, so the call does nothing.
            if (_localBackboneServer == null) return;

            // An existing item is updated in place; a missing one is added to the private folder.
            BackboneDataItem dataItem = _localBackboneServer.Private.FindItem(name);
            if (dataItem == null)
            {
                _localBackboneServer.AddItem(_localBackboneServer.Private,
                    new BackboneDataItem(name, value));
            }
            else
            {
                dataItem.Value = value;
            }
        }


        /// <summary>
        /// Needs _localBackboneServer set, as SetStorage does just before calling it. value is
        /// passed by ref, so a missing item is created with the caller's initial value and the
        /// caller keeps that value.
        /// </summary>
        private void LoadSetting(string name, ref string value)
        {
            // Check for key, and create value if does not exist
            BackboneDataItem dataItem = _localBackboneServer.Private.FindItem(name);
            if (dataItem == null)
            {
                _localBackboneServer.AddItem(_localBackboneServer.Private,
                            new BackboneDataItem(name, value, BackboneDataType.StringDataType));
            }
            else
            {
                value = dataItem.Value as string;
            }
        }
    }
}
