/*
 * Static helpers that turn reference lookup results into ReferenceItem rows and build the DataGrid
 * columns, sorting and commands that show and act on them. InitializeGridControlHelper must fill
 * the converter fields and ToolTipStyle before columns are created, because each template and
 * binding copies the field values when it is built. Cell bindings either read the ReferenceItem
 * property named after the column's enum member, or have no path and receive the whole row.
 * Commands take the StandardGridControl as their parameter and act on its selection or rows;
 * opening maps the item's type to a host module name for HostExtras.Select.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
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
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// No per-grid state is kept. The converters and the tooltip style live in static fields shared
    /// by every grid whose columns come from here, so one initialization serves all of them.
    /// </summary>
    public class GridControlHelper
    {
        //***************See other code for clarification of hard values below. 
        public const string ModuleDataManager = "Data Manager";
        public const string ModuleScriptManager = "Script Manager";
        public const string ModuleScriptBuilder = "Script Editor";
        public const string ModulePlaylistBuilder = "Playlist Builder";
        public const string ModuleLayoutDesigner = "Layout Designer";
        public const string ModuleScheduleBuilder = "Schedule Builder";
        public const string ModuleMapBuilder = "Map Builder";

        //*********************************

        // These should be readonly, but some of the HomeEditors don't call Initialize(). :(
        public static ReferenceTypeToOpacityConverter ReferenceOpacityConverter;
        public static ReferenceTypeToImageSourceConverter ReferenceTypeImageConverter;
        public static SelectedToImageSourceConverter SelectedImageConverter;
        public static ReferenceTypeToTypeNameConverter ReferenceTypeNameConverter;
        /// <summary>
        /// Null until LoadToolTipStyleResource succeeds. Templates read it when they are built, so
        /// columns created while it is null keep unstyled text blocks even after a later load.
        /// </summary>
        public static Style ToolTipStyle = null;

        // This function is changed in standardgrid
        public static ReferenceItem BuildReferenceItem(TelvidorLocatorReferenceArgs locatorReference, bool hidePermisionedItems, bool isReferencedBy)
        {
            ReferenceItem item = null;
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                if (locatorReference.Exists && locatorReference.HasViewPermission)
                {
                    // The metadata arrives as a string and is parsed into a dictionary. Extension
                    // and thumbnail are taken only when their keys exist; otherwise both stay
                    // empty strings.
                    MetaDataDictionary metaDataDictionary = MetaDataDictionary.FromString(locatorReference.SystemMetadata);
                    string extension = string.Empty;
                    if (metaDataDictionary.ContainsKey(MetaDataDictionary.SystemMetadata.Extension))
                    {
                        extension = GetExtension(metaDataDictionary);
                    }

                    string thumbnailPath = string.Empty;
                    MetaDataField tfield;
                    if (metaDataDictionary.TryGetValue(MetaDataDictionary.SystemMetadata.Thumbnail, out tfield))
                    {
                        // The as-cast gives null when the stored value is not a string, so
                        // thumbnailPath may end up null rather than empty.
                        thumbnailPath = tfield.Value as string;
                    }

                    // The icon key comes from the data type, and the extension is consulted only
                    // for types FindImageForBackboneDataType does not list. The key is stored as
                    // ThumbnailImagePath, while the metadata thumbnail goes to the constructor.
                    string imagePath = FindImageForBackboneDataType(locatorReference.DataType, extension, GridControlUtilities.SizeSmall);

                    // Here the referenced-by flag is the caller's isReferencedBy.
                    // ViewPermissionDenied is false because this branch requires
                    // HasViewPermission.
                    item = new ReferenceItem(locatorReference.ReferenceItemFullPath, locatorReference.DataType, isReferencedBy, thumbnailPath, extension)
                    {
                        ViewPermissionDenied = !locatorReference.HasViewPermission,
                        ThumbnailImagePath = imagePath,
                    };
                }
                else if (!hidePermisionedItems)
                {
                    // The placeholder uses data type 0 and an empty thumbnail and extension. Its
                    // referenced-by flag is derived from LocatorReferenceType instead of from the
                    // isReferencedBy argument.
                    item = new ReferenceItem(locatorReference.OriginalLocator, 0, locatorReference.LocatorReferenceType == LocatorReferenceType.LocatorRefTypeReferencedBy, string.Empty, string.Empty, true, !locatorReference.HasViewPermission);

                    // The icon follows the denied flag read back from the new item: a row not
                    // marked denied gets the missing-item warning icon, and a denied row gets the
                    // lock icon.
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

            // Null tells the caller that no row should be shown for this reference.
            return item;
        }

        /// <summary>
        /// True only when the argument is a StandardGridControl whose selection is a ReferenceItem
        /// that is not view-denied. That item must also be either one of the listed data types or
        /// marked missing. A null or non-grid argument gives false.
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
                            (refItem.LocatorType == (int)DataType.DeviceConfiguration ||
                             refItem.LocatorType == (int)DataType.LayoutDesigner ||
                             refItem.LocatorType == (int)DataType.MapBuilder ||
                             refItem.LocatorType == (int)DataType.Playlist ||
                             refItem.LocatorType == (int)DataType.Schedule ||
                             refItem.LocatorType == (int)DataType.Script ||
                             refItem.LocatorType == (int)DataType.ScriptImplementation ||
                             refItem.LocatorType == (int)DataType.SheetsIssueCount ||
                             refItem.LocatorType == (int)DataType.SheetsLayout ||
                             refItem.LocatorType == (int)DataType.ShowSchedule ||
                             refItem.ItemMissing));
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a template column whose header content is the enum value itself, so the header
        /// template's path-less binding receives the enum and localizes it. SortMemberPath is the
        /// enum member name, which DoManualSort later uses as the key handed to
        /// ItemReferenceColumnComparer.
        /// </summary>
        public static DataGridColumn CreateColumn(ReferenceColumnsEnum column)
        {
            DataGridTemplateColumn dataGridColumn = new DataGridTemplateColumn();

            dataGridColumn.CellTemplate = GetColumnCellTemplate(column);
            dataGridColumn.Header = column;
            dataGridColumn.HeaderTemplate = GetColumnHeaderTemplate(column);
            dataGridColumn.CanUserResize = true;

            // The ToBeDeleted cell shows only an image, and user sorting is turned off for it;
            // every other column can be sorted.
            if (column == ReferenceColumnsEnum.ToBeDeleted)
            {
                dataGridColumn.CanUserSort = false;
            }
            else
            {
                dataGridColumn.CanUserSort = true;
            }

            dataGridColumn.CanUserReorder = true;
            dataGridColumn.SortMemberPath = column.ToString();
            // Width comes from GetWidthOfColumn as a fixed pixel length, e.g. 380 for Location.
            dataGridColumn.Width = GetWidthOfColumn(column); ;

            return dataGridColumn;
        }

        //This function should call any columns that manually sort have to have called on refresh of grid (it resets standard grid sorting so it is needed later) 
        public static void DoManualSort(Daltemex.Controls.StandardGrid.StandardGridControl grid)
        {
            if (grid == null)
            {
                return;
            }

            // The loop walks a copy of Columns and keeps the first visible column that still
            // carries a SortDirection. Later sorted columns are ignored, so only one sort key is
            // reapplied.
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

            // With no visible sorted column, the view keeps whatever order it has.
            if (columnToBeSorted == null)
            {
                return;
            }

            // The comparer gets a one-entry dictionary from the column's SortMemberPath to its
            // direction; a Name column sorted descending yields {"Name": Descending}. The
            // direction is also written back to the column so its header sort arrow agrees.
            Dictionary<string, ListSortDirection?> SortState = new Dictionary<string, ListSortDirection?>();
            if (columnToBeSorted.SortDirection == null)
            {
                SortState[structName] = ListSortDirection.Ascending;
                columnToBeSorted.SortDirection = ListSortDirection.Ascending;
            }
            else if (columnToBeSorted.SortDirection == ListSortDirection.Ascending)
            {
                SortState[structName] = ListSortDirection.Ascending;
            }
            else
            {
                SortState[structName] = ListSortDirection.Descending;
            }

            columnToBeSorted.SortDirection = SortState[structName];

            // Assigning CustomSort makes the view re-sort with the comparer. An exception from
            // that assignment is ignored and leaves the previous order in place.
            try
            {
                grid.View.CustomSort = new ItemReferenceColumnComparer(SortState);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds a relative pack-style URI string from the executing assembly's simple name, which
        /// is the first comma-separated part of its full name. For a full name beginning "Foo," and
        /// path "Images/a.png", the result is "/Foo;Component/Images/a.png".
        /// </summary>
        public static string GetImageFromLocalResource(string path)
        {

            var assemblyNameArray = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (assemblyNameArray.Length > 0)
            {
                Uri imageUri = new Uri(string.Format("/{0};Component/{1}", assemblyNameArray[0], path), UriKind.Relative);
                return imageUri.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The checks run top to bottom, and the first matching data type wins. The extension
        /// matters only when no listed type matches, and a null extension falls through to the
        /// generic image key. The result is a resource key with sizeString appended after an
        /// underscore, so Script with size "Small" gives "Common/ModuleImages/ScriptEditor_Small".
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
            else if (dataType == (int)DataType.SheetsLayout)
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
        /// Location and ToBeDeleted get the image-based template. All other columns get a single
        /// trimmed, non-wrapping text block.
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
            // This binding has no path, so its source is the row's ReferenceItem itself. The
            // converter passed is whatever ReferenceOpacityConverter holds right now, which is
            // null if initialization has not run.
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


            // Text comes from the ReferenceItem property named after the enum member, so the Name
            // column binds to Name.
            BindingBase binding = GetColumnCellBinding(column);
            factory.SetBinding(TextBlock.TextProperty, binding);
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Lays out a horizontal panel with a 16 by 16 image indented 22 pixels. For Location a
        /// text block follows the image; ToBeDeleted returns after the image.
        /// </summary>
        public static DataTemplate GetColumnImageWithTextCellTemplate(ReferenceColumnsEnum column)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
            // ToBeDeleted binds its image to the ToBeDeleted property through
            // SelectedImageConverter. Location binds to the Location property through
            // ReferenceTypeImageConverter, which treats the string as a file path or resource key.
            BindingBase imageBinding = column != ReferenceColumnsEnum.ToBeDeleted ? GetColumnImageCellBinding(column) : GetColumnSelectedCellBinding(column);
            imageFactory.SetBinding(Image.SourceProperty, imageBinding);
            imageFactory.SetValue(Image.WidthProperty, 16.0);
            imageFactory.SetValue(Image.HeightProperty, 16.0);
            imageFactory.SetValue(Image.MarginProperty, new Thickness(22, 0, 0, 0));

            if (column == ReferenceColumnsEnum.ToBeDeleted)
            {
                // SnapsToDevicePixels keeps the small status image on whole pixels so that it is
                // not blurred.
                imageFactory.SetValue(Image.SnapsToDevicePixelsProperty, true);
                stackPanel.AppendChild(imageFactory);
                template.VisualTree = stackPanel;
                return template;
            }

            stackPanel.AppendChild(imageFactory);

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(TextBlock.MarginProperty, new Thickness(3, 0, 3, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            if (ToolTipStyle != null)
            {
                factory.SetValue(TextBlock.StyleProperty, ToolTipStyle);
            }
            // The text binding has no path, so ReferenceTypeNameConverter receives the whole row
            // item. The Location cell text therefore comes from that converter rather than
            // directly from the Location property.
            factory.SetBinding(TextBlock.TextProperty, new Binding() { Mode = BindingMode.OneWay, Converter = ReferenceTypeNameConverter });
            stackPanel.AppendChild(factory);
            template.VisualTree = stackPanel;
            return template;
        }

        void Checked_Changed_WithRel(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {

        }

        /// <summary>
        /// Returns the Extension entry as a string. It gives an empty string when the key is absent
        /// and null when the stored value is not a string.
        /// </summary>
        public static string GetExtension(MetaDataDictionary systemMetadata)
        {
            MetaDataField elem = null;
            if (systemMetadata.TryGetValue(MetaDataDictionary.SystemMetadata.Extension, out elem))
            {
                return elem.Value as string;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Location gets 380 pixels, Name 200 and ToBeDeleted 30. ThumbnailImagePath and every
        /// unlisted column get 100.
        /// </summary>
        public static DataGridLength GetWidthOfColumn(ReferenceColumnsEnum column)
        {
            double width = 100;
            switch (column)
            {
                case ReferenceColumnsEnum.Location:
                    width = 380;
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

        //****************************** these converters should be readonly, but some of the homeeditors don't call initialize. 
        public static void InitializeGridControlHelper()
        {
            // Each converter is created only while its field is null, so repeated calls keep the
            // existing instances and the bindings already built with them. The tooltip style, by
            // contrast, is reloaded on every call.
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
        /// The command may run only when CanOpen accepts the selected row. Running it closes the
        /// result window and then asks the host to open the item.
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
                        // The grid's DataContext is expected to be a ReferenceResultViewModel. Its
                        // Owner window is closed first, and the module then opens the item's
                        // locator through OpenModuleFile.
                        ReferenceResultViewModel mainModel = grid.DataContext as ReferenceResultViewModel;
                        mainModel.Owner.Close();
                        GridControlHelper.OpenModuleFile(mRef, refItem);
                    }
                }
            },
                (a) =>
                {
                    // validate entries
                    StandardGridControl grid = a as StandardGridControl;
                    // A parameter that is not a grid disables the command.
                    return grid != null ? CanOpen(grid) : false;
                });
        }

        /// <summary>
        /// Copies every row in grid.Items to the clipboard as text, not only the selection. Rows
        /// that are not a ReferenceItem, or are view-denied, are left out.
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

                    //I would be able to use csv string in clipboard but unfortunately the excel like this file format. 
                    //There is finding dialog that would be able to write the values correctly but because this is only one finding dialog what i have seen.  
                    //That would work just for that dialog, because of this is just straigth csv file. 

                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var item in grid.Items)
                    {
                        ReferenceItem refItem = item as ReferenceItem;
                        if (refItem != null && !refItem.ViewPermissionDenied)
                        {
                            // Each row becomes one line of "Location|Name"; a row at "A/B" named
                            // "C" gives "A/B|C" followed by a line break.
                            stringBuilder.Append(string.Format("{0}|{1}", refItem.Location, refItem.Name));
                            stringBuilder.AppendLine();
                        }
                    }

                    // Clipboard.SetText replaces the clipboard contents. If setting it fails, the
                    // command ends without any message.
                    try
                    {
                        //Somehow csv were not working as i wanted so i changed the separator char. 
                        Clipboard.SetText(stringBuilder.ToString());
                    }
                    catch (Exception m)
                    {
                    }
                }
            },
                (a) =>
                {
                    // validate entries
                    StandardGridControl grid = a as StandardGridControl;
                    // The command is enabled only while a viewable ReferenceItem is selected. The
                    // selection itself is not used when copying.
                    if (grid is StandardGridControl && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                        if (refItem != null)
                        {
                            return (!refItem.ViewPermissionDenied) ? true : false;
                        }
                    }
                    return false;
                });
        }

        /// <summary>
        /// Copies the selected row's Locator string through CopyLocationPath. It is enabled under
        /// the same rule as the found-items copy.
        /// </summary>
        public static ICommand NewCopyLocationCommand(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                AddInBase mRef = moduleRef;
                StandardGridControl grid = a as StandardGridControl;
                if (grid is StandardGridControl && grid.SelectedItem != null)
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
                    // validate entries
                    StandardGridControl grid = a as StandardGridControl;
                    if (grid is StandardGridControl && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                        if (refItem != null)
                        {
                            return (!refItem.ViewPermissionDenied) ? true : false;
                        }
                    }
                    return false;
                });
        }

        /// <summary>
        /// The window, connection and module captured here are reused on every run to open a
        /// RelatedItemsDialog for the selected row's locator. CanShowRelationships decides when the
        /// command is enabled.
        /// </summary>
        public static ICommand NewRealtionsShipsDialogCommand(Window window, BackboneConnection connection, AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
                    {
                        StandardGridControl grid = a as StandardGridControl;
                        if (grid is StandardGridControl && grid.SelectedItem != null)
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
                            // validate entries
                            StandardGridControl grid = a as StandardGridControl;
                            return CanShowRelationships(grid);
                        });
        }

        /// <summary>
        /// Nothing happens when the module reference, its HostExtras or the item's locator is
        /// missing. The data type picks the module name, so Script opens in "Script Editor". Every
        /// unlisted type opens in "Data Manager", including SheetsLayout, which CanOpen accepts.
        /// </summary>
        public static void OpenModuleFile(AddInBase moduleReference, ReferenceItem refItem)
        {
            if (moduleReference == null)
            {
                return;
            }

            Daltemex.Module.HostExtras extras = moduleReference.HostExtras;
            if (extras != null && !string.IsNullOrEmpty(refItem.Locator))
            {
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
        }

        /// <summary>
        /// Creates the model on the given connection, wraps it in a view model for the module, and
        /// shows a non-modal RelatedItemsDialog bound to it.
        /// </summary>
        public static void ShowNewReferencesDialogForLocator(Window window, BackboneConnection connection, AddInBase moduleRef, string path)
        {
            ItemReferenceModel newModel = new ItemReferenceModel(connection);
            ItemReferenceViewModel newViewModel = new ItemReferenceViewModel(moduleRef, newModel);
            RelatedItemsDialog rDialog = new RelatedItemsDialog(newViewModel);
            rDialog.Owner = window;
            rDialog.Show();
            // Owner is set only for the Show call and cleared afterwards. The dialog is then not
            // closed or minimized together with the calling window, as owned WPF windows are.
            rDialog.Owner = null;
            // The lookup starts after the dialog is on screen and runs against the same view model
            // the dialog displays.
            newViewModel.LookupItem(path, true);
        }

        /// <summary>
        /// Only the six listed data types can be opened, and only when the row is not view-denied.
        /// Other types keep the open command disabled, including those CanShowRelationships
        /// accepts.
        /// </summary>
        private static bool CanOpen(object a)
        {
            StandardGridControl grid = a as StandardGridControl;
            if (grid is StandardGridControl && grid.SelectedItem != null)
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
                // Places the locator on the clipboard as plain text. A clipboard failure, such as
                // another process holding the clipboard open, is reported in a message box built
                // from the localized ClipboardFailed text and the exception message.
                System.Windows.Clipboard.SetData(DataFormats.Text, refItem.Locator);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Resources.ClipboardFailed, e.Message));
            }
        }

        /// <summary>
        /// A one-way binding to the ReferenceItem property named after the enum member; the cells
        /// are display only.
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
        /// The header text binding has no path, so it receives the header content, which
        /// CreateColumn sets to the enum value. LocalizedEnumConverter turns that value into
        /// display text, and a new converter is created for each header.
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
        /// Binds to the property named after the column and converts its string to an image. It
        /// uses the converter held by ReferenceTypeImageConverter at the time of this call.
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
            // The Binding(string) constructor sets the path, so this is the same kind of property
            // binding as the others. SelectedImageConverter maps the value to a status image.
            return new Binding(column.ToString())
            {
                Converter = SelectedImageConverter,
                Mode = BindingMode.OneWay

            };
        }

        /// <summary>
        /// Loads the TextBlockService style from a XAML dictionary in the Daltemex.Controls
        /// assembly and wraps it in a new TextBlock style based on it. On an exception,
        /// ToolTipStyle is set to null and the templates then go without a style.
        /// </summary>
        private static void LoadToolTipStyleResource()
        {
            ResourceDictionary themeDic = new ResourceDictionary();
            themeDic.Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml",
                            UriKind.RelativeOrAbsolute);
            try
            {
                ToolTipStyle = new Style(typeof(TextBlock), themeDic["TextBlockService"] as Style);
            }
            catch (Exception e)
            {
                ToolTipStyle = null;
            }

        }
    }
}
