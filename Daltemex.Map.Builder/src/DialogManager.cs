/*
 * Groups the map builder's file, property and message dialogs. Instance members build file filter
 * strings on first use and hand them to the base file picker. Static helpers configure a
 * FileOpenSaveDialog for the mmap extension and turn its result into either a data server item or
 * folder, or a plain file path. Property windows wrap a list in a ListCollectionView with
 * grouping, sorting and filtering. The change-type command handler is wired into the generic
 * property window. Every message box is parented to the application's main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO.Packaging;
using System.Collections;
using System.Globalization;

using Daltemex.Controls;
using Daltemex.Module;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Wayfinding.Data;

using Daltemex.Data;
using Daltemex.Controls.Dialogs;
using System.Diagnostics.CodeAnalysis;
using Daltemex.MapBuilder.Properties;


namespace Daltemex.MapBuilder
{
    #region DialogManager.cs
    /// <summary>
    /// The Dialog Manager controls all Map Builder
    /// open/save dialogs.
    /// </summary>
    internal sealed class DialogManager : Presentation.Controls.DialogManager
    {
        #region Private Fields
        /// <summary>
        /// Display text before the bar and patterns after it; the label from the resources is
        /// prefixed with a space between.
        /// </summary>
        internal const string ImageFileFilter = "(bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif";
        const string AllFilesFilter = "(*.*)|*.*";
        /// <summary>
        /// Both arrays are built on first access and reused for the lifetime of this instance, so
        /// later changes to the localized labels are not picked up.
        /// </summary>
        string[] _ImageFilters = null;
        string[] _MapFileFilters = null;

        #endregion

        internal string[] ImageFilters
        {
            get
            {
                if (_ImageFilters is null)
                {
                    // Entries are image files first, then all files; each is "<localized label>
                    // <filter>".
                    _ImageFilters = new string[] {
                        string.Format(CultureInfo.InvariantCulture, "{0} {1}", Properties.Resources.ImageFile, ImageFileFilter),
                        string.Format(CultureInfo.InvariantCulture, "{0} {1}", Localized.GetCommonString(Localized.MoxieCommon.All), AllFilesFilter)
                    };
                }

                return _ImageFilters;
            }
        }

        internal string[] MapFileFilters
        {
            get
            {
                if (_MapFileFilters is null)
                {
                    // The map entry becomes "<label> |*.mmap", so the visible part is just the
                    // label.
                    _MapFileFilters = new string[] {
                        string.Format(CultureInfo.InvariantCulture, "{0} {1}", Properties.Resources.MapDefinition, string.Format(CultureInfo.InvariantCulture, "|*.{0}", "mmap")),
                        string.Format(CultureInfo.InvariantCulture, "{0} {1}", Localized.GetCommonString(Localized.MoxieCommon.All), AllFilesFilter)
                    };
                }

                return _MapFileFilters;
            }
        }

        /// <summary>
        /// Get a reference to the parent module which scopes the save and open dialogs.
        /// </summary>
        public AddInBase ModuleRef { get; private set; }

        public DialogManager(LocalBackboneServer localbackbone, Window mainWindow, AddInBase moduleRef)
            : base(localbackbone, mainWindow, moduleRef)
        {
            this.ModuleRef = moduleRef;
        }

        #region Public Methods

        public bool SelectImage(IDataReference currentLocation, out IDataReference newLocation)
        {
            // Offers the image types followed by the all-files entry.
            return base.SelectFile("Image", currentLocation, ImageFilters, out newLocation);
        }

        public bool SelectRouting(IDataReference currentLocation, out IDataReference newLocation)
        {
            newLocation = null;
            return false;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// On success exactly one output is set: dItem for a data server map definition (path
        /// null), or path for a local file (dItem null). Every other outcome returns false with
        /// both outputs null.
        /// </summary>
        public static bool ShowOpenFileDialog(LocalBackboneServer localServer, ref string initialDirectory, out BackboneDataItem dItem, out string path, AddInBase moduleRef)
        {
            dItem = null;
            path = null;

            // The data server picker is enabled only when the file cache connection flag is true;
            // an unknown (null) flag counts as not connected.
            var openFileDialog = new Daltemex.Controls.Dialogs.FileOpenSaveDialog("mapbuilderopensave", Daltemex.MapBuilder.Properties.Resources.SelectAMapDefinitionFile,
                Localized.GetCommonString(Localized.MoxieCommon.Open), localServer.IsDataServerFileCacheConnected.HasValue && localServer.IsDataServerFileCacheConnected.Value, true, localServer, FileOpenSaveDialog.FileViews.SpecifyLocation);

            openFileDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.MapDefinition);
            openFileDialog.ModuleReference = moduleRef;
            openFileDialog.AllowMultiSelect = false;
            openFileDialog.AddFileFilter(Properties.Resources.MapDefinition + string.Format(CultureInfo.CurrentCulture, " |*.{0}", "mmap"));
            openFileDialog.AddFileFilter(Localized.GetCommonString(Localized.MoxieCommon.All) + " (*.*)|*.*");

            bool? UserClickedShow = openFileDialog.ShowDialog();

            // A selection is accepted either when the dialog reports a found item, even without
            // OK, or when OK was pressed with a non-empty item name.
            if (openFileDialog.UserFoundItem || ((UserClickedShow.HasValue && UserClickedShow.Value == true) && !string.IsNullOrEmpty(openFileDialog.SelectedItemName)))
            {
                // Set before the data server checks, so the caller's directory changes even when
                // the chosen item is then rejected.
                initialDirectory = openFileDialog.SelectedItemFolder;

                if (openFileDialog.SelectedIsFromBackbone)
                {
                    var postedData = openFileDialog.SelectedBackboneConnection;
                    // A pointer that does not resolve, is invalid, or points to something that is
                    // not a map definition each gets the same warning and returns false.
                    BackboneDataPointer test = postedData.ResolvePointer(openFileDialog.SelectedItemFullName);

                    if (test is null)
                    {
                        ShowMsgBoxWarning(Daltemex.MapBuilder.Properties.Resources.InvalidFileMessage);
                        return false;
                    }

                    if (test.IsValid)
                    {
                        BackboneDataItem testData = postedData[test] as BackboneDataItem;

                        if (DesignerManager.IsDataItemAMapDefinitionFile(testData))
                        {
                            dItem = testData;
                            path = null;
                            return true;
                        }
                        else
                        {
                            ShowMsgBoxWarning(Daltemex.MapBuilder.Properties.Resources.InvalidFileMessage);
                            return false;
                        }
                    }
                    else
                    {
                        ShowMsgBoxWarning(Daltemex.MapBuilder.Properties.Resources.InvalidFileMessage);
                        return false;
                    }
                }
                else
                {
                    // Local files are not checked against the mmap extension here; any path chosen
                    // is returned.
                    path = openFileDialog.SelectedItemFullName;
                    dItem = null;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a modal property editor owned by the main window. Properties are filtered, sorted
        /// and grouped, group headers show the group name through a converter, and the given group
        /// is selected at the start.
        /// </summary>
        public static void ShowPropertyDialog(IList<Presentation.Controls.PropertyWrapper> propertyList, PropertyGroup propertyGroup, Predicate<object> filter, string windowTitle)
        {
            PropertyWindow window = new PropertyWindow(true);
            window.Title = windowTitle;

            // The view wraps the caller's list rather than copying it, so the filter and custom
            // sort act on the live list.
            ListCollectionView view = new ListCollectionView(propertyList as System.Collections.IList);
            view.Filter = filter;
            view.CustomSort = new PropertySortComparer(propertyList);
            window.Properties = view;
            window.PropertyTemplateSelector = new PropertyTemplateSelector();
            window.Properties.GroupDescriptions.Add(new Presentation.Controls.PropertyGroupDescription());
            DataTemplate groupTemplate = new DataTemplate(typeof(PropertyGroup));
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, new Binding("Name") { Converter = new PropertyGroupToStringConverter() });
            groupTemplate.VisualTree = factory;
            window.GroupTemplate = groupTemplate;
            window.HeaderTemplate = ResourceManager.DefaultHeaderTemplate;
            window.SelectedGroupName = propertyGroup;
            window.SupportsTransactions = false;
            // Both commands go to one handler, which works out the target type from the command
            // that fired.
            window.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeStatic, ExecuteChangePropertyType));
            window.CommandBindings.Add(new CommandBinding(DesignCommands.ChangePropertyTypeDataBound, ExecuteChangePropertyType));
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
        }

        /// <summary>
        /// Returns true only when the user confirms with a non-empty name. For a data server
        /// target, parentFolder and the bare item name are returned. For a local target, path holds
        /// the full path and parentFolder stays null.
        /// </summary>
        public static bool ShowSaveFileDialog(LocalBackboneServer localServer, ref string defaultDirectory, string proposedName, out BackboneDataFolder parentFolder, out String path)
        {
            string guid = "mapbuilderopensave";
            string title = Properties.Resources.SaveMapDlgTitle;
            string caption = Localized.GetCommonString(Localized.MoxieCommon.SaveAs);
            bool showDataServerPicker = true;
            bool isSpecifyLocationEnabled = false;
            // The data server is passed only when it is connected and its SQL connection flag is
            // true; a null flag counts as false, and otherwise null is passed.
            var dataServer = (!localServer.IsDataServerConnected || (localServer.IsDataServerSqlConnected.HasValue == false || localServer.IsDataServerSqlConnected.Value == false)) ? null : localServer;
            FileOpenSaveDialog dialog = new FileOpenSaveDialog(guid, title, caption, showDataServerPicker,
                isSpecifyLocationEnabled, dataServer, FileOpenSaveDialog.FileViews.SpecifyLocation);

            dialog.AddFileFilter(string.Format(CultureInfo.CurrentCulture, "{0} |*.{1}", Properties.Resources.MapDefinition, "mmap"));
            dialog.AddFileFilter(string.Format(CultureInfo.CurrentCulture, "{0} (*.*)|*.*", Localized.GetCommonString(Localized.MoxieCommon.All)));
            dialog.DefaultExtension = string.Format(CultureInfo.CurrentCulture, ".{0}", "mmap");
            dialog.DefaultDirectory = defaultDirectory;
            dialog.InitialDirectorySelectedItemName = proposedName;
            parentFolder = null;
            path = null;

            bool? userClickedSave = dialog.ShowDialog();

            if (userClickedSave.HasValue && userClickedSave.Value == true)
            {
                // Confirming with no name returns false and leaves defaultDirectory unchanged.
                if (string.IsNullOrEmpty(dialog.SelectedItemFullName))
                {
                    return false;
                }

                var SaveName = dialog.SelectedItemName;

                if (dialog.SelectedIsFromBackbone)
                {
                    parentFolder = dialog.SelectedBackboneDataFolder;
                    path = SaveName;
                }
                else
                {
                    path = dialog.SelectedItemFullName;
                }

                // The default directory is updated only after a successful selection, for either
                // kind of target.
                defaultDirectory = dialog.SelectedItemFolder;
                return true;
            }

            return false;
        }

        #endregion
        /// <summary>
        /// Builds the map area property window but does not show it; the caller opens it.
        /// Properties come from the given areas and are grouped by MapAreaPropGroupDescription.
        /// </summary>
        internal static Daltemex.Controls.PropertyWindow GetMapAreaPropertiesWindow(IEnumerable<MapArea> collection)
        {
            ObservableList<PropertyItem> list = MapAreaPropertyItem.BuildPropertyList(collection.ToList());

            ListCollectionView view = new ListCollectionView(list);
            view.GroupDescriptions.Add(new MapAreaPropGroupDescription());

            PropertyWindow window = new PropertyWindow
            {
                Resources = { MergedDictionaries = { PropertyResourceHelper.Resources } },
                HeaderTemplate = ResourceManager.Resources["DefaultHeaderTemplate"] as DataTemplate,
                Properties = view
            };

            return window;
        }

        internal void ShowMapAreaCrossLinksWindow(MapDesigner designer)
        {
            // Modal window centered on the main window; its data context is the designer's area
            // list.
            var wnd = new MapAreaCrossLinksWindow()
            {
                // Enables us to bind to the MapAreaList in the current MapDesigner.
                DataContext = designer.MapAreaList,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                MapContainer = designer.MapContainer
            };
            wnd.ShowDialog();
        }

        #region Message Box Commands

        internal static void ShowMsgBox(string msg)
        {
            // Uses the map builder name as the caption.
            ShowMsgBox(msg, Properties.Resources.MapBuilderName);
        }

        /// <summary>
        /// This static method simplifies the opening of a skinned message box
        /// so that all the calling code has to do is to pass a message to be displayed.
        /// </summary>
        /// <param name="msg">A message to be displayed</param>
        internal static void ShowMsgBox(string msg, string caption)
        {
            Window window = Application.Current.MainWindow;
            // Plain box with an OK button and no icon.
            MessageBox.Show(window, msg, caption);
        }

        internal static void ShowMsgBoxWarning(string msg)
        {
            ShowMsgBoxWarning(msg, Properties.Resources.MapBuilderName);
        }

        internal static void ShowMsgBoxWarning(string msg, string caption)
        {
            Window window = Application.Current.MainWindow;
            MessageBox.Show(window, msg, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        internal static bool ShowMsgBoxYesNo(string message, string caption)
        {
            var window = Application.Current.MainWindow;
            // Any result other than Yes gives false.
            MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (messageBoxResult == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        internal static Nullable<bool> ShowMsgBoxYesNoCancel(string message, string caption)
        {
            var window = Application.Current.MainWindow;
            MessageBoxResult messageBoxResult = MessageBox.Show(window, message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            // Three-state answer: Yes gives true, No gives false, and Cancel or any other result
            // leaves null.
            Nullable<bool> ReturnValue = null;
            switch (messageBoxResult)
            {
                case MessageBoxResult.No:
                    {
                        ReturnValue = false;
                        break;
                    }
                case MessageBoxResult.Yes:
                    {
                        ReturnValue = true;
                        break;
                    }

                case MessageBoxResult.Cancel:
                    {
                        ReturnValue = null;
                        break;
                    }
            }

            return ReturnValue;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Maps the fired command to a PropertyType, with any other command giving Unset. The
        /// wrapper's own type changes only when its manager accepts the change for the currently
        /// selected items; a parameter that is not a PropertyWrapper does nothing.
        /// </summary>
        static void ExecuteChangePropertyType(object sender, ExecutedRoutedEventArgs e)
        {
            PropertyType propertyType;
            if (e.Command == DesignCommands.ChangePropertyTypeStatic)
            {
                propertyType = PropertyType.Static;
            }
            else if (e.Command == DesignCommands.ChangePropertyTypeDataBound)
            {
                propertyType = PropertyType.DataBound;
            }
            else
            {
                propertyType = PropertyType.Unset;
            }

            Presentation.Controls.PropertyWrapper propertyWrapper = e.Parameter as Presentation.Controls.PropertyWrapper;
            if (propertyWrapper != null)
            {
                IPropertyManager manager = propertyWrapper.Manager;
                IItemList<DependencyObject> objectList = manager.SelectedItems;

                if (propertyWrapper.Manager.TryChangePropertyType(objectList, propertyWrapper.Property, propertyType))
                {
                    propertyWrapper.PropertyType = propertyType;
                }
            }
        }
        #endregion
    }
    #endregion
}
