using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Daltemex.PlayerView.Common
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using DevComponents.WpfDock;

    using Daltemex.Data;
    using Daltemex.Moxie.ImageResources;
    using Daltemex.Script.Parsers;

    /// <summary>
    /// Player Application common static methods
    /// </summary>
    public static class PlayerCommon
    {
        /// <summary>
        /// The player application guid.
        /// </summary>
        public static readonly Guid PlayerApplicationGuid = new Guid("{91ACE87D-FD67-437b-A409-54E58FDEC39E}");

        /// <summary>
        /// The application type metadata name.
        /// </summary>
        public const string ApplicationTypeMetadataName = "ApplicationType";

        /// <summary>
        /// The blank filter.
        /// </summary>
        public const string BlankFilter = "<Filters Limit='1'></Filters>";

        /// <summary>
        /// The default layout path id.
        /// </summary>
        public const string DefaultLayoutPathId = "Default Layout Path";

        /// <summary>
        /// The default media file path id.
        /// </summary>
        public const string DefaultMediaFilePathId = "Default MediaFile Path";

        /// <summary>
        /// The default media folder path id.
        /// </summary>
        public const string DefaultMediaFolderPathId = "Default MediaFolder Path";

        /// <summary>
        /// The default player view path id.
        /// </summary>
        public const string DefaultPlayerViewPathId = "Default PlayerView Path";

        /// <summary>
        /// The default playlist path id.
        /// </summary>
        public const string DefaultPlaylistPathId = "Default Playlist Path";

        /// <summary>
        /// The default schedule path id.
        /// </summary>
        public const string DefaultSchedulePathId = "Default Schedule Path";

        /// <summary>
        /// The player view extension.
        /// </summary>
        public const string PlayerViewExtension = "Playerview";

        /// <summary> The stats element name. </summary>
        private const string StatsElementName = "stats";

        /// <summary> The tran log element name. </summary>
        private const string TransmissionLogElementName = "log";
        private const string PopElementName = "pop";
        private const string MissingContentElementName = "mc";
        private const string PlayerScriptsElementName = "scriptlog";

        /// <summary>
        /// The application columns enum from string.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The converted column, or Name if the text cannot be converted.
        /// </returns>
        public static ApplicationColumnsEnum ApplicationColumnsEnumFromString(string text)
        {
            // An unknown, null or empty text never throws out of this method; every failure falls
            // back to Name so a saved column list with stale entries still loads.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ApplicationColumnsEnum));
            try
            {
                object convVal = converter.ConvertFromString(text);
                if (convVal != null)
                {
                    return (ApplicationColumnsEnum)convVal;
                }
                return ApplicationColumnsEnum.Name;
            }
            catch (Exception)
            {
                return ApplicationColumnsEnum.Name;
            }
        }

        /// <summary>
        /// Create a database backed grid column
        /// </summary>
        /// <param name="metadataFieldName">
        /// The metadata field name.
        /// </param>
        /// <returns>
        /// The new grid column
        /// </returns>
        public static DataGridTextColumn CreateNewDataBoundGridColumn(string metadataFieldName)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = metadataFieldName;
            // The binding path is the whole UserMetadata dictionary, not one entry; the
            // GetUserMetadata converter picks the field using the prefix-stripped name passed as
            // ConverterParameter.
            var ub = new Binding("Folder.UserMetadata");
            ub.Mode = BindingMode.OneWay;
            // FallbackValue and TargetNullValue both show an empty cell, so rows without a Folder
            // or without this field do not show binding error text.
            ub.FallbackValue = string.Empty;
            ub.TargetNullValue = string.Empty;
            ub.ConverterParameter = GetMetadataName(metadataFieldName);
            ub.Converter = new GetUserMetadata();
            // Sorting uses an indexer path on the same stripped name as the converter parameter;
            // the two must stay in step or the column sorts by a different field than it displays.
            column.SortMemberPath = string.Format("Folder.UserMetadata[{0}]", GetMetadataName(metadataFieldName));
            column.Binding = ub;
            column.CanUserReorder = true;
            column.CanUserResize = true;
            column.CanUserSort = true;

            return column;
        }

        /// <summary>
        ///     The create task list window context menu.
        /// </summary>
        /// <returns>
        ///     The <see cref="ContextMenu" />.
        /// </returns>
        public static ContextMenu CreateTaskListWindowContextMenu()
        {
            // Each call builds a new menu with new Image icons, because a WPF element can have
            // only one visual parent and cannot be shared between windows.
            ContextMenu contextMenu = new ContextMenu();

            MenuItem activateTask = new MenuItem();
            activateTask.Header = PlayerViewResources.TaskActivate;
            activateTask.Command = PlayerCommands.ActivateTask;
            activateTask.Icon = new Image
                                    {
                                        Height = 16,
                                        SnapsToDevicePixels = true,
                                        Source =
                                            ImageDpiHelper.GetImageResourse(
                                                "common/Tasks/Activate_Small")
                                    };
            contextMenu.Items.Add(activateTask);

            MenuItem deactivateTask = new MenuItem();
            deactivateTask.Header = PlayerViewResources.TaskDeactivate;
            deactivateTask.Command = PlayerCommands.DeactivateTask;
            deactivateTask.Icon = new Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source =
                    ImageDpiHelper.GetImageResourse(
                        "common/Tasks/Deactivate_Small")
            };
            contextMenu.Items.Add(deactivateTask);

            MenuItem mnuRunOnce = new MenuItem();
            mnuRunOnce.Header = PlayerViewResources.RunOnce;
            mnuRunOnce.Command = PlayerCommands.RunTaskOnce;
            mnuRunOnce.Icon = new Image
            {
                Height = 16,
                SnapsToDevicePixels = true,
                Source =
                    ImageDpiHelper.GetImageResourse(
                        "Modules/ScriptEditor/Script/RunOnce_small")
            };
            contextMenu.Items.Add(mnuRunOnce);

            // Separators group the menu into run, view/open/copy, remove and properties sections;
            // commands decide their own enabled state.
            contextMenu.Items.Add(new Separator());

            MenuItem mnuViewLog = new MenuItem();
            mnuViewLog.Header = PlayerViewResources.ViewScript;
            mnuViewLog.Command = PlayerCommands.ViewScript;
            mnuViewLog.Icon = new Image
                                  {
                                      Height = 16,
                                      SnapsToDevicePixels = true,
                                      Source =
                                          ImageDpiHelper.GetImageResourse(
                                              "Modules/ScriptManager/Script/View_Small")
                                  };
            contextMenu.Items.Add(mnuViewLog);

            MenuItem mnuOpen = new MenuItem();
            mnuOpen.Header = PlayerViewResources.OpenScript;
            mnuOpen.Command = PlayerCommands.OpenInModule;
            mnuOpen.Icon = new Image
                               {
                                   Height = 16,
                                   SnapsToDevicePixels = true,
                                   Source =
                                       ImageDpiHelper.GetImageResourse(
                                           "Common/HeaderToolbar/Open_Small")
                               };
            contextMenu.Items.Add(mnuOpen);

            MenuItem mnuCopy = new MenuItem();
            mnuCopy.Header = PlayerViewResources.Copy;
            mnuCopy.Command = PlayerCommands.CopyTasks;
            mnuCopy.Icon = new Image
                               {
                                   Height = 16,
                                   SnapsToDevicePixels = true,
                                   Source =
                                       ImageDpiHelper.GetImageResourse(
                                           "Common/Edit/Copy_Small")
                               };
            contextMenu.Items.Add(mnuCopy);

            contextMenu.Items.Add(new Separator());

            MenuItem mnuRemove = new MenuItem();
            mnuRemove.Header = PlayerViewResources.TaskRemove;
            mnuRemove.Command = PlayerCommands.RemoveTask;
            mnuRemove.Icon = new Image
                                 {
                                     SnapsToDevicePixels = true,
                                     Height = 16,
                                     Source =
                                         ImageDpiHelper.GetImageResourse(
                                             "Modules/ScriptManager/PlayerTasks/RemoveTask_Small")
                                 };
            contextMenu.Items.Add(mnuRemove);

            contextMenu.Items.Add(new Separator());

            MenuItem editProperties = new MenuItem();
            editProperties.Header = PlayerViewResources.Properties;
            editProperties.Command = PlayerCommands.EditTask;
            editProperties.Icon = new Image
                                      {
                                          Height = 16,
                                          SnapsToDevicePixels = true,
                                          Source =
                                              ImageDpiHelper.GetImageResourse(
                                                  "Common/Edit/Properties_Small")
                                      };
            contextMenu.Items.Add(editProperties);

            return contextMenu;
        }

        /// <summary>
        /// Extracts the log path.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="path">The path.</param>
        /// <returns>True if a log path was found.</returns>
        public static bool ExtractLogPath(string data, out string path)
        {
            path = string.Empty;
            if (!string.IsNullOrEmpty(data))
            {
                // Both markers must be present. The path starts at the first "||Data" and runs up
                // to, but excludes, the last "]"; for "x||Data|a]" index is 1 and the length is 8,
                // giving "||Data|a".
                if (data.Contains(@"||Data|") && data.Contains(@"]"))
                {
                    int index = data.IndexOf(@"||Data");
                    int endindex =  data.LastIndexOf(']') - index;

                    // A "]" that appears only before "||Data" gives a zero or negative length,
                    // which is treated as no path found.
                    if (endindex > 0)
                    {
                        path = data.Substring(index, endindex);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get the pure filename from a possibly disk reference
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// The get file name from path.
        /// </returns>
        public static string GetFileNameFromPath(string fileName)
        {
            if (LocatorTokenizer.IsLocator(fileName))
            {
                // For a locator the text after the last "|" is returned as is, extension included,
                // unlike the disk-path branch below.
                string result = fileName.Substring(fileName.LastIndexOf(@"|", StringComparison.Ordinal) + 1);
                return result;
            }
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Gets the image from local resource.
        /// </summary>
        /// <param name="imageFileName">The image file name.</param>
        /// <returns>The image, or null if the assembly name cannot be determined.</returns>
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            // The first comma-separated part of the assembly full name is its simple name, used to
            // build a pack-style relative URI into this assembly's resources.
            string[] lst = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (lst.Length > 0)
            {
                BitmapImage bmpImg = new BitmapImage(new Uri(string.Format("/{0};Component/{1}", lst[0], imageFileName), UriKind.Relative));

                return bmpImg;
            }       
            return null;
        }

        /// <summary>
        ///     Read an LPV file and return the Xml block as string
        /// </summary>
        /// <param name="fileName">
        ///     The full path of the file
        /// </param>
        /// <returns>
        ///     An empty string if the file cannot be read
        /// </returns>
        public static string GetLocalPlayerViewAsString(string fileName)
        {
            try
            {
                // The extension check is case-insensitive and runs before the existence check; a
                // wrong extension shows a warning box, while a missing file returns empty
                // silently. A null fileName throws and is caught, giving an empty string.
                if (fileName.ToLower().EndsWith(@"." + PlayerViewExtension.ToLower()))
                {
                    if (File.Exists(fileName))
                    {
                        StringBuilder sb = new StringBuilder();
                        using (StreamReader r = File.OpenText(fileName))
                        {
                            string line = string.Empty;
                            // ReadLine drops the line breaks, so the lines are joined with nothing
                            // between them; this suits XML but merges text that spans lines.
                            while ((line = r.ReadLine()) != null)
                            {
                                sb.Append(line);
                            }
                        }
                        return sb.ToString();
                    }
                }
                else
                {
                    string message = string.Format("{0} [{1}] {2}", PlayerViewResources.YourSelection,fileName, PlayerViewResources.DoesNotContainValidPlayerViewInformation);
                    System.Windows.Forms.MessageBox.Show(message,
                                                         PlayerViewResources.InvalidPlayerView,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Warning);

                    
                }
            }
            catch (Exception)
            {
                // Cannot read file for whatever reason, return empty string
            }
            return string.Empty;
        }

        /// <summary>
        ///     Retrieve a metadata field based on a column name. Strip out an optional
        ///     Grouping prefix if supplied, e.g. FizzText:MetadataName.
        /// </summary>
        /// <param name="metadata">
        ///     The metadata.
        /// </param>
        /// <param name="fieldName">
        ///     The field name.
        /// </param>
        /// <returns>
        ///     The <see cref="MetaDataField" />.
        /// </returns>
        public static MetaDataField GetMetadataField(MetaDataDictionary metadata, string fieldName)
        {
            if (metadata != null)
            {
                if (!(string.IsNullOrEmpty(fieldName)))
                {
                    if (fieldName.Contains(@":"))
                    {
                        // The string contains a prefix such as PlayerText:MetadataItem
                        // Just use the right hand side of the :
                        fieldName = fieldName.Substring(fieldName.LastIndexOf(@":", StringComparison.Ordinal) + 1);
                    }
                    // A new field holding only the stripped name and an empty value is returned;
                    // the dictionary is not consulted, so this only yields null for null metadata
                    // or an empty name.
                    MetaDataField result = new MetaDataField(fieldName,string.Empty);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// return the metadata field name value stripping the prefix if found
        /// </summary>
        /// <param name="header">
        /// The string being checked for a prefix followed by :
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string GetMetadataName(string header)
        {
            // Only the text after the last ":" is kept, so "A:B:C" becomes "C". A null header
            // throws.
            if (header.Contains(":"))
            {
                return header.Substring(header.LastIndexOf(":", StringComparison.Ordinal) + 1);
            }
            return header;
        }

        /// <summary>
        ///     Retrieve a metadata field based on a column name. Strip out an optional
        ///     Grouping prefix if supplied, e.g. FizzText:MetadataName.
        /// </summary>
        /// <param name="metadata">
        ///     The metadata.
        /// </param>
        /// <param name="fieldName">
        ///     The field name.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public static string GetMetadataValue(MetaDataDictionary metadata, string fieldName)
        {
            if (metadata != null)
            {
                if (!(string.IsNullOrEmpty(fieldName)))
                {
                    if (fieldName.Contains(@":"))
                    {
                        // The string contains a prefix such as PlayerText:MetadataItem
                        // Just use the right hand side of the :
                        fieldName = fieldName.Substring(fieldName.LastIndexOf(@":", StringComparison.Ordinal) + 1);
                    }

                    // This call only screens out null metadata and an empty name; the real value
                    // comes from TryGetValue below, which overwrites mdField.
                    MetaDataField mdField = GetMetadataField(metadata, fieldName);
                    if (mdField == null)
                    {
                        return string.Empty;
                    }
                    metadata.TryGetValue(fieldName, out mdField);
                    if (mdField != null && mdField.Value != null)
                    {
                        // Dates use the current culture's short date form, dropping the time of
                        // day; other types fall back to their own ToString.
                        if (mdField.DataType == BackboneDataType.DateTimeDataType)
                        {
                            return ((DateTime)mdField.Value).ToShortDateString();
                        }
                        if (mdField.DataType == BackboneDataType.TimeSpanDataType)
                        {
                            return ((TimeSpan)mdField.Value).ToString();
                        }

                        return mdField.Value.ToString();
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Generalizes the converting an enum to its string representation using the type of the parameter.
        /// A thread safe static.
        /// </summary>
        /// <typeparam name="T">Generalized type.</typeparam>
        /// <param name="value">Value converted to its string representation.</param>
        /// <returns>A type converted point.</returns>
        public static string GetStringFromEnum<T>(T value) where T : struct
        {
            // The enum's own name is the fallback when the type converter returns nothing or
            // throws.
            return GetStringFromEnum(value, value.ToString());
        }

        /// <summary>
        /// Generalizes the converting an enum to its string representation using the type of the parameter.
        /// A thread safe static.
        /// </summary>
        /// <typeparam name="T">Generalized type.</typeparam>
        /// <param name="value">Value converted to its string representation.</param>
        /// <param name="defaultValue">Value to be returned if the conversion fails.</param>
        /// <returns>A type converted point.</returns>
        public static string GetStringFromEnum<T>(T value, string defaultValue) where T : struct
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                string convVal = converter.ConvertToString(value);
                if (!string.IsNullOrEmpty(convVal))
                {
                    return convVal;
                }
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        /// <summary>
        ///     Tell us whether it's a locally accessible asset
        /// </summary>
        /// <param name="fileName">
        ///     The fully qualified file name
        /// </param>
        /// <returns>
        ///     True or false
        /// </returns>
        public static bool IsLocalFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            if (!(LocatorTokenizer.IsLocator(fileName)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Load the player specific value
        /// </summary>
        /// <param name="localServer">
        ///     The local server.
        /// </param>
        /// <returns>
        ///     The <see cref="double" />.
        /// </returns>
        public static double LoadPreviewFrequency(LocalBackboneServer localServer)
        {
            BackboneDataItem item = localServer.Private.FindItem("PreviewFrequency");
            if (item != null)
            {
                // The stored value is cast straight to double, so it must have been saved as a
                // double; SavePreviewFrequency forces that type. With no saved item the default is
                // 10.
                return (double)item.Value;
            }
            else
            {
                return 10.0d; // default
            }
        }

        /// <summary>
        /// Checks if the field name has a applicaton prefix other wise it assigns Player
        /// as the default prefix
        /// </summary>
        /// <param name="s">The string.</param>
        /// <returns>The field name with an application prefix.</returns>
        public static string MetaColumnStr(string s)
        {
            // A name without ":" gets the localized Player prefix, so the result depends on the UI
            // language.
            if (!s.Contains(":"))
            {
                return string.Format("{0}:{1}", PlayerViewResources.Player, s);
            }
            return s;
        }

        /// <summary>
        ///     Save the player specific value
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <param name="localServer">
        ///     The local server.
        /// </param>
        public static void SavePreviewFrequency(double value, LocalBackboneServer localServer)
        {
            BackboneDataItem item = localServer.Private.FindItem("PreviewFrequency");
            if (item == null)
            {
                // A missing item is created in the Private store; an existing one has its type
                // reset to double before its value is set, keeping LoadPreviewFrequency's cast
                // valid.
                item = new BackboneDataItem(@"PreviewFrequency", value, BackboneDataType.DoubleDataType);
                localServer.AddItem(localServer.Private, item);
            }
            else
            {
                item.DataType = BackboneDataType.DoubleDataType;
                item.Value = value;
            }
        }

        /// <summary>
        /// Updates the backbone value.
        /// </summary>
        /// <param name="localServer">The local server.</param>
        /// <param name="id">The id.</param>
        /// <param name="NewValue">The new value.</param>
        public static void UpdateBackboneValue(LocalBackboneServer localServer, string id, string NewValue)
        {
            BackboneDataItem item = localServer.Private.FindItem(id);
            if (item == null)
            {
                // New items are created as strings, but an existing item keeps whatever data type
                // it already had while receiving a string value.
                item = new BackboneDataItem(id, NewValue, BackboneDataType.StringDataType);
                localServer.AddItem(localServer.Private, item);
            }
            else
            {
                item.Value = NewValue;
            }
        }

        /// <summary>
        /// Parse the stats
        /// </summary>
        /// <param name="rawXml">The xml</param>
        /// <param name="tranLog">The data array</param>
        /// <param name="pop">The data array</param>
        /// <param name="missingContent">The data array</param>
        /// <param name="playerScripts">The player scripts array</param>
        /// <param name="playerScriptLogsXMLString">Raw player scripts string</param>
        /// <param name="restrictedScriptLogView">Wheteher restricted script logs should or not be shown</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool TryParseRawXmlString(
            string rawXml,
            bool restrictedScriptLogView,
            out string[] tranLog,
            out string[] pop,
            out string[] missingContent,
            out string[] playerScripts,
            out string playerScriptLogsXMLString)
        {
            tranLog = null;
            pop = null;
            missingContent = null;
            playerScripts = null;
            playerScriptLogsXMLString = string.Empty;

            try
            {
                // All outputs are set before any early return, so callers always see null arrays
                // and an empty script string when parsing fails.
                if (string.IsNullOrEmpty(rawXml))
                {
                    return false;
                }

                // err... old stats files don't have XML.
                // If it's a legacy stat file, just parse
                // the raw lines and return
                if (!rawXml.StartsWith(@"<"))
                {
                    // Input not starting with "<" is treated as plain lines, and only tranLog is
                    // filled.
                    ParseRawStats(rawXml, out tranLog);
                    return true;
                }

                XElement root = XElement.Parse(rawXml);
                // The root name is compared case-insensitively, while the child lookups below
                // match names exactly.
                if (string.Compare(root.Name.LocalName, StatsElementName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Not a stats block. We have no idea what is in it.
                    return false;
                }

                // Only the first element of each kind is read; any repeats are ignored, and a
                // missing element leaves its output null.
                XElement tranLogRaw = root.Elements(TransmissionLogElementName).FirstOrDefault();
                XElement popRaw = root.Elements(PopElementName).FirstOrDefault();
                XElement missingContentRaw = root.Elements(MissingContentElementName).FirstOrDefault();
                XElement playerScriptsRaw = root.Elements(PlayerScriptsElementName).FirstOrDefault();

                //Parse log
                if (tranLogRaw != null)
                {
                    ParseRawStats(tranLogRaw.Value, out tranLog);
                }
                
                //Parse pop
                if (popRaw != null)
                {
                    ParseRawStats(popRaw.Value, out pop);
                }

                //Parse missing content
                if (missingContentRaw != null)
                {
                    string rawMissingContent = missingContentRaw.Value;

                    //If there had been no missing content at start up, return an empty missing content list
                    if (string.IsNullOrEmpty(rawMissingContent))
                    {
                        // An element that is present but empty gives an empty array rather than
                        // null, so callers can tell "no missing content" from "no section".
                        missingContent = new string[0];
                    }
                    else
                    {
                        ParseRawStats(rawMissingContent, out missingContent);
                    }
                }

                //Parse player scripts logs
                if (playerScriptsRaw != null)
                {
                    playerScriptLogsXMLString = playerScriptsRaw.Value;

                    // The raw script XML is kept separately before it is turned into display
                    // lines.
                    string parsedPlayerScriptsLog = ScriptExecutionLogsParser.ParseExecutionLogs(playerScriptsRaw.Value, true, restrictedScriptLogView);
                    ParseRawStats(parsedPlayerScriptsLog, out playerScripts);
                }

                return true;
            }
            catch (System.OutOfMemoryException)
            {
                // OutOfMemoryException is rethrown so that only parse and format failures become a
                // false result.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// Parse player local, non xml stats
        /// </summary>
        /// <param name="rawStat">The raw stat line</param>
        /// <param name="statslines">string array</param>
        public static void ParseRawStats(string rawStat, out string[] statslines)
        {
            statslines = null;
            if (!string.IsNullOrEmpty(rawStat))
            {
                // and split raw string into lines 
                string[] lines = rawStat.Split('\n');
                // Lines are split on '\n' and any trailing '\r' is trimmed, so both LF and CRLF
                // files work; empty lines stay in the array.
                for (int x = 0; x < lines.Length; x++)
                {
                    var line = lines[x];

                    // each line will have the format "DateTime  event"
                    lines[x] = GetLocalStatusTimeValue(line.TrimEnd('\r'));
                }
                statslines = lines;                
            }
        }

        /// <summary>
        /// Convert the status time from UTC to local time partly for the statistics page
        /// </summary>
        /// <param name="statusStr">Full status string</param>
        /// <returns>The status string with its time converted.</returns>
        private static string GetLocalStatusTimeValue(string statusStr)
        {
            if(statusStr.Contains(@"UTC"))
            {
                // The time is the text before the first "UTC"; for "2020-01-02 03:04:05 UTC
                // started" it is "2020-01-02 03:04:05" and the rest is " started".
                string time = statusStr.Substring(0, statusStr.IndexOf(@"UTC")).Trim();

                DateTime dtFormattedTime = DateTime.UtcNow;

                try
                {
                    // AssumeUniversal makes the parsed value local time, which is what gets shown.
                    // If parsing fails the result is DateTime.MinValue, not the UtcNow set above,
                    // and it is still printed.
                    DateTime.TryParseExact(time, @"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dtFormattedTime);

                    // The date is formatted with the current culture, and the text after "UTC"
                    // keeps its leading space, so the output has two spaces there.
                    string formattedStatus = string.Format(@"{0} {1}", dtFormattedTime, statusStr.Substring(statusStr.IndexOf(@"UTC", StringComparison.Ordinal) + 3));

                    return formattedStatus;
                }
                catch (Exception)
                {
                    return statusStr;
                }
                
            }
            return statusStr;
        }
    }
}
