/*
 * Shows the layout designer's modal pickers (media, playlists, maps, layouts, folders, tables,
 * gallery, range and cell selectors, canvas size and table size) and returns each confirmed choice
 * through an out parameter. Each public Select method returns true only when its dialog was
 * confirmed and a result was built; otherwise the out value is null, empty or a default Size. The
 * selector editors copy the current selector into a new one and let a property window edit that
 * copy through property items, which are committed only on OK. Folder choices share a "Default
 * Folder" value in the local server's private data: SetupParam seeds it and UpdateBackboneValue
 * overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Effects;
using Daltemex.Presentation.Zones;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.BachelorMode;
using Daltemex.Module;

namespace Daltemex.Presentation.Design
{
    internal sealed partial class DialogManager : Daltemex.Presentation.Controls.DialogManager, ILayoutDialogManager
    {
        #region Declarations and Properties...

        public System.Windows.Window MainWindow { get; set; }


        /// <summary>
        /// Playlist filter entries in "description|patterns" form. They are built on first read and
        /// then cached for the life of this instance, so the resource text is read only once. Every
        /// filter array in this class ends with the all-files entry.
        /// </summary>
        string[] PlaylistFilters
        {
            get
            {
                if (_PlaylistFilters == null)
                {
                    _PlaylistFilters = new string[] {
						Properties.Resources.MoxiePlaylists + " |*.play",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _PlaylistFilters;
            }
        }
        /// <summary>
        /// Built lazily, like PlaylistFilters. Both SelectLayout and SelectProcess browse with this
        /// filter.
        /// </summary>
        string[] LayoutFilters
        {
            get
            {
                if (_LayoutFilters == null)
                {
                    _LayoutFilters = new string[] {
						Properties.Resources.MoxieLayouts + " |*.layout",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _LayoutFilters;
            }
        }

        /// <summary>
        /// Limits browsing to image formats that can carry transparency. It is built lazily, like
        /// the other filters.
        /// </summary>
        string[] TransparentFilters
        {
            get
            {
                if (_TransparentFilters == null)
                {
                    _TransparentFilters = new string[] {
						Properties.Resources.TransparentImageFiles + " (gif, png, tif)|*.gif; *.png; *.tif",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _TransparentFilters;
            }
        }
        /// <summary>
        /// SelectImageGallerySelector stores the first entry, description and patterns together, as
        /// the gallery filter.
        /// </summary>
        string[] ImageFilters
        {
            get
            {
                if (_ImageFilters == null)
                {
                    _ImageFilters = new string[] {
						Properties.Resources.ImageFiles + " (bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.jpeg; *.hdp; *.tif",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _ImageFilters;
            }
        }
        string[] PdfFilters
        {
            get
            {
                if (_PdfFilters == null)
                {
                    _PdfFilters = new string[] {
						Properties.Resources.PdfFiles + " |*.pdf",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _PdfFilters;
            }
        }
        string[] WebFilters
        {
            get
            {
                if (_WebFilters == null)
                {
                    _WebFilters = new string[] {
						Properties.Resources.WebFiles + " (htm, html, php, js, jsp, asp, pdf)|*.htm; *.html; *.php; *.js; *.jsp; *.asp; *.pdf",
						Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
					};
                }
                return _WebFilters;
            }
        }

        /// <summary>
        /// The first entry joins the patterns of every category so that one choice lists all media,
        /// followed by one entry per category and the all-files entry. SelectMedia passes the whole
        /// array; SelectMediaGallerySelector uses only the first entry.
        /// </summary>
        string[] MediaFilters
        {
            get
            {
                if (_MediaFilters == null)
                {
                    _MediaFilters = new string[] {
                        Localized.GetCommonString(Localized.MoxieCommon.AnyMediaFiles) + "|*.avi; *.mov; *.mp4; *.mpg; *.mpa; *.mpeg; *.m1v; *.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.ivf; *.mid; *.midi; *.mpe; *.mp3; *.mp2; *.wav; *.wm; *.wmv; *.asf; *.wma; *.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif",
                        Properties.Resources.MovieFiles + " (avi, ivf, m1v, mov, mp4, mpa, mpe, mpeg, mpg)|*.avi; *.mov; *.mp4; *.mpg; *.mpa; *.mpeg; *.m1v; *.mpe; *.ivf",
                        Properties.Resources.WindowsMediaFiles + " (wmv, asf, wm, wma)|*.wmv; *.asf; *.wm; *.wma",
                        Properties.Resources.SoundFiles + " (wav, mp3, aif, aiff, aifc, au, mid, midi, mp2, wma)|*.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.mid; *.midi; *.mp2; *.wma",
                        Properties.Resources.ImageFiles + " (bmp, jpg, jpeg, gif, png, ico, hdp, tif)|*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif",
                        Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*"
                    };
                    
                }
                return _MediaFilters;
            }
        }

        public Daltemex.Controls.Dialogs.ColorCollection Colors { get; set; }



        #endregion

        /// <summary>
        /// The designer passed in becomes the property, action and effect manager for the base
        /// dialog logic. It is also kept so that GetRootZone can return its root container. Its
        /// local backbone server goes to the base constructor.
        /// </summary>
        public DialogManager(LayoutDesigner manager, Window mainWindow)
            : base(manager.LocalBackboneServer, mainWindow, LayoutDesignerModule.RunningModuleReference)
        {
            _Manager = manager;
            MainWindow = mainWindow;
            this.PropertyManager = manager;
            this.ActionManager = manager;
            this.EffectManager = manager;
        }

        #region Select Media, Grouping, and Layout...

        public bool SelectMedia(IMediaSelector currentSelector, out IMediaSelector newSelector)
        {
            string filepathOrTagPath;
            
            string directoryPath;
            string currentLocation = string.Empty;
            // The folder browse starts in the directory of the current reference when there is
            // one, and otherwise at the default media path. The file dialog receives the full
            // current reference text instead.
            if (currentSelector != null && currentSelector.DataReference != null)
            {
                directoryPath = DataPathUtils.GetDirectoryPathFromLocator(currentSelector.DataReference.ToString());
                currentLocation = currentSelector.DataReference.ToString();
            }
            else
            {
                directoryPath = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media);
            }

            // Ctrl is read from the keyboard state at the moment of the call, so it must be held
            // when the picker is invoked. If the folder dialog is cancelled, the method does not
            // return false; control falls through to the file dialog below.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && SelectFolder(directoryPath, out filepathOrTagPath))
            {
                newSelector = CreateMediaSelector(filepathOrTagPath);
                return true;
            }

            // The file dialog gets the "LayoutMediaPath" key, the user's Pictures folder, the
            // default media server path, the current location and MediaFilters. The chosen path
            // becomes a selector through CreateMediaSelector, as in the folder branch.
            if (SelectFile("LayoutMediaPath", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media), currentLocation, MediaFilters, out filepathOrTagPath))
            {
                newSelector = CreateMediaSelector(filepathOrTagPath);
                return true;
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// Both gallery pickers share SelectGallerySelector. They differ only in the filter text
        /// stored on the selector: the first entry of ImageFilters here, and of MediaFilters below.
        /// </summary>
        public bool SelectImageGallerySelector(GalleryMediaSelector currentSelector, out GalleryMediaSelector newSelector)
        {
            return SelectGallerySelector(currentSelector, out newSelector, ImageFilters[0]);
        }
        public bool SelectMediaGallerySelector(GalleryMediaSelector currentSelector, out GalleryMediaSelector newSelector)
        {
            return SelectGallerySelector(currentSelector, out newSelector, MediaFilters[0]);
        }

        /// <summary>
        /// Unlike the other pickers, this one starts from the pointer text of the current reference
        /// rather than the reference's own text.
        /// </summary>
        public bool SelectPlaylist(IMediaSelector currentSelector, out IMediaSelector newSelector)
        {
            string dataLocator = string.Empty;

            if (currentSelector != null && currentSelector.DataReference != null)
            {
                dataLocator = currentSelector.DataReference.Pointer.ToString();
            }

            string newLocation;
            // Even after the user confirms, the chosen path must resolve to a pointer on the
            // current connection. If it does not, the method returns false and a null selector.
            if (SelectDataServerFile("PlaylistPath", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Playlist), dataLocator, PlaylistFilters, out newLocation))
            {
                BackboneDataPointer pointer = CurrentConnection.ResolvePointer(newLocation);
                if (pointer != null)
                {
                    newSelector = new StaticMediaSelector(new ValueReference(CurrentConnection, pointer));
                    return true;
                }
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// newFilter is set to empty first so that the out parameter has a value on cancel as well.
        /// The model and the editor are linked both ways before the dialog is shown, and the result
        /// is read from the model.
        /// </summary>
        public bool SelectWayfindingFilter(String oldValue, out String newFilter)
        {
            newFilter = String.Empty;

            WayfindingFilterModel model = new WayfindingFilterModel(oldValue);
            WayfindingFilterEditor filterEditor = new WayfindingFilterEditor();
            model.View = filterEditor;
            filterEditor.Model = model;

            Boolean? answer = ShowDialog(filterEditor);
            // ShowDialog returns a nullable bool. Only an explicit true counts as confirmation;
            // null and false both mean cancel. The same test is used by every dialog in this
            // class.
            if (answer != null && (Boolean)answer)
            {
                newFilter = model.Filter;
                return true;
            }

            return false;
        }

        public bool SelectWayfindingMap(IMediaSelector currentSelector, out IMediaSelector newSelector)
        {
            String currentLocation = String.Empty;
            String newLocation;

            // The map-definition filter is built on each call rather than cached like the other
            // filters.
            String[] filters = { Properties.Resources.MapDefinition + " |*.mmap",
                                         Localized.GetCommonString(Localized.MoxieCommon.AllFiles) + " (*.*)|*.*" };

            if (currentSelector != null && currentSelector.DataReference != null)
            {
                currentLocation = currentSelector.DataReference.ToString();
            }

            // The method also returns false when CreateMediaSelector yields null for the chosen
            // path, even though the dialog was confirmed.
            if (SelectDataServerFile("MapsPath", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Map), currentLocation, filters, out newLocation))
            {
                newSelector = CreateMediaSelector(newLocation);
                if (newSelector != null)
                {
                    return true;
                }
            }

            newSelector = null;
            return false;
        }
        public bool SelectLayout(IMediaSelector currentSelector, bool isNewLayoutZone, out IMediaSelector newSelector)
        {
            string newLocation;
            string currentLocation = string.Empty;
            newSelector = null;
            if (currentSelector != null && currentSelector.DataReference != null)
            {
                DataPathUtils.GetDirectoryPathFromLocator(currentSelector.DataReference.ToString());
                currentLocation = currentSelector.DataReference.ToString();
            }
            else
            {
                DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media);
            }

            // Browses under the "Layout" key, starting at the default layout path, with
            // LayoutFilters.
            if (SelectDataServerFile("Layout", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout), currentLocation, LayoutFilters, out newLocation))
            {
                newSelector = CreateMediaSelector(newLocation);
                //OMN-17283: Internal Layout Resource Validation.
                if (!isNewLayoutZone && this.SelectedZones != null && this.SelectedZones.Count() == 1)
                {
                    var layoutZone = this.SelectedZones.FirstOrDefault() as LayoutZone;
                    if (layoutZone != null && layoutZone.AnchorCell != null && newSelector != null &&
                        newSelector.Selection != null &&
                        !UserAcceptsLayoutTemplateResourceConditions(newSelector.Selection.Value as string, newSelector.Selection.Name))
                        return false;
                }
                newSelector = CreateMediaSelector(newLocation);
                return true;


            }
            return false;
        }
        
        /// <summary>
        /// Follows the same steps as SelectLayout: the "Layout" dialog key, the default layout
        /// path, LayoutFilters and the same resource-conditions check for a single selected
        /// existing layout zone.
        /// </summary>
        public bool SelectProcess(IMediaSelector currentSelector, bool isNewLayoutZone, out IMediaSelector newSelector)
        {
            string newLocation;
            string currentLocation = string.Empty;
            newSelector = null;
            if (currentSelector != null && currentSelector.DataReference != null)
            {
                DataPathUtils.GetDirectoryPathFromLocator(currentSelector.DataReference.ToString());
                currentLocation = currentSelector.DataReference.ToString();
            }
            else
            {
                DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media);
            }

            if (SelectDataServerFile("Layout", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Layout), currentLocation, LayoutFilters, out newLocation))
            {
                newSelector = CreateMediaSelector(newLocation);
                //OMN-17283: Internal Layout Resource Validation.
                if (!isNewLayoutZone && this.SelectedZones != null && this.SelectedZones.Count() == 1)
                {
                    var layoutZone = this.SelectedZones.FirstOrDefault() as LayoutZone;
                    if (layoutZone != null && layoutZone.AnchorCell != null && newSelector != null &&
                        newSelector.Selection != null &&
                        !UserAcceptsLayoutTemplateResourceConditions(newSelector.Selection.Value as string, newSelector.Selection.Name))
                        return false;
                }
                newSelector = CreateMediaSelector(newLocation);
                return true;


            }
            return false;


        }


        /// <summary>
        /// Browses server data, not the file system. The current location is resolved to a pointer
        /// on the current connection, and the chooser accepts only references whose pointer is a
        /// folder. A location that does not resolve opens the chooser with no current reference. On
        /// OK, newLocation is the chosen folder's pointer text; on cancel it is empty.
        /// </summary>
        public bool SelectFolder(string currentLocation, out string newLocation)
        {
            Predicate<IDataReference> predicate = delegate (IDataReference dRef)
            {
                return dRef != null && dRef.Pointer.Type == PointerType.Folder;
            };

            IDataPointer currentDataPointer = CurrentConnection.ResolvePointer(currentLocation);
            IDataReference currentReference = (currentDataPointer == null) ? null : new ValueReference(CurrentConnection, currentDataPointer);
            IDataReference newReference;
            if (SelectData(currentReference, predicate, out newReference, true))
            {
                newLocation = newReference.Pointer.ToString();
                return true;
            }

            newLocation = string.Empty;
            return false;
        }

        /// <summary>
        /// This overload serves gallery folder picking. It returns a folder pointer from
        /// OpenFolderDialog and remembers the last folder chosen.
        /// </summary>
        bool SelectFolder(string currentFolder, out BackboneDataPointer newFolder)
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            dialog.Server = CurrentConnection;

            // An empty current folder falls back to the stored "Default Folder" value. On first
            // use, SetupParam creates that value with the default media path, which is what lets
            // UpdateBackboneValue find it later. Example: with nothing stored, the dialog starts
            // at the default media path; after the user picks folder F, the next call with an
            // empty folder starts at F.
            dialog.InitialFolder = string.IsNullOrEmpty(currentFolder) ? DialogManager.SetupParam(this.CurrentConnection.LocalServer, "Default Folder", DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Media)) : currentFolder;

            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                newFolder = dialog.SelectedFolder;
                // This is skipped without a local server because UpdateBackboneValue uses the
                // server without a null check. In that case SetupParam has stored nothing either.
                if (this.CurrentConnection.LocalServer != null)
                    UpdateBackboneValue(this.CurrentConnection.LocalServer, "Default Folder", newFolder.FullPath);
                return true;
            }

            newFolder = null;
            return false;
        }

        /// <summary>
        /// Returns the stored string for id from the server's private data. If the item is missing,
        /// it is created with value and value is returned; with no server, value is returned
        /// unchanged. A stored value that is not a string makes the cast throw.
        /// </summary>
        public static string SetupParam(LocalBackboneServer localServer, string id, string value)
        {
            if (localServer == null)
            {
                return value;
            }

            string returnVal = value;
            BackboneDataItem dataItem;

            dataItem = localServer.Private.FindItem(id);
            if (dataItem == null)
            {
                localServer.AddItem(localServer.Private, new BackboneDataItem(id, value, BackboneDataType.StringDataType));
            }
            else
            {
                returnVal = (string)dataItem.Value;
            }
            return returnVal;
        }
        /// <summary>
        /// Only overwrites an item that already exists; a missing id is silently ignored, so
        /// SetupParam must have created it first. localServer must not be null.
        /// </summary>
        public static void UpdateBackboneValue(LocalBackboneServer localServer, string id, string NewValue)
        {
            BackboneDataItem dataItem = localServer.Private.FindItem(id);
            if (dataItem != null)
            {
                dataItem.Value = NewValue;
            }
        }
        #endregion

        #region Select Selector...

        /// <summary>
        /// Every setting of the current selector is copied into a new RangeSelector so that the
        /// dialog edits the copy. With no current selector, the defaults are ascending sort, first
        /// sequence item, one selected item, no blank removal and a single repeat.
        /// </summary>
        public bool SelectRangeSelector(RangeSelector currentSelector, out RangeSelector newSelector)
        {
            if (currentSelector != null)
            {
                newSelector = new RangeSelector(currentSelector.DataReference);
                newSelector.SortingMethod = currentSelector.SortingMethod;
                newSelector.ContentDuration = currentSelector.ContentDuration;
                newSelector.SequenceDirection = currentSelector.SequenceDirection;
                newSelector.RemoveBlanksFromEnd = currentSelector.RemoveBlanksFromEnd;
                newSelector.SelectedItems = currentSelector.SelectedItems;
                newSelector.RepeatBehavior = currentSelector.RepeatBehavior;
            }
            else
            {
                // create a new Range Gallery  selector with default settings
                newSelector = new RangeSelector();
                newSelector.SortingMethod = GallerySortingMethod.Ascending;
                newSelector.SequenceDirection = SequenceItem.First;
                newSelector.RemoveBlanksFromEnd = false;
                newSelector.SelectedItems = 1;
                newSelector.RepeatBehavior = Repeat.Once;
            }

            // The SelectData command binding lets the data reference row open the table chooser
            // through ExecuteSelectCell.
            PropertyWindow dialog = new PropertyWindow();
            dialog.CommandBindings.Add(new CommandBinding(DialogCommands.SelectData, ExecuteSelectCell));

            // Each item edits one property of newSelector, and the order of this list is the order
            // of the collection view.
            List<EditPropertyItem> itemList = new List<EditPropertyItem>();
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.DataReference));
            itemList.Add(new RangeSelectorPropertyItem(newSelector, RangeSelectorPropertyItem.RangeSelectorProperty.SequenceItem));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.ContentDuration));
            itemList.Add(new RangeSelectorPropertyItem(newSelector, RangeSelectorPropertyItem.RangeSelectorProperty.ItemsPerPass));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.RepeatBehavior));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.SortingMethod));
            itemList.Add(new RangeSelectorPropertyItem(newSelector, RangeSelectorPropertyItem.RangeSelectorProperty.RemoveBlanksFromEnd));

            dialog.PropertyTemplate = ResourceManager.PropertyItemTemplate;
            dialog.Properties = new ListCollectionView(itemList) as CollectionView;

            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                // Values reach newSelector only when each item commits. On cancel nothing is
                // committed and the out value is null.
                foreach (EditPropertyItem item in itemList)
                    item.Commit();
                return true;
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// Only feed tables or generic tables are accepted. With no current selector, the chooser
        /// opens without a starting reference.
        /// </summary>
        public bool SelectTableStaticSelector(StaticMediaSelector currentSelector, out StaticMediaSelector newSelector)
        {
            IDataReference currentReference;
            if (currentSelector != null)
            {
                currentReference = currentSelector.DataReference;
            }
            else
            {
                currentReference = null;
            }

            Predicate<IDataReference> predicate = delegate (IDataReference p)
            {
                return p != null && ((p.Pointer.Type == PointerType.FeedTable || p.Pointer.Type == PointerType.GenericTable));
            };

            IDataReference newReference;
            if (SelectData(currentReference, predicate, out newReference, false))
            {
                newSelector = new StaticMediaSelector(newReference);
                return true;
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// Uses the same copy, edit and commit-on-OK flow as SelectRangeSelector, with cell blank
        /// handling in place of the sequence and items-per-pass settings. The default branch leaves
        /// ContentDuration at the value set by the CellSelector constructor.
        /// </summary>
        public bool SelectCellSelector(CellSelector currentSelector, out CellSelector newSelector)
        {
            if (currentSelector != null)
            {
                newSelector = new CellSelector(currentSelector.DataReference);
                newSelector.SortingMethod = currentSelector.SortingMethod;
                newSelector.ContentDuration = currentSelector.ContentDuration;
                newSelector.RemoveBlanks = currentSelector.RemoveBlanks;
                newSelector.RemoveBlanksFromEnd = currentSelector.RemoveBlanksFromEnd;
                newSelector.RepeatBehavior = currentSelector.RepeatBehavior;
            }
            else
            {
                newSelector = new CellSelector();
                newSelector.SortingMethod = GallerySortingMethod.Ascending;
                newSelector.RemoveBlanks = false;
                newSelector.RemoveBlanksFromEnd = false;
                newSelector.RepeatBehavior = Repeat.Once;
            }

            PropertyWindow dialog = new PropertyWindow();
            dialog.CommandBindings.Add(new CommandBinding(DialogCommands.SelectData, ExecuteSelectCell));

            List<EditPropertyItem> itemList = new List<EditPropertyItem>();
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.DataReference));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.ContentDuration));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.RepeatBehavior));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.SortingMethod));
            itemList.Add(new CellSelectorPropertyItem(newSelector, CellSelectorPropertyItem.CellSelectorProperty.RemoveBlanks));
            itemList.Add(new CellSelectorPropertyItem(newSelector, CellSelectorPropertyItem.CellSelectorProperty.RemoveBlanksFromEnd));

            dialog.PropertyTemplate = ResourceManager.PropertyItemTemplate;
            dialog.Properties = new ListCollectionView(itemList) as CollectionView;

            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                foreach (EditPropertyItem item in itemList)
                    item.Commit();
                return true;
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// Handles the SelectData command raised from a property window. The parameter must be the
        /// SelectorPropertyItem being edited; any other parameter is ignored. The pick is written
        /// only to the item's value, so it reaches the selector when OK commits the items.
        /// </summary>
        void ExecuteSelectCell(object sender, ExecutedRoutedEventArgs e)
        {
            SelectorPropertyItem property = e.Parameter as SelectorPropertyItem;
            if (property != null)
            {
                Predicate<IDataReference> predicate = delegate (IDataReference reference)
                {
                    // Besides the table type, the reference here must have a data source, which is
                    // stricter than the check in SelectTableStaticSelector.
                    return reference != null && reference.DataSource != null && ((reference.Pointer.Type == PointerType.FeedTable || reference.Pointer.Type == PointerType.GenericTable));
                };

                IDataReference currentReference = property.Value as IDataReference;
                IDataReference newReference;
                if (SelectData(currentReference, predicate, out newReference, false))
                {
                    property.Value = newReference;
                }
            }
        }

        /// <summary>
        /// The filter always comes from the argument and is never copied from the current selector.
        /// The other settings are copied; the defaults include sub-items, ascending sort and a
        /// single repeat.
        /// </summary>
        bool SelectGallerySelector(GalleryMediaSelector currentSelector, out GalleryMediaSelector newSelector, string filter)
        {
            if (currentSelector != null)
            {
                newSelector = new GalleryMediaSelector(currentSelector.DataReference);
                newSelector.Filter = filter;
                newSelector.IncludeSubItems = currentSelector.IncludeSubItems;
                newSelector.SortingMethod = currentSelector.SortingMethod;
                newSelector.ContentDuration = currentSelector.ContentDuration;
                newSelector.RepeatBehavior = currentSelector.RepeatBehavior;
            }
            else
            {
                newSelector = new GalleryMediaSelector();
                newSelector.Filter = filter;
                newSelector.IncludeSubItems = true;
                newSelector.SortingMethod = GallerySortingMethod.Ascending;
                newSelector.RepeatBehavior = Repeat.Once;
            }


            PropertyWindow dialog = new PropertyWindow();
            dialog.CommandBindings.Add(new CommandBinding(DialogCommands.SelectGalleryFolder, ExecuteSelectGalleryFolder));

            // The capacity of 5 matches the five rows added below.
            List<EditPropertyItem> itemList = new List<EditPropertyItem>(5);
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.DataReference));
            itemList.Add(new GallerySelectorPropertyItem(newSelector, GallerySelectorPropertyItem.GallerySelectorProperty.IncludeSubItems));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.RepeatBehavior));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.ContentDuration));
            itemList.Add(new SelectorPropertyItem(newSelector, SelectorPropertyItem.SelectorProperty.SortingMethod));

            dialog.PropertyTemplate = ResourceManager.PropertyItemTemplate;
            dialog.Properties = new ListCollectionView(itemList) as CollectionView;

            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                foreach (EditPropertyItem item in itemList)
                    item.Commit();
                return true;
            }

            newSelector = null;
            return false;
        }

        /// <summary>
        /// Uses the private SelectFolder overload and starts from the text of the property's
        /// current value. An empty value makes the dialog open at the stored default folder. The
        /// chosen pointer is wrapped in a ValueReference on the current connection.
        /// </summary>
        void ExecuteSelectGalleryFolder(object sender, ExecutedRoutedEventArgs e)
        {
            SelectorPropertyItem property = e.Parameter as SelectorPropertyItem;
            if (property != null)
            {
                BackboneDataPointer folder;
                string currentFolder = property.Value == null ? string.Empty : property.Value.ToString();
                if (SelectFolder(currentFolder, out folder))
                {
                    property.Value = new ValueReference(CurrentConnection, folder);
                }
            }
        }




        #endregion

        /// <summary>
        /// On cancel, newSize is a zero Size.
        /// </summary>
        public bool SelectCustomSize(Size currentSize, out Size newSize)
        {
            CustomCanvasSizeDialog dialog = new CustomCanvasSizeDialog();
            dialog.CanvasSize = currentSize;

            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                newSize = dialog.CanvasSize;
                return true;
            }

            newSize = new Size();
            return false;
        }

        #region Select table size and attributes...
        /// <summary>
        /// Method to display insert table dialog.
        /// </summary>
        /// <param name="size">Current Rows and Columns.</param>
        /// <param name="tableSize">Selected Rows and Columns.</param>
        /// <returns>Selected Rows and Columns.</returns>
        public bool SelectTableSize(Size size, out Size tableSize)
        {
            // size.Width seeds Rows and size.Height seeds Columns, and the result packs Rows into
            // Width and Columns into Height the same way. Example: Size(3,4) opens the dialog with
            // 3 rows and 4 columns and, if left unchanged, returns Size(3,4). The int casts
            // truncate fractional values.
            InsertTableDialog dialog = new InsertTableDialog();
            dialog.Rows = (int)size.Width;
            dialog.Columns = (int)size.Height;
            Boolean? answer = ShowDialog(dialog);
            if (answer != null && (Boolean)answer)
            {
                tableSize = new Size(dialog.Rows, dialog.Columns);
                return true;
            }

            tableSize = new Size();
            return false;
        }
        #endregion

        //OMN-49561 Override the GetRootZone to get the RootContainer
        protected override BaseZone GetRootZone()
        {
            // Without a designer manager there is no root zone, so null is returned.
            if (_Manager != null)
                return _Manager.RootContainer;
            return null;
        }
    }
}
