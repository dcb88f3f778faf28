/*
 * Static helpers that build ReferenceItem rows from reference lookup results and set up the
 * DataGrid columns, sorting and commands that display them. Rows can describe the referenced item,
 * the original locator, or a path shown with the lock icon. InitializeGridControlHelper must run
 * before columns are built, since templates and bindings copy the converter fields and
 * ToolTipStyle as they stand at that moment. Commands take the StandardGridControl as their
 * parameter and act on its selected row or on all rows; the open command hands the item to
 * GridControlHelper.OpenModuleFile, which maps its data type to a host module name.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Daltemex.Controls.Commands;
using Daltemex.Module;
using System.IO;
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// All state is static, so one initialization serves every grid built with this class.
    /// </summary>
    public class GridControlHelperResult
    {
        /// <summary>
        /// Host module names that OpenModuleFile passes to HostExtras.Select.
        /// </summary>
        public const string ModuleDataManager = "Data Manager";
        public const string ModuleScriptManager = "Script Manager";
        public const string ModuleScriptBuilder = "Script Editor";
        public const string ModulePlaylistBuilder = "Playlist Builder";
        public const string ModuleLayoutDesigner = "Layout Designer";
        public const string ModuleScheduleBuilder = "Schedule Builder";
        public const string ModuleMapBuilder = "Map Builder";

        /// <summary>
        /// These stay null until InitializeGridControlHelper runs, and bindings built before that
        /// carry no converter.
        /// </summary>
        public static ReferenceTypeToOpacityConverter ReferenceOpacityConverter;
        public static ReferenceTypeToImageSourceConverter ReferenceTypeImageConverter;
        public static SelectedToImageSourceConverter SelectedImageConverter;
        public static ReferenceTypeToTypeNameConverter ReferenceTypeNameConverter;
        /// <summary>
        /// Read when each template is built; a null value leaves that template's text blocks
        /// without the style.
        /// </summary>
        public static Style ToolTipStyle = null;

        /// <summary>
        /// Returns null for an empty ReferenceItemFullPath. It also returns null for a missing or
        /// non-viewable target when hidePermisionedItems is true. A viewable existing target
        /// becomes a full row keyed by its full path; otherwise a placeholder keyed by
        /// OriginalLocator is built.
        /// </summary>
        public static ReferenceItem BuildReferenceItem(TelvidorLocatorReferenceArgs locatorReference, bool hidePermisionedItems, bool isReferencedBy)
        {
            ReferenceItem item = null;
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                if (locatorReference.Exists && locatorReference.HasViewPermission)
                {
                    // The metadata keys are the literal strings "Extension" and "Thumbnail".
                    // Absent keys leave both values empty, and a non-string thumbnail value leaves
                    // thumbnailPath null.
                    MetaDataDictionary metaDataDictionary = MetaDataDictionary.FromString(locatorReference.SystemMetadata);
                    string extension = string.Empty;
                    if (metaDataDictionary.ContainsKey("Extension"))
                    {
                        extension = GetExtension(metaDataDictionary);
                    }

                    string thumbnailPath = string.Empty;
                    MetaDataField tfield;
                    if (metaDataDictionary.TryGetValue("Thumbnail", out tfield))
                    {
                        thumbnailPath = tfield.Value as string;
                    }

                    // The icon key gets a fixed "Small" suffix, e.g. a playlist gives
                    // "Common/ModuleImages/PlaylistBuilder_Small".
                    string imagePath = FindImageForBackboneDataType(locatorReference.DataType, extension, "Small");

                    // ViewPermissionDenied is false here because the branch requires
                    // HasViewPermission. The referenced-by flag comes from the caller.
                    item = new ReferenceItem(locatorReference.ReferenceItemFullPath, locatorReference.DataType, isReferencedBy, thumbnailPath, extension)
                    {
                        ViewPermissionDenied = !locatorReference.HasViewPermission,
                        ThumbnailImagePath = imagePath,
                    };
                }
                else if (!hidePermisionedItems)
                {
                    // The placeholder has data type 0 and no thumbnail or extension. It derives
                    // its referenced-by flag from LocatorReferenceType.
                    item = new ReferenceItem(locatorReference.OriginalLocator, 0, locatorReference.LocatorReferenceType == LocatorReferenceType.LocatorRefTypeReferencedBy, string.Empty, string.Empty, true, !locatorReference.HasViewPermission);

                    // A denied placeholder gets the lock icon, and any other placeholder gets the
                    // missing-item warning icon.
                    if (!item.ViewPermissionDenied)
                    {
                        item.ThumbnailImagePath = "Common/Warnings/Missing_Small";
                    }
                    else
                    {
                        item.ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small";
                    }

                }
            }

            return item;
        }

        /// <summary>
        /// Applies the same decision as BuildReferenceItem, but the row is keyed by OriginalLocator
        /// and uses that locator's metadata and data type. It passes false where BuildReferenceItem
        /// passes isReferencedBy. Null comes back for an empty OriginalLocator, or for a missing or
        /// non-viewable target when hidePermisionedItems is true.
        /// </summary>
        public static ReferenceItem BuildReferenceItemResult(TelvidorLocatorReferenceArgs locatorReference, bool hidePermisionedItems)
        {
            ReferenceItem item = null;
            if (!string.IsNullOrEmpty(locatorReference.OriginalLocator))
            {
                if (locatorReference.Exists && locatorReference.HasViewPermission)
                {
                    // Metadata, extension and icon all come from the OriginalLocator fields, not
                    // from the referenced item.
                    MetaDataDictionary metaDataDictionary = MetaDataDictionary.FromString(locatorReference.OriginalLocatorSystemMetadata);
                    string extension = string.Empty;
                    if (metaDataDictionary.ContainsKey("Extension"))
                    {
                        extension = GetExtension(metaDataDictionary);
                    }

                    string thumbnailPath = string.Empty;
                    MetaDataField tfield;
                    if (metaDataDictionary.TryGetValue("Thumbnail", out tfield))
                    {
                        thumbnailPath = tfield.Value as string;
                    }

                    string imagePath = FindImageForBackboneDataType(locatorReference.OriginalLocatorDataType, extension, "Small");

                    // No metadata thumbnail or extension is passed to this constructor; only the
                    // icon key computed above is set.
                    item = new ReferenceItem(locatorReference.OriginalLocator, locatorReference.OriginalLocatorDataType, false)
                    {
                        ViewPermissionDenied = !locatorReference.HasViewPermission,
                        ThumbnailImagePath = imagePath,
                    };
                }
                else if (!hidePermisionedItems)
                {
                    // The fallback row uses data type 0, and its icon depends on the denied flag
                    // the constructor leaves on it.
                    item = new ReferenceItem(locatorReference.OriginalLocator, 0, false);

                    if (!item.ViewPermissionDenied)
                    {
                        item.ThumbnailImagePath = "Common/Warnings/Missing_Small";
                    }
                    else
                    {
                        item.ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small";
                    }

                }
            }

            return item;
        }

        /// <summary>
        /// Builds a row for ReferenceItemFullPath that shows the lock icon, with no thumbnail or
        /// extension. The last constructor argument is true only when the data type is 0. An empty
        /// path gives null.
        /// </summary>
        public static ReferenceItem BuildPermissionedItem(TelvidorLocatorReferenceArgs locatorReference)
        {
            if (string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                return null;
            }

            bool referencedBy = locatorReference.LocatorReferenceType == LocatorReferenceType.LocatorRefTypeReferencedBy;
            ReferenceItem item = new ReferenceItem(locatorReference.ReferenceItemFullPath, locatorReference.DataType, referencedBy, string.Empty, string.Empty, true, locatorReference.DataType == 0)
            {
                ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small",
            };

            return item;
        }

        /// <summary>
        /// Enabled only for a viewable selected ReferenceItem that is marked missing or has one of
        /// the listed types. This list includes media files and assigned tasks, which CanOpen does
        /// not accept, so those rows can show relationships but cannot be opened.
        /// </summary>
        public static bool CanShowRelationships(object a)
        {
            StandardGridControl grid = a as StandardGridControl;
            if (grid is StandardGridControl && grid.SelectedItem != null)
            {
                ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                if (refItem != null)
                {
                    return ((!refItem.ViewPermissionDenied) &&
                            (refItem.LocatorType == (int)DataType.DataConversion ||
                             refItem.LocatorType == (int)DataType.LayoutDesigner ||
                             refItem.LocatorType == (int)DataType.MapBuilder ||
                             refItem.LocatorType == (int)DataType.Playlist ||
                             refItem.LocatorType == (int)DataType.SheetsIssueCount ||
                             refItem.LocatorType == (int)DataType.ShowSchedule ||
                             refItem.LocatorType == (int)DataType.Script ||
                             refItem.LocatorType == (int)DataType.MediaFile ||
                             refItem.LocatorType == (int)DataType.SheetsLayout ||
                             refItem.LocatorType == (int)DataType.AssignedTask ||
                             refItem.ItemMissing));
                }
            }
            return false;
        }

        /// <summary>
        /// Header content is the enum value, localized by the header template. SortMemberPath is
        /// the enum name, which DoManualSort uses as the comparer key.
        /// </summary>
        public static DataGridColumn CreateColumn(ReferenceColumnsEnum column)
        {
            DataGridTemplateColumn dataGridColumn = new DataGridTemplateColumn();

            dataGridColumn.CellTemplate = GetColumnCellTemplate(column);
            dataGridColumn.Header = column;
            dataGridColumn.HeaderTemplate = GetColumnHeaderTemplate(column);
            dataGridColumn.CanUserResize = true;

            // The Location column, which shows an image and type-name text, cannot be sorted by
            // the user; all other columns can.
            if (column == ReferenceColumnsEnum.Location)
            {
                dataGridColumn.CanUserSort = false;
            }
            else
            {
                dataGridColumn.CanUserSort = true;
            }

            dataGridColumn.CanUserReorder = true;
            dataGridColumn.SortMemberPath = column.ToString();
            // Width comes from GetWidthOfColumn, e.g. 520 pixels for Location.
            dataGridColumn.Width = GetWidthOfColumn(column);

            return dataGridColumn;
        }

        // Reapplies the manual sort of the visible sorted column, since refreshing the grid resets its sorting.
        public static void DoManualSort(Daltemex.Controls.StandardGrid.StandardGridControl grid)
        {
            if (grid == null)
            {
                return;
            }

            // The search runs over a copy of Columns, and only the first visible column that still
            // has a SortDirection is reapplied.
            SortableObservableCollection<DataGridColumn> columnList = new SortableObservableCollection<DataGridColumn>(grid.Columns);

            string structName = "";
            DataGridColumn columnToBeSorted = null;
            foreach (var column in columnList)
            {
                if ((column.Visibility == Visibility.Visible) && (column.SortDirection != null))
                {
                    structName = column.SortMemberPath;
                    columnToBeSorted = column;
                    break;
                }
            }

            // Without such a column, the view keeps its present order.
            if (columnToBeSorted == null)
            {
                return;
            }

            // A single entry maps the column's SortMemberPath to its direction, e.g. {"Name":
            // Ascending}. The direction is also written back so the header's sort arrow agrees.
            Dictionary<string, ListSortDirection?> sortState = new Dictionary<string, ListSortDirection?>();
            if (columnToBeSorted.SortDirection == null)
            {
                sortState[structName] = ListSortDirection.Ascending;
                columnToBeSorted.SortDirection = ListSortDirection.Ascending;
            }
            else if (columnToBeSorted.SortDirection == ListSortDirection.Ascending)
            {
                sortState[structName] = ListSortDirection.Ascending;
            }
            else
            {
                sortState[structName] = ListSortDirection.Descending;
            }

            columnToBeSorted.SortDirection = sortState[structName];

            // An exception while assigning the comparer is ignored, and the previous order
            // remains.
            try
            {
                grid.View.CustomSort = new ItemReferenceColumnComparer(sortState);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns "/Name;Component/path" built from the executing assembly's simple name, the part
        /// of its full name before the first comma. For a full name starting "Foo," and the path
        /// "a.png", that is "/Foo;Component/a.png".
        /// </summary>
        public static string GetImageFromLocalResource(string path)
        {
            var assemblyNameParts = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (assemblyNameParts.Length == 0)
            {
                return string.Empty;
            }

            Uri imageUri = new Uri(string.Format("/{0};Component/{1}", assemblyNameParts[0], path), UriKind.Relative);
            return imageUri.ToString();
        }

        /// <summary>
        /// The first match wins. The extension is examined only when none of the listed data types
        /// match, and a null extension skips the media test. SheetsIssueCount maps to the sheet
        /// icon, e.g. "Common/Tree/Sheet_Small" for size "Small". Everything else that is not media
        /// gets the generic image key.
        /// </summary>
        public static string FindImageForBackboneDataType(int dataType, string extension, string sizeString)
        {
            if (dataType == (int)DataType.Playlist)
            {
                return string.Format("Common/ModuleImages/PlaylistBuilder_{0}", sizeString);
            }
            else if (dataType == (int)DataType.DataConversion)
            {
                return string.Format("Modules/LayoutDesigner/DataConverter/DataConverter_{0}", sizeString);
            }
            else if (dataType == (int)DataType.ShowSchedule)
            {
                return string.Format("Common/ModuleImages/ScheduleBuilder_{0}", sizeString);
            }
            else if (dataType == (int)DataType.SheetsIssueCount)
            {
                return string.Format("Common/Tree/Sheet_{0}", sizeString);
            }
            else if (dataType == (int)DataType.LayoutDesigner)
            {
                return string.Format("Common/ModuleImages/LayoutDesigner_{0}", sizeString);
            }
            else if (dataType == (int)DataType.MapBuilder)
            {
                return string.Format("Common/ModuleImages/MapBuilder_{0}", sizeString);
            }
            else if (dataType == (int)DataType.AssignedTask)
            {
                return string.Format("Modules/ScriptManager/Statistics/AssignedTask_{0}", sizeString);
            }
            else if (dataType == (int)DataType.Script)
            {
                return string.Format("Common/ModuleImages/ScriptEditor_{0}", sizeString);
            }
            else if (dataType == (int)DataType.Scene_Complete)
            {
                return string.Format("Modules/ScheduleBuilder/View/Day_{0}", sizeString);
            }
            else if (extension != null && TreeImages.IsMediaExtension(extension))
            {
                return string.Format("Modules/SystemManager/PlayerId/AssignMedia_{0}", sizeString);
            }
            else
            {
                return string.Format("Modules/LayoutDesigner/Insert/Image_{0}", sizeString);
            }
        }

        /// <summary>
        /// Location and ToBeDeleted use the image template. Other columns show the same-named
        /// ReferenceItem property as one trimmed, non-wrapping line.
        /// </summary>
        public static DataTemplate GetColumnCellTemplate(ReferenceColumnsEnum column)
        {
            if ((column == ReferenceColumnsEnum.Location) || (column == ReferenceColumnsEnum.ToBeDeleted))
            {
                return GetColumnImageWithTextCellTemplate(column);
            }

            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));

            factory.SetValue(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // This binding has no path, so the converter sees the whole row item and can dim
            // view-denied or missing rows. The converter is taken from the field at this moment.
            factory.SetBinding(TextBlock.OpacityProperty,
                new Binding()
                {
                    Converter = ReferenceOpacityConverter,
                    Mode = BindingMode.OneWay
                });

            if (ToolTipStyle != null)
            {
                factory.SetValue(TextBlock.StyleProperty, ToolTipStyle);
            }

            // For example, the Name column binds Text to the row's Name property.
            BindingBase binding = GetColumnCellBinding(column);
            factory.SetBinding(TextBlock.TextProperty, binding);
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Builds a horizontal panel with a 16 by 16 image set 22 pixels in. Location adds a text
        /// block after the image, and ToBeDeleted returns with the image alone.
        /// </summary>
        public static DataTemplate GetColumnImageWithTextCellTemplate(ReferenceColumnsEnum column)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            // ToBeDeleted maps its property through SelectedImageConverter to a status image.
            // Location passes its string to ReferenceTypeImageConverter, which loads it as a file
            // image or a resource image.
            BindingBase imageBinding = column == ReferenceColumnsEnum.ToBeDeleted ? GetColumnSelectedCellBinding(column) : GetColumnImageCellBinding(column);
            imageFactory.SetBinding(Image.SourceProperty, imageBinding);
            imageFactory.SetValue(Image.WidthProperty, 16.0);
            imageFactory.SetValue(Image.HeightProperty, 16.0);
            imageFactory.SetValue(Image.MarginProperty, new Thickness(22, 0, 0, 0));

            if (column == ReferenceColumnsEnum.ToBeDeleted)
            {
                // Keeps the small status image aligned to device pixels so that it is not blurred.
                imageFactory.SetValue(Image.SnapsToDevicePixelsProperty, true);
                stackPanel.AppendChild(imageFactory);
                template.VisualTree = stackPanel;
                return template;
            }

            stackPanel.AppendChild(imageFactory);

            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(TextBlock.MarginProperty, new Thickness(3, 0, 3, 0));
            textFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            if (ToolTipStyle != null)
            {
                textFactory.SetValue(TextBlock.StyleProperty, ToolTipStyle);
            }
            // With no path, the type-name converter receives the whole row item, so this text is
            // produced by that converter rather than read from Location.
            textFactory.SetBinding(TextBlock.TextProperty, new Binding() { Mode = BindingMode.OneWay, Converter = ReferenceTypeNameConverter });
            stackPanel.AppendChild(textFactory);
            template.VisualTree = stackPanel;
            return template;
        }

        void Checked_Changed_WithRel(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {

        }

        /// <summary>
        /// Gives the "Extension" entry as a string. It is empty when the key is missing and null
        /// when the value is not a string.
        /// </summary>
        public static string GetExtension(MetaDataDictionary systemMetadata)
        {
            MetaDataField field = null;
            if (systemMetadata.TryGetValue("Extension", out field))
            {
                return field.Value as string;
            }

            return string.Empty;
        }

        /// <summary>
        /// Fixed pixel widths: Location 520, Name 200, ToBeDeleted 30, and 100 for
        /// ThumbnailImagePath and any other column.
        /// </summary>
        public static DataGridLength GetWidthOfColumn(ReferenceColumnsEnum column)
        {
            double width = 100;
            switch (column)
            {
                case ReferenceColumnsEnum.Location:
                    width = 520;
                    break;
                case ReferenceColumnsEnum.Name:
                    width = 200;
                    break;
                case ReferenceColumnsEnum.ThumbnailImagePath:
                    width = 100;
                    break;
                case ReferenceColumnsEnum.ToBeDeleted:
                    width = 30;
                    break;
                default:
                    break;
            }

            return new DataGridLength(width);
        }

        public static void InitializeGridControlHelper()
        {
            // Converters are created only while their fields are null, so later calls keep the
            // instances already captured by bindings. The style is reloaded on every call.
            if (ReferenceOpacityConverter == null)
            {
                ReferenceOpacityConverter = new ReferenceTypeToOpacityConverter();
            }

            if (ReferenceTypeImageConverter == null)
            {
                ReferenceTypeImageConverter = new ReferenceTypeToImageSourceConverter();
            }

            if (ReferenceTypeNameConverter == null)
            {
                ReferenceTypeNameConverter = new ReferenceTypeToTypeNameConverter();
            }

            if (SelectedImageConverter == null)
            {
                SelectedImageConverter = new SelectedToImageSourceConverter();
            }

            LoadToolTipStyleResource();
        }

        /// <summary>
        /// Enabled when CanOpen accepts the selected row. Running it closes the result window and
        /// opens the item in its module.
        /// </summary>
        public static ICommand NewCommandOpen(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                AddInBase mRef = moduleRef;
                StandardGridControl grid = a as StandardGridControl;
                if (grid != null && grid.SelectedItem != null)
                {
                    ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                    if (refItem != null && refItem.LocatorType != (int)DataType.MediaFile)
                    {
                        // The DataContext must be a ReferenceResultViewModel. Its Owner window
                        // closes before the module is asked to open the locator.
                        ReferenceResultViewModel mainModel = grid.DataContext as ReferenceResultViewModel;
                        mainModel.Owner.Close();
                        // The type-to-module mapping in GridControlHelper.OpenModuleFile matches
                        // the one in OpenModuleFile of this class.
                        GridControlHelper.OpenModuleFile(mRef, refItem);
                    }
                }
            },
                (a) =>
                {
                    StandardGridControl grid = a as StandardGridControl;
                    // A parameter that is not a grid disables the command.
                    return grid != null && CanOpen(grid);
                });
        }

        /// <summary>
        /// Copies, as text lines, every row in the grid's Items that is a viewable ReferenceItem,
        /// not just the selection.
        /// </summary>
        public static ICommand NewCopyFoundItemsCommand(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                StandardGridControl grid = a as StandardGridControl;
                if (grid != null && grid.Items != null && grid.Items.Count > 0)
                {
                    SortableObservableCollection<DataGridColumn> columnList = new SortableObservableCollection<DataGridColumn>(grid.Columns);
                    IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
                    columnList.Sort(comparer);

                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var item in grid.Items)
                    {
                        ReferenceItem refItem = item as ReferenceItem;
                        if (refItem != null && !refItem.ViewPermissionDenied)
                        {
                            // The line format is "Location|Name", e.g. "A/B|C" for a row at A/B
                            // named C.
                            stringBuilder.Append(string.Format("{0}|{1}", refItem.Location, refItem.Name));
                            stringBuilder.AppendLine();
                        }
                    }

                    try
                    {
                        // A clipboard failure ends the command without any message.
                        Clipboard.SetText(stringBuilder.ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            },
                (a) =>
                {
                    StandardGridControl grid = a as StandardGridControl;
                    // Enabled only while a viewable ReferenceItem is selected; the copy itself
                    // does not use the selection.
                    if (grid != null && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                        if (refItem != null)
                        {
                            return !refItem.ViewPermissionDenied;
                        }
                    }
                    return false;
                });
        }

        /// <summary>
        /// Copies the selected row's locator through CopyLocationPath. It is enabled by the same
        /// rule as the found-items copy.
        /// </summary>
        public static ICommand NewCopyLocationCommand(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                AddInBase mRef = moduleRef;
                StandardGridControl grid = a as StandardGridControl;
                if (grid != null && grid.SelectedItem != null)
                {
                    ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                    if (refItem != null)
                    {
                        CopyLocationPath(mRef, refItem);
                    }
                }
            },
                (a) =>
                {
                    StandardGridControl grid = a as StandardGridControl;
                    if (grid != null && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                        if (refItem != null)
                        {
                            return !refItem.ViewPermissionDenied;
                        }
                    }
                    return false;
                });
        }

        /// <summary>
        /// Each run opens a new relationships dialog for the selected row's locator, reusing the
        /// window, connection and module captured here. CanShowRelationships decides when it is
        /// enabled.
        /// </summary>
        public static ICommand NewRealtionsShipsDialogCommand(Window window, BackboneConnection connection, AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                StandardGridControl grid = a as StandardGridControl;
                if (grid != null && grid.SelectedItem != null)
                {
                    ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                    if (refItem != null)
                    {
                        ShowNewReferencesDialogForLocator(window, connection, moduleRef, refItem.Locator);
                    }
                }
            },
                (a) =>
                {
                    StandardGridControl grid = a as StandardGridControl;
                    return CanShowRelationships(grid);
                });
        }

        /// <summary>
        /// Returns early for a null module, missing HostExtras or an empty locator. Playlist,
        /// layout, schedule, script and map items go to their own module names, so a Playlist opens
        /// in "Playlist Builder"; every other type goes to "Data Manager".
        /// </summary>
        public static void OpenModuleFile(AddInBase moduleReference, ReferenceItem refItem)
        {
            if (moduleReference == null)
            {
                return;
            }

            Daltemex.Module.HostExtras extras = moduleReference.HostExtras;
            if (extras == null || string.IsNullOrEmpty(refItem.Locator))
            {
                return;
            }

            if (refItem.LocatorType == (int)DataType.Playlist)
            {
                extras.Select(ModulePlaylistBuilder, refItem.Locator);
            }
            else if (refItem.LocatorType == (int)DataType.LayoutDesigner)
            {
                extras.Select(ModuleLayoutDesigner, refItem.Locator);
            }
            else if (refItem.LocatorType == (int)DataType.ShowSchedule)
            {
                extras.Select(ModuleScheduleBuilder, refItem.Locator);
            }
            else if (refItem.LocatorType == (int)DataType.Script)
            {
                extras.Select(ModuleScriptBuilder, refItem.Locator);
            }
            else if (refItem.LocatorType == (int)DataType.MapBuilder)
            {
                extras.Select(ModuleMapBuilder, refItem.Locator);
            }
            else
            {
                extras.Select(ModuleDataManager, refItem.Locator);
            }
        }

        /// <summary>
        /// Builds the model, the view model and a non-modal RelatedItemsDialog on the given
        /// connection and module.
        /// </summary>
        public static void ShowNewReferencesDialogForLocator(Window window, BackboneConnection connection, AddInBase moduleRef, string path)
        {
            ItemReferenceModel model = new ItemReferenceModel(connection);
            ItemReferenceViewModel viewModel = new ItemReferenceViewModel(moduleRef, model);
            RelatedItemsDialog dialog = new RelatedItemsDialog(viewModel, false, false);
            dialog.Owner = window;
            dialog.Show();
            // Clearing Owner after Show detaches the dialog, so it is not closed or minimized
            // along with the calling window, as owned WPF windows are.
            dialog.Owner = null;
            // The lookup runs after the dialog is shown, against the view model the dialog was
            // built with.
            viewModel.LookupItem(path, true);
        }

        /// <summary>
        /// Only the six listed data types can be opened, and only for viewable rows; media files
        /// and assigned tasks are not among them.
        /// </summary>
        private static bool CanOpen(object a)
        {
            StandardGridControl grid = a as StandardGridControl;
            if (grid != null && grid.SelectedItem != null)
            {
                ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                if (refItem != null)
                {
                    return ((!refItem.ViewPermissionDenied) &&
                        (refItem.LocatorType == (int)DataType.SheetsLayout ||
                        refItem.LocatorType == (int)DataType.LayoutDesigner ||
                        refItem.LocatorType == (int)DataType.MapBuilder ||
                        refItem.LocatorType == (int)DataType.Playlist ||
                        refItem.LocatorType == (int)DataType.Script ||
                        refItem.LocatorType == (int)DataType.ShowSchedule));
                }
            }
            return false;
        }

        private static void CopyLocationPath(AddInBase moduleRef, ReferenceItem refItem)
        {
            try
            {
                // The locator goes on the clipboard as text. If the clipboard cannot be set, a
                // message box shows the localized ClipboardFailed text with the exception message.
                System.Windows.Clipboard.SetData(DataFormats.Text, refItem.Locator);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Resources.ClipboardFailed, e.Message));
            }
        }

        /// <summary>
        /// A one-way binding to the property named after the enum member.
        /// </summary>
        private static BindingBase GetColumnCellBinding(ReferenceColumnsEnum column)
        {
            return new Binding()
            {
                Path = new PropertyPath(column.ToString()),
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// The path-less text binding receives the header content, which is the enum value
        /// CreateColumn assigns. A new LocalizedEnumConverter per header turns it into display
        /// text.
        /// </summary>
        private static DataTemplate GetColumnHeaderTemplate(ReferenceColumnsEnum column)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factory.SetBinding(TextBlock.TextProperty, new Binding()
            {
                Mode = BindingMode.OneWay,
                Converter = new LocalizedEnumConverter(typeof(ReferenceColumnsEnum))
            });

            if (ToolTipStyle != null)
            {
                factory.SetValue(TextBlock.StyleProperty, ToolTipStyle);
            }
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Uses whatever converter ReferenceTypeImageConverter holds at the time of the call.
        /// </summary>
        public static BindingBase GetColumnImageCellBinding(ReferenceColumnsEnum column)
        {
            return new Binding()
            {
                Path = new PropertyPath(column.ToString()),
                Converter = ReferenceTypeImageConverter,
                Mode = BindingMode.OneWay,
            };
        }

        private static BindingBase GetColumnSelectedCellBinding(ReferenceColumnsEnum column)
        {
            // The Binding(string) constructor supplies the path, which is the property named after
            // the column.
            return new Binding(column.ToString())
            {
                Converter = SelectedImageConverter,
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// Loads the TextBlockService style from the Daltemex.Controls XAML dictionary and derives
        /// a new TextBlock style from it. Any exception sets ToolTipStyle to null, so templates
        /// omit the style.
        /// </summary>
        private static void LoadToolTipStyleResource()
        {
            ResourceDictionary themeDictionary = new ResourceDictionary();
            themeDictionary.Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml",
                            UriKind.RelativeOrAbsolute);
            try
            {
                ToolTipStyle = new Style(typeof(TextBlock), themeDictionary["TextBlockService"] as Style);
            }
            catch (Exception)
            {
                ToolTipStyle = null;
            }
        }
    }
}
