/*
 * Static helper behind the WPF grids that list references between stored items. It turns locator
 * records into ReferenceItem rows, picks an icon path for each item from its data type and file
 * extension, and builds template columns whose cells and headers depend on the shared converters
 * and tooltip style held in the static fields. InitializeGridControlHelper has to run before
 * CreateColumn or the template methods, because each template reads the converter fields and
 * ToolTipStyle when it is built. The command factories take the grid itself as the command
 * parameter. They act on its selected ReferenceItem, or on all of its rows for the
 * copy-found-items command, and pass work on to OpenModuleFile, the clipboard or the relationships
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infralution.Localization.Wpf;
using Daltemex.BackboneShared;
using Daltemex.Common.Support;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs.Properties;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Interface;
using Daltemex.Module;

namespace Daltemex.Controls.Dialogs
{
    public class GridControlHelper
    {

        #region Methods
        /// <summary>
        /// Builds a row for a cell locator: the row shows the given path and the locator's cell,
        /// and its details come from the locator's name. The icon is looked up with the fixed code
        /// 29 and no extension, and the row gets the fixed code 30, the same literal that the
        /// copy-found-items command checks to copy only the location.
        /// </summary>
        public static ReferenceItem BuildReferenceItemDetail(string locatorPath, CellLocatorDetail locatorReference)
        {
            string imageSource;

            imageSource = FindImageForBackboneDataType(29, string.Empty, "Small");

            return new ReferenceItem(
                locatorPath,
                locatorReference.Cell,
                30, false,
                details: locatorReference.Name)
            {
                ViewPermissionDenied = false,
                ThumbnailImagePath = imageSource
            };
        }

        /// <summary>
        /// Same as the detail builder, but the row is labelled with the locator's name and carries
        /// its full text, so the search grid can show and sort by it.
        /// </summary>
        public static ReferenceItem BuildReferenceItemSearch(CellLocatorDetail locatorReference)
        {
            string imageSource;

            imageSource = FindImageForBackboneDataType(29, string.Empty, "Small");

            return new ReferenceItem(locatorReference.Name, locatorReference.Cell, locatorReference.FullText,
                                     30, false,
                                     details: locatorReference.Name)
            {
                ViewPermissionDenied = false,
                ThumbnailImagePath = imageSource
            };
        }

        /// <summary>
        /// Returns one of three results. It returns null when the path is empty. It returns a full
        /// row when the item exists and may be viewed. It returns a placeholder row when the item
        /// is missing or denied and hidePermisionedItems is false. When hidePermisionedItems is
        /// true, a missing or denied item also gives null.
        /// </summary>
        public static ReferenceItem BuildReferenceItem(TelvidorLocatorReferenceArgs locatorReference, bool hidePermisionedItems)
        {
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                if (locatorReference.Exists && locatorReference.HasViewPermission)
                {
                    // The system metadata arrives as a serialized string. The extension is read
                    // only when its key is present, and the thumbnail becomes null if its stored
                    // value is not a string.
                    MetaDataDictionary systemMetadata = MetaDataDictionary.FromString(locatorReference.SystemMetadata);
                    string extension = string.Empty;
                    if (systemMetadata.ContainsKey("Extension"))
                    {
                        extension = GetExtension(systemMetadata);
                    }
                    string thumbnail = string.Empty;
                    MetaDataField field;
                    if (systemMetadata.TryGetValue("Thumbnail", out field))
                    {
                        thumbnail = field.Value as string;
                    }
                    string imageSource = FindImageForBackboneDataType(locatorReference.DataType, extension, "Small");
                    // End-of-data references append a lookup segment to the path, so the display
                    // cell is rebuilt from two parts. Example: "S!B3|<Lookup!C7:Price>" gives the
                    // location "S!B3", the lookup column "C" and the referenced cell "B3", which
                    // becomes "C3". The description is then "Values: C3  Metadata: Price".
                    if (locatorReference.DataType == (int)BackboneDataType.EndOfDataType)
                    {
                        // The location is everything before the "|<Lookup!" marker. The lookup
                        // text starts just after the "|", so it begins with "<Lookup!".
                        string referencedItemLocation = locatorReference.ReferenceItemFullPath.Substring(0, locatorReference.ReferenceItemFullPath.IndexOf("|<Lookup!"));
                        string lookup = locatorReference.ReferenceItemFullPath.Substring(locatorReference.ReferenceItemFullPath.IndexOf("|<Lookup!") + 1);
                        // Takes the lookup cell between the first "!" and the ":", for example
                        // "C7".
                        string cell = lookup.Substring(lookup.IndexOf("!") + 1);
                        cell = cell.Substring(0, cell.IndexOf(":"));
                        // Walks back over the trailing row digits so that only the column letters
                        // stay: "C7" becomes "C".
                        int indxOfRowLetter = cell.Length - 1;
                        while (char.IsDigit(cell[indxOfRowLetter]))
                        {
                            --indxOfRowLetter;
                        }
                        cell = cell.Substring(0, indxOfRowLetter + 1);
                        // The referenced cell follows the first "!" in the location. Its leading
                        // non-digit characters are its column letters, for example "B" in "B3".
                        string cellLocation = referencedItemLocation.Substring(referencedItemLocation.IndexOf("!") + 1);
                        int firstDigitIndex = 0;
                        string columnAsLetter = string.Empty;
                        while (!char.IsDigit(cellLocation[firstDigitIndex]))
                        {
                            columnAsLetter += cellLocation[firstDigitIndex];
                            ++firstDigitIndex;
                        }
                        // Puts the lookup column in place of the referenced column and keeps the
                        // referenced row, so "B3" becomes "C3".
                        cell = cellLocation.Replace(columnAsLetter, cell);
                        // The metadata name lies between the ":" and the closing ">" of the lookup
                        // segment.
                        string metadataName = lookup.Substring(lookup.IndexOf(":") + 1);
                        metadataName = metadataName.Substring(0, metadataName.IndexOf(">"));
                        string description = string.Format("Values: {0}  Metadata: {1}", cell, metadataName);
                        // The row keeps the location without the lookup segment as its path and
                        // the original cell as CellRange. Only the description shows the rebuilt
                        // cell.
                        return new ReferenceItem(
                            referencedItemLocation, locatorReference.DataType,
                            (locatorReference.LocatorReferenceType == LocatorReferenceType.Internal), thumbnail, extension, description)
                        {
                            CellRange = cellLocation,
                            ViewPermissionDenied = !locatorReference.HasViewPermission,
                            ThumbnailImagePath = imageSource
                        };
                    }
                    else
                    {
                        // Other data types keep the whole path unchanged. The internal flag is
                        // true only for LocatorReferenceType.Internal.
                        return new ReferenceItem(
                            locatorReference.ReferenceItemFullPath, locatorReference.DataType,
                            (locatorReference.LocatorReferenceType == LocatorReferenceType.Internal), thumbnail, extension)
                        {
                            ViewPermissionDenied = !locatorReference.HasViewPermission,
                            ThumbnailImagePath = imageSource
                        };
                    }
                }
                else if (!hidePermisionedItems)
                {
                    // Placeholder with type 0 and no thumbnail or extension. The last two
                    // arguments are the positions that BuildPermissionedItem names missing and
                    // permissionDenied, so this row is flagged missing and marked denied when view
                    // permission is lacking.
                    ReferenceItem item = new ReferenceItem(locatorReference.ReferenceItemFullPath, 0, (locatorReference.LocatorReferenceType == LocatorReferenceType.Internal), string.Empty, string.Empty, true, !locatorReference.HasViewPermission);
                    // Denied rows get the lock icon. Rows that may be viewed but don't exist get
                    // the missing warning icon.
                    if (!item.ViewPermissionDenied)
                    {
                        item.ThumbnailImagePath = "Common/Warnings/Missing_Small";
                    }
                    else
                    {
                        item.ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small";
                    }
                    return item;
                }
            }

            return null;
        }
        /// <summary>
        /// Result-list form of BuildReferenceItem. It always passes false as the internal flag, has
        /// no end-of-data lookup handling, and gives the row only its path, type and icon.
        /// </summary>
        public static ReferenceItem BuildReferenceResult(TelvidorLocatorReferenceArgs locatorReference, bool hidePermisionedItems)
        {
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                if (locatorReference.Exists && locatorReference.HasViewPermission)
                {
                    MetaDataDictionary systemMetadata = MetaDataDictionary.FromString(locatorReference.SystemMetadata);
                    string extension = string.Empty;
                    if (systemMetadata.ContainsKey("Extension"))
                    {
                        extension = GetExtension(systemMetadata);
                    }
                    string thumbnail = string.Empty;
                    MetaDataField field;
                    if (systemMetadata.TryGetValue("Thumbnail", out field))
                    {
                        thumbnail = field.Value as string;
                    }

                    string imageSource = FindImageForBackboneDataType(locatorReference.DataType, extension, "Small");

                    return new ReferenceItem(
                        locatorReference.ReferenceItemFullPath, locatorReference.DataType,
                        false)
                        {
                            ViewPermissionDenied = !locatorReference.HasViewPermission,
                            ThumbnailImagePath = imageSource
                        };
                }
                else if (!hidePermisionedItems)
                {
                    // Placeholder built from the path alone, with type 0. Its icon depends on the
                    // ViewPermissionDenied value that this constructor leaves on the row.
                    ReferenceItem item = new ReferenceItem(locatorReference.ReferenceItemFullPath, 0, false);
                    if (!item.ViewPermissionDenied)
                    {
                        item.ThumbnailImagePath = "Common/Warnings/Missing_Small";
                    }
                    else
                    {
                        item.ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small";
                    }
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a row that always shows the lock icon. It is flagged missing only when the data
        /// type is UnknownDataType, and it is built with permissionDenied false. An empty path
        /// gives null.
        /// </summary>
        public static ReferenceItem BuildPermissionedItem(TelvidorLocatorReferenceArgs locatorReference)
        {
            if (!string.IsNullOrEmpty(locatorReference.ReferenceItemFullPath))
            {
                return new ReferenceItem(
                    locatorReference.ReferenceItemFullPath, locatorReference.DataType, (locatorReference.LocatorReferenceType == LocatorReferenceType.Internal), string.Empty, string.Empty, missing: locatorReference.DataType == (int)BackboneDataType.UnknownDataType, permissionDenied: false)
                {
                    ThumbnailImagePath = "Modules/MapBuilder/PositionLock/Lock_Small"
                };
            }

            return null;
        }

        /// <summary>
        /// True only when the argument is a StandardGridControl whose selected ReferenceItem may be
        /// viewed and is either flagged missing or of one of the ten listed data types. A missing
        /// row whose view is denied still gives false.
        /// </summary>
        public static bool CanShowRelationships(object a)
        {
            ReferenceItem refItem;

            if (a is StandardGridControl)
            {
                StandardGridControl grid = a as StandardGridControl;
                if (grid != null && grid.SelectedItem != null)
                {
                    refItem = grid.SelectedItem as ReferenceItem;
                    if (refItem != null)
                    {
                        return ((!refItem.ViewPermissionDenied) &&
                                (
                                 (refItem.LocatorType == (int)BackboneDataType.DataConverterDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.LayoutDesignerDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.MatrixMapDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.PlaylistDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.DataSheetDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.ScheduleDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.ScriptProtocolDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.ScriptDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.DataItemDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.AssignedTaskDataType)
                                 || refItem.ItemMissing
                                ));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The enum name serves as both the SortMemberPath and the cell binding path, so sorting
        /// and display use the same ReferenceItem property. The header is the enum value itself,
        /// which the header template turns into localized text.
        /// </summary>
        public static DataGridColumn CreateColumn(ReferenceColumnsEnum column)
        {
            DataGridTemplateColumn gridColumn =
                new DataGridTemplateColumn
                    {
                        CellTemplate = GetColumnCellTemplate(column),
                        CanUserResize = true,
                        CanUserSort = true,
                        CanUserReorder = true,
                        SortMemberPath = column.ToString(),
                        Width = GetWidthOfColumn(column),
                        Header = column,
                        HeaderTemplate = GetColumnHeaderTemplate()
                    };

            return gridColumn;
        }

        /// <summary>
        /// Finds the first visible column that has a sort direction and installs a comparer for
        /// that one column on the grid's view. When no column is sorted, the view is left
        /// unchanged.
        /// </summary>
        public static void DoManualSort(StandardGridControl grid)
        {
            if (grid == null)
                return;

            // Step 1 find the sorted column and determine sort direction
            SortableObservableCollection<DataGridColumn> gridCols = new SortableObservableCollection<DataGridColumn>(grid.Columns);

            string sortPath = "";
            DataGridColumn sortedCol = null;
            foreach (var col in gridCols)
            {
                if (col.Visibility == Visibility.Visible && col.SortDirection != null)
                {
                    sortPath = col.SortMemberPath;
                    sortedCol = col;
                    break;
                }
            }

            // no sorted column found
            if (sortedCol == null)
                return;
            
            // Case-insensitive keys, so the comparer finds the sort path whatever the casing of
            // the property name. The map only ever holds this single entry.
            Dictionary<string, ListSortDirection?> customSortDirs = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            // The fallback only makes the switch value non-nullable. The loop above accepted only
            // columns whose SortDirection is not null.
            switch (sortedCol.SortDirection??ListSortDirection.Ascending)
            {
                case ListSortDirection.Ascending:
                    customSortDirs[sortPath] = ListSortDirection.Ascending;
                    break;
                case ListSortDirection.Descending:
                    customSortDirs[sortPath] = ListSortDirection.Descending;
                    break;
            }

            // Writes the stored direction back to the column. It is the same direction the column
            // had when the loop found it.
            sortedCol.SortDirection = customSortDirs[sortPath];

            try
            {
                // Assigning CustomSort re-sorts the view with the comparer. Any exception is
                // caught and ignored, so the grid keeps its previous order.
                grid.View.CustomSort = new ItemReferenceColumnComparer(customSortDirs);
            }
            catch (Exception e)
            {
                
                
            }
            
        }

        /// <summary>
        /// Same column search as DoManualSort. It installs the cell-detail comparer instead, for
        /// grids whose rows are cell-detail items.
        /// </summary>
        public static void DoManualDetailSort(StandardGridControl grid)
        {
            if (grid == null)
                return;

            // Step 1 find the sorted column and determine sort direction
            SortableObservableCollection<DataGridColumn> gridCols = new SortableObservableCollection<DataGridColumn>(grid.Columns);

            string sortPath = "";
            DataGridColumn sortedCol = null;
            foreach (var col in gridCols)
            {
                if (col.Visibility == Visibility.Visible && col.SortDirection != null)
                {
                    sortPath = col.SortMemberPath;
                    sortedCol = col;
                    break;
                }
            }

            // no sorted column found
            if (sortedCol == null)
                return;

            Dictionary<string, ListSortDirection?> customSortDirs = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            switch (sortedCol.SortDirection ?? ListSortDirection.Ascending)
            {
                case ListSortDirection.Ascending:
                    customSortDirs[sortPath] = ListSortDirection.Ascending;
                    break;
                case ListSortDirection.Descending:
                    customSortDirs[sortPath] = ListSortDirection.Descending;
                    break;
            }

            sortedCol.SortDirection = customSortDirs[sortPath];
            try
            {
                grid.View.CustomSort = new ItemCellDetailColumnComparer(customSortDirs);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Maps a data type to a relative image key by appending the size suffix. For example,
        /// DataSheetDataType with "Small" gives "Common/Tree/Sheet_Small". The extension is
        /// consulted only for types not listed here. There, a media extension gives the media icon
        /// and anything else, including a null extension, gives the generic image icon.
        /// </summary>
        public static string FindImageForBackboneDataType(int dataType, string extension, string sizeString)
        {
            if (dataType == (int)BackboneDataType.PlaylistDataType)
            {
                return string.Format("Common/ModuleImages/PlaylistBuilder_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.DataConverterDataType)
            {
                return string.Format("Modules/LayoutDesigner/DataConverter/DataConverter_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.ScheduleDataType)
            {
                return string.Format("Common/ModuleImages/ScheduleBuilder_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.DataSheetDataType)
            {
                return string.Format("Common/Tree/Sheet_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.LayoutDesignerDataType)
            {
                return string.Format("Common/ModuleImages/LayoutDesigner_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.MatrixMapDataType)
            {
                return string.Format("Common/ModuleImages/MapBuilder_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.AssignedTaskDataType)
            {
                return string.Format("Modules/ScriptManager/Statistics/AssignedTask_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.ScriptProtocolDataType)
            {
                return string.Format("Common/ModuleImages/ScriptEditor_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.EventItemDataType || dataType == (int)BackboneDataType.EventDataType)
            {
                return string.Format("Modules/ScheduleBuilder/View/Day_{0}", sizeString);
            }
            else if (dataType == (int)BackboneDataType.EndOfDataType)
            {
                return string.Format("Modules/LayoutDesigner/Events/EndOfData_{0}", sizeString);
            }
            else
            {
                if (extension != null && TreeImages.IsMediaExtension(extension))
                {
                    return string.Format("Modules/SystemManager/PlayerId/AssignMedia_{0}", sizeString);
                }

                return string.Format("Modules/LayoutDesigner/Insert/Image_{0}", sizeString);
            }
        }

        /// <summary>
        /// The thumbnail column is sent to the image-and-text template. Every other column gets one
        /// trimmed, non-wrapping TextBlock bound to the property named by the enum.
        /// </summary>
        public static DataTemplate GetColumnCellTemplate(ReferenceColumnsEnum column)
        {
            if (column == ReferenceColumnsEnum.ThumbnailImagePath)
            {
                return GetColumnImageWithTextCellTemplate(column);
            }
            DataTemplate valueTemplate = new DataTemplate();
            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0));
            textFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // A binding with no path binds the whole row item, so the opacity converter sees the
            // full ReferenceItem. The converter instance is taken from the static field when this
            // line runs, which is why initialization must come first.
            Binding opacity = new Binding();
            opacity.Converter = ReferenceOpacityConverter;
            opacity.Mode = BindingMode.OneWay;
            textFactory.SetBinding(UIElement.OpacityProperty, opacity);

            //add text for mouse over
            if (ToolTipStyle != null)
            {
                textFactory.SetValue(TextBlock.StyleProperty,ToolTipStyle);
            }
            
            BindingBase columnBinding = GetColumnCellBinding(column);
            textFactory.SetBinding(TextBlock.TextProperty, columnBinding);
            valueTemplate.VisualTree = textFactory;
            return valueTemplate;
        }

        /// <summary>
        /// Shows a 16 by 16 icon and then text. The icon binds to the column's property through the
        /// image converter, and the text binds to the whole row through the type-name converter.
        /// </summary>
        public static DataTemplate GetColumnImageWithTextCellTemplate(ReferenceColumnsEnum column)
        {
            DataTemplate valueTemplate = new DataTemplate();
            FrameworkElementFactory factorypanel = new FrameworkElementFactory(typeof(StackPanel));
            factorypanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory childFactory = new FrameworkElementFactory(typeof(Image));
            BindingBase columnBinding = GetColumnImageCellBinding(column);
            childFactory.SetBinding(Image.SourceProperty, columnBinding);
            childFactory.SetValue(FrameworkElement.WidthProperty, (double)16);
            childFactory.SetValue(FrameworkElement.HeightProperty, (double)16);
            childFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            factorypanel.AppendChild(childFactory);

            childFactory = new FrameworkElementFactory(typeof(TextBlock));

            childFactory.SetValue(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0));
            childFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            childFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            if (ToolTipStyle != null)
            {
                childFactory.SetValue(TextBlock.StyleProperty,ToolTipStyle);
            }
            // No path is set, so the converter gets the row item rather than the thumbnail path
            // and produces the type name from it.
            Binding binding  = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Converter = ReferenceTypeNameConverter;
            childFactory.SetBinding(TextBlock.TextProperty, binding);
            factorypanel.AppendChild(childFactory);
            valueTemplate.VisualTree = factorypanel;
            return valueTemplate;
        }

        /// <summary>
        /// Returns an empty string when the key is absent. It returns null when the stored value is
        /// not a string.
        /// </summary>
        public static string GetExtension(MetaDataDictionary systemMetadata)
        {
            MetaDataField extensionTag;

            if (systemMetadata.TryGetValue("Extension", out extensionTag))
            {
                return extensionTag.Value as string;
            }

            return string.Empty;
        }

        /// <summary>
        /// Fixed starting widths in device-independent units. Any column not listed here gets 100,
        /// the same as Cell.
        /// </summary>
        public static DataGridLength GetWidthOfColumn(ReferenceColumnsEnum column)
        {
            double effectiveWidth = 100.0;
            switch (column)
            {

                case ReferenceColumnsEnum.Location:
                    effectiveWidth = 350.0;
                    break;
                case ReferenceColumnsEnum.Name:
                    effectiveWidth = 200.0;
                    break;
                case ReferenceColumnsEnum.ThumbnailImagePath:
                    effectiveWidth = 90.0;
                    break;
                case ReferenceColumnsEnum.Cell:
                    effectiveWidth = 100.0;
                    break;
                case ReferenceColumnsEnum.Details:
                    effectiveWidth = 300.0;
                    break;
                case ReferenceColumnsEnum.FullText:
                    effectiveWidth = 350.0;
                    break;

            }
            return new DataGridLength(effectiveWidth);
        }

        /// <summary>
        /// Each converter is created only if its field is still null, so repeated calls keep the
        /// existing instances. The tooltip style is loaded again on every call.
        /// </summary>
        public static void InitializeGridControlHelper()
        {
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

            LoadToolTipStyleResource();
        }

        /// <summary>
        /// The command parameter must be the grid. Execute opens the selected row in its module but
        /// skips script rows. CanExecute goes through CanOpen, which allows only five data types,
        /// none of them ScriptDataType.
        /// </summary>
        public static System.Windows.Input.ICommand NewCommandOpen(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                AddInBase modualRefInner = moduleRef;

                if (a is StandardGridControl)
                {
                    StandardGridControl grid = a as StandardGridControl;
                    if (grid != null && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;

                        if (refItem != null && refItem.LocatorType != (int)BackboneDataType.ScriptDataType)
                        {
                            OpenModuleFile(modualRefInner, refItem);
                        }
                    }
                }
            },
            (a) =>
            {
                if (a is StandardGridControl)
                {
                    StandardGridControl grid = a as StandardGridControl;
                    return grid != null && GridControlHelper.CanOpen(grid);
                }
                return false;
            })
            {
            };
        }

        /// <summary>
        /// Copies every row of the grid that may be viewed, not just the selected one, one line per
        /// row. Rows of type 30 copy only the location. Other rows copy the location and name
        /// joined by "|", for example "A/B|X". An empty grid copies nothing.
        /// </summary>
        public static System.Windows.Input.ICommand NewCopyFoundItemsCommand(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                if (a is StandardGridControl)
                {
                    StandardGridControl grid = a as StandardGridControl;
                    if (grid != null && grid.Items != null && grid.Items.Count > 0)
                    {
                        SortableObservableCollection<DataGridColumn> gridCols = new SortableObservableCollection<DataGridColumn>(grid.Columns);
                        IComparer<DataGridColumn> colSorter = new SortDataGridColumnClass<DataGridColumn>();
                        gridCols.Sort(colSorter);

                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        foreach (var row in grid.Items)
                        {
                            ReferenceItem refItem = row as ReferenceItem;
                            if (refItem != null && !refItem.ViewPermissionDenied)
                            {
                                if (refItem.LocatorType == 30)
                                {
                                    sb.Append(string.Format("{0}", refItem.Location));
                                }
                                else
                                {
                                    sb.Append(string.Format("{0}|{1}", refItem.Location, refItem.Name));
                                }
                                sb.AppendLine();
                            }
                        }

                        // Clipboard errors are caught and ignored, so the command gives no
                        // feedback when copying fails.
                        try
                        {
                            System.Windows.Clipboard.SetText(sb.ToString());
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            },
            (a) =>
            {
                // Enabled only when the selected row may be viewed, even though execution copies
                // all rows.
                if (a is StandardGridControl)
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
                }
                return false;
            })
            {
            };
        }

        /// <summary>
        /// Copies the selected row's Locator, not its displayed Location. Only CanExecute checks
        /// the view permission.
        /// </summary>
        public static System.Windows.Input.ICommand NewCopyLocationCommand(AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                AddInBase moduleRefInner = moduleRef;

                if (a is StandardGridControl)
                {
                    StandardGridControl grid = a as StandardGridControl;
                    if (grid != null && grid.SelectedItem != null)
                    {
                        ReferenceItem refItem = grid.SelectedItem as ReferenceItem;
                        if (refItem != null)
                        {
                            CopyLocationPath(moduleRefInner, refItem);
                        }
                    }
                }
            },
            (a) =>
            {
                if (a is StandardGridControl)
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
                }
                return false;
            })
            {
            };
        }

        /// <summary>
        /// Opens the relationships dialog for the selected row's locator. CanExecute applies the
        /// same type and permission rule as CanShowRelationships.
        /// </summary>
        public static System.Windows.Input.ICommand NewRealtionsShipsDialogCommand(Window window, BackboneConnection connection, AddInBase moduleRef)
        {
            return new DelegateCommand<object>((a) =>
            {
                if (a is StandardGridControl)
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
                }
            },
            (a) =>
            {
                if (a is StandardGridControl)
                {
                    StandardGridControl grid = a as StandardGridControl;
                    return GridControlHelper.CanShowRelationships(grid);
                }
                return false;
            })
            {
            };
        }

        /// <summary>
        /// Sends the locator to the host module that handles its data type. A null module reference
        /// does nothing, and so does a missing HostExtras or an empty locator. Any data type not
        /// listed goes to Data Manager. The name constants below must match the host's module
        /// names.
        /// </summary>
        public static void OpenModuleFile(AddInBase moduleReference, ReferenceItem refItem)
        {
            if (moduleReference == null)
            {
                return;
            }

            HostExtras hostExtras = moduleReference.HostExtras;
            if (hostExtras != null && !string.IsNullOrEmpty(refItem.Locator))
            {
                if (refItem.LocatorType == (int)BackboneDataType.PlaylistDataType)
                {
                    hostExtras.Select(ModulePlaylistBuilder, refItem.Locator);
                }
                else if (refItem.LocatorType == (int)BackboneDataType.LayoutDesignerDataType)
                {
                    hostExtras.Select(ModuleLayoutDesigner, refItem.Locator);
                }
                else if (refItem.LocatorType == (int)BackboneDataType.ScheduleDataType)
                {
                    hostExtras.Select(ModuleScheduleBuilder, refItem.Locator);
                }
                else if (refItem.LocatorType == (int)BackboneDataType.ScriptProtocolDataType)
                {
                    hostExtras.Select(ModuleScriptBuilder, refItem.Locator);
                }
                else if (refItem.LocatorType == (int)BackboneDataType.MatrixMapDataType)
                {
                    hostExtras.Select(ModuleMapBuilder, refItem.Locator);
                }
                else
                {
                    hostExtras.Select(ModuleDataManager, refItem.Locator);
                }
            }
        }
        /// <summary>
        /// Resolves the path and opens the relationships dialog only for a valid pointer. When the
        /// item is a data sheet, the dialog's exclude flag is set.
        /// </summary>
        public static void ShowNewReferencesDialogForLocator(Window window, BackboneConnection connection, AddInBase moduleRef, string path)
        {
            BackboneDataPointer referenceItem = connection.ResolvePointer(path);

            if (referenceItem != null && referenceItem.IsValid)
            {

                BackboneDataItem checkItem = connection[referenceItem] as BackboneDataItem;

                bool exclude = checkItem.DataType == BackboneDataType.DataSheetDataType;

                ItemReferenceModel model = new ItemReferenceModel(connection);
                ItemReferenceViewModel referenceViewModel = new ItemReferenceViewModel(moduleRef, model);
                // The false argument is passed before the exclude flag. The dialog is modeless
                // because it is opened with Show.
                RelatedItemsDialog dlg = new RelatedItemsDialog(referenceViewModel, false, exclude);
                dlg.Owner = window;
                dlg.Show();

                // The owner is cleared once the dialog is shown, so it no longer stays above or
                // closes with the calling window.
                dlg.Owner = null;
                
                    // The lookup starts only after the dialog is already on screen.
                    referenceViewModel.LookupItem(path, true);
                
            }
        }
        #endregion
        #region Internal and Private Methods
        /// <summary>
        /// True only when the selected row may be viewed and is one of the five types that
        /// OpenModuleFile sends to a dedicated module. Data sheets and other types that fall
        /// through to Data Manager can't be opened through this command.
        /// </summary>
        private static bool CanOpen(object a)
        {
            StandardGridControl grid;
            ReferenceItem refItem;

            if (a is StandardGridControl)
            {
                grid = a as StandardGridControl;
                if (grid != null && grid.SelectedItem != null)
                {
                    refItem = grid.SelectedItem as ReferenceItem;
                    if (refItem != null)
                    {
                        return ((!refItem.ViewPermissionDenied) &&
                                (
                                 (refItem.LocatorType == (int)BackboneDataType.LayoutDesignerDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.MatrixMapDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.PlaylistDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.ScriptProtocolDataType)
                                 || (refItem.LocatorType == (int)BackboneDataType.ScheduleDataType)
                                ));
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Places the locator on the clipboard as text. If setting it throws, the user sees the
        /// localized failure message with the exception text.
        /// </summary>
        private static void CopyLocationPath(AddInBase moduleRef, ReferenceItem refItem)
        {
            try
            {
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, refItem.Locator);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format(Properties.Resources.ClipboardFailed, e.Message));
            }
        }

        /// <summary>
        /// The enum member name must match a ReferenceItem property name, or the cell stays empty.
        /// </summary>
        private static BindingBase GetColumnCellBinding(ReferenceColumnsEnum column)
        {
            return new Binding()
            {
                Path = new System.Windows.PropertyPath(column.ToString()),
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// The binding has no path, so it binds the header object, which is the column's enum
        /// value. LocalizedEnumConverter turns that value into localized header text. A new
        /// converter is created for each template.
        /// </summary>
        private static DataTemplate GetColumnHeaderTemplate()
        {

            DataTemplate valueTemplate = new DataTemplate();
            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0));
            textFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            binding.Converter = new LocalizedEnumConverter(typeof(ReferenceColumnsEnum));
            textFactory.SetBinding(TextBlock.TextProperty, binding);

            if (ToolTipStyle != null)
            {
                textFactory.SetValue(TextBlock.StyleProperty, ToolTipStyle);
            }
            valueTemplate.VisualTree = textFactory;
            return valueTemplate;
        }

        /// <summary>
        /// Binds the column's property through the image converter, so the thumbnail path becomes
        /// an image source.
        /// </summary>
        private static BindingBase GetColumnImageCellBinding(ReferenceColumnsEnum column)
        {
            return new Binding()
            {
                Path = new System.Windows.PropertyPath(column.ToString()),
                Converter = ReferenceTypeImageConverter,
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// Loads the TextBlockService style from a XAML dictionary in another assembly and bases a
        /// new TextBlock style on it. If loading or the lookup throws, the style stays null and the
        /// templates skip it.
        /// </summary>
        private static void LoadToolTipStyleResource()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute);
            try
            {
                ToolTipStyle = new Style(typeof(TextBlock), dictionary["TextBlockService"] as Style);
            }
            catch (Exception e)
            {
                ToolTipStyle = null;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Module names passed to HostExtras.Select when opening an item.
        /// </summary>
        public const string ModuleDataManager = "Data Manager";
        public const string ModuleLayoutDesigner = "Layout Designer";
        public const string ModuleMapBuilder = "Map Builder";
        public const string ModulePlaylistBuilder = "Playlist Builder";
        public const string ModuleScheduleBuilder = "Schedule Builder";
        public const string ModuleScriptBuilder = "Script Editor";
        public const string ModuleScriptManager = "Script Manager";
        /// <summary>
        /// Shared converter instances used by every template built after
        /// InitializeGridControlHelper runs.
        /// </summary>
        public static ReferenceTypeToOpacityConverter ReferenceOpacityConverter;
        public static ReferenceTypeToImageSourceConverter ReferenceTypeImageConverter;
        public static ReferenceTypeToTypeNameConverter ReferenceTypeNameConverter;
        /// <summary>
        /// Set by LoadToolTipStyleResource. It is null when loading failed, and the templates then
        /// use the default TextBlock style.
        /// </summary>
        public static Style ToolTipStyle;
        #endregion
    }
}
