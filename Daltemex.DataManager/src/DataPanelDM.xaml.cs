/*
 * Code-behind for a WPF panel that shows a backbone connection as a folder tree beside a detail
 * area, which a template selector fills or a metadata list replaces. SelectedPointer and
 * SelectedString feed each other and the two-way bound breadcrumb. The path resolved from either
 * goes to _PathItems and a TreeNavigator, whose asynchronous expansion ends by selecting the last
 * tree item and any cell, range or metadata field beyond it. _DataSelectionActive keeps
 * code-driven tree selection from echoing back. _ActiveElement picks tree or grid as the source of
 * CurentSelectionList. The panel also saves tree layout as XML, renames items and runs
 * drag-and-drop.
 */
#define TRACE
#define DEBUG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using QuaneniaSoftware.Windows.Controls.Navigation;
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;
using Daltemex.DataManager.ImgHelpers;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.DataManager.Properties;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using Syncfusion.Windows.Controls.Grid;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.StandardGrid;
using Daltemex.Controls.BreadcrumbBar;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using DataGrid = System.Windows.Controls.DataGrid;


namespace Daltemex.DataManager
{

    //-----------------------------------------------------------------------------
    //
    //<summary>
    //Summary: Defines a class representing the Data Manager UserControl for Moxie
    //</summary>
    public partial class DataPanelDM : UserControl
    {
        /// <summary>
        /// Path filter used by the FindPaths class to help restrict any file finds to manageable query sizes
        /// Note some file system types, like SQLite can't limit the query itself so this is limited in the class
        /// used to enumerate discovered files as they are returned
        /// </summary>
        [Localizable(false)]
        public const string BlankFilter = @"<Filters Limit='5000'></Filters>";


        /// <summary>
        /// Records which part of the panel the user last worked in. Handlers set Tree or Grid, and
        /// CurentSelectionList rebuilds its contents from the tree or the grid according to this
        /// value; for any other value it returns the list as the incremental handlers left it.
        /// </summary>
        public enum DataPannelActiveElement
        {
            Tree,
            Grid,
            XmlDisplay
        }
        
        #region Dependency Property Definitions

        #region Detail Panel View property
        /// <summary>
        /// Registered with ContentsViewStandardGrid as the default. Every change runs
        /// DetailPanelViewTypePropertyChanged, which swaps visibility between the metadata list and
        /// the content presenter.
        /// </summary>
        public static readonly DependencyProperty DetailPanelViewTypeProperty =
            DependencyProperty.Register("DetailPanelViewType", typeof(DetailPanelView), typeof(DataPanelDM),
            new UIPropertyMetadata(DetailPanelView.ContentsViewStandardGrid, new PropertyChangedCallback(DetailPanelViewTypePropertyChanged)));

        public DetailPanelView DetailPanelViewType
        {
            get { return (DetailPanelView)GetValue(DetailPanelViewTypeProperty); }
            set { SetValue(DetailPanelViewTypeProperty, value); }
        }
        
        /// <summary>
        /// Chooses between the metadata list and the templated content. Any value other than
        /// MetadataView is overwritten with the value that matches the selector's current template.
        /// So a caller asking for ContentsSheetView while the grid template is active ends up with
        /// ContentsViewStandardGrid. Each overwrite re-enters this callback, which stops once the
        /// assigned value equals the current one, because the property system raises no change for
        /// equal values. InvalidateRequerySuggested makes commands re-evaluate CanExecute against
        /// the new view.
        /// </summary>
        static void DetailPanelViewTypePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as DataPanelDM;

            var viewType = (DetailPanelView) e.NewValue;

            if (viewType == DetailPanelView.MetadataView)
            {
                control.MetaDataListView.Visibility = Visibility.Visible;
                control.ContentPresenter.Visibility = Visibility.Collapsed;
                control.DetailPanelViewType = viewType;
                CommandManager.InvalidateRequerySuggested();
            }
            else //ListOfContents
            {
                control.MetaDataListView.Visibility = Visibility.Collapsed;
                control.ContentPresenter.Visibility = Visibility.Visible;
                if (control._TemplateSelector.SelectedTemplate == control._TemplateSelector.GridTemplate)
                {
                    control.DetailPanelViewType = DetailPanelView.ContentsViewStandardGrid;
                }
                if (control._TemplateSelector.SelectedTemplate == control._TemplateSelector.SheetTemplate)
                {
                    control.DetailPanelViewType = DetailPanelView.ContentsSheetView;
                }
                if (control._TemplateSelector.SelectedTemplate == control._TemplateSelector.ThumbnailTemplate)
                {
                    control.DetailPanelViewType = DetailPanelView.ContentsViewTumbnail;
                }
                if (control._TemplateSelector.SelectedTemplate == control._TemplateSelector.DefaultTemplate)
                {
                    control.DetailPanelViewType = DetailPanelView.ContentsDefault;
                }
                CommandManager.InvalidateRequerySuggested();
            }
        }


        #endregion

        #region ReadOnlyTreeItem

        /// <summary>
        /// Registered with FrameworkElement as owner, so the same property can be set on the
        /// TreeViewItem and ListBoxItem containers of this panel. It defaults to true; code sets it
        /// false when an item's name becomes editable and true again when editing ends.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyTreeItemProperty =
            DependencyProperty.Register("ReadOnlyTreeItem", typeof(bool), typeof(FrameworkElement),
                new UIPropertyMetadata(true, new PropertyChangedCallback(ReadOnlyTreeItemChangedPropertyChanged)));

        static void ReadOnlyTreeItemChangedPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var newval = (bool)e.NewValue; 
        }

        /// <summary>
        /// CLR wrapper for the panel's own value of the flag; item containers are changed through
        /// SetValue directly.
        /// </summary>
        public bool ReadOnlyTreeItem
        {
            get { return (bool)GetValue(ReadOnlyTreeItemProperty); }
            set { SetValue(ReadOnlyTreeItemProperty, value); }
        }

        #endregion 

        #region SelectedPointer Dependency Property

        /// <summary>
        /// <see cref="SelectedPointer"/>
        /// </summary>
        public static readonly DependencyProperty SelectedPointerProperty =
            DependencyProperty.Register("SelectedPointer", typeof(BackboneDataPointer), typeof(DataPanelDM),
            new UIPropertyMetadata(null, SelectedPointerPropertyChanged));

        /// <summary>
        /// Gets or sets the currently selected pointer.
        /// </summary>
        public BackboneDataPointer SelectedPointer
        {
            get { return (BackboneDataPointer)GetValue(SelectedPointerProperty); }
            set { SetValue(SelectedPointerProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="SelectedPointer"/> property.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> on which the
        /// property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        static void SelectedPointerPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Runs whenever SelectedPointer changes, including changes from
            // SetSelectedFromTreeView, the rename timer and SelectedStringPropertyChanged. The
            // property already holds e.NewValue when this runs.
            DataPanelDM control = d as DataPanelDM;

            // While the main layout grid itself has keyboard focus, the new pointer is stored but
            // nothing else is updated: no string, no event and no Modified flag.
            if (control._mainGrid.IsFocused) return;

            BackboneDataPointer pointer = null;

            // _curLoadTreeVItem is set only by ExpandNodeFromXML while a saved view is restored.
            // When present, its pointer replaces e.NewValue. Clearing the field makes that
            // override apply to one change only.
            if (control._curLoadTreeVItem != null)
            {
                // The restored item's DataContext must be a folder or a data item; any other type
                // leaves the second cast null and the Pointer access throws.
                pointer = control._curLoadTreeVItem.DataContext is BackboneDataFolder
                ? (control._curLoadTreeVItem.DataContext as BackboneDataFolder).Pointer
                : (control._curLoadTreeVItem.DataContext as BackboneDataItem).Pointer;

                control._curLoadTreeVItem = null;
                
                // The path becomes the list of objects along it and is stored in _PathItems, which
                // _TreeNavigator_ExpandTreeCompleted and _TreeView_Loaded read later.
                control._PathItems = DataPathHelper.FindPathItems(control._Connection, ((DataPointer)pointer).FullPath);

                // OnConnectionChanged makes Root the tree's only top-level item, so the list must
                // start with it for the navigator to walk down from the first tree level.
                if (!control._PathItems.Contains(control.Connection.Root))
                {
                    control._PathItems.Insert(0, control.Connection.Root);
                }

                // When the path ends in an item, cell or sheet whose pointer Path equals the
                // restored pointer's full path, the content is selected at once. The method then
                // returns before SelectedString, SelectionChanged or Modified are touched.
                if (control._PathItems.Count > 0 && control._PathItems[control._PathItems.Count - 1] is BackboneData )
                {

                    BackboneData data = control._PathItems[control._PathItems.Count - 1] as BackboneData;
                    if (data != null)
                    {
                        if (data.Pointer.Type == PointerType.BackboneDataItem ||
                            data.Pointer.Type == PointerType.BackboneDataCell ||
                            data.Pointer.Type == PointerType.BackboneDataSheet)
                        {
                            if (pointer != null && ((DataPointer)pointer).FullPath == data.Pointer.Path)
                            {
                                control.SelectContent(data);
                                return;
                            }
                        }
                    }
                }
                
                // Raising the flag around ExpandTree keeps _TreeView_SelectedItemChanged from
                // calling SetSelectedFromTreeView, which would assign SelectedPointer again from
                // inside this callback.
                control._DataSelectionActive = true;
                control._TreeNavigator.ExpandTree(control._PathItems);
                control._DataSelectionActive = false;
            }
            else
            {
                pointer = e.NewValue as BackboneDataPointer;
            }
            
            Trace.TraceInformation("SelectedPointerPropertyChanged:Begin");
            
            // A null pointer maps to an empty string. SelectedStringPropertyChanged rejects that
            // value by writing the previous string back and setting Modified.
            if (pointer == null)
            {
                control.SelectedString = string.Empty;
            }
            else
            {
                control.SelectedString = ((DataPointer)pointer).FullPath;
            }

            // Listeners are told after SelectedString has been updated, so they can read either
            // property.
            control.OnSelectionChanged();
            
            // _loadingView stays true from construction until the first tree expansion, so
            // selections made while a view is being built do not mark it modified.
            if (!control._loadingView)
            {
                control.Modified = true;
            }
            Trace.TraceInformation(string.Format("SelectedPointerPropertyChanged;End Selected string:{0}", control.SelectedString));
        }

        #endregion

        #region SelectedString Dependency Property

        /// <summary>
        /// <see cref="SelectedString"/>
        /// </summary>
        public static readonly DependencyProperty SelectedStringProperty =
            DependencyProperty.Register("SelectedString", typeof(string), typeof(DataPanelDM),
            new UIPropertyMetadata(string.Empty, SelectedStringPropertyChanged, CoerceSelectedStringProperty));

        /// <summary>
        /// Gets or sets the currently selected pointer in
        /// string form.
        /// </summary>
        public string SelectedString
        {
            get { return (string)GetValue(SelectedStringProperty); }
            set { SetValue(SelectedStringProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="SelectedString"/> property.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> on which the
        /// property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        static void SelectedStringPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Runs for every change of SelectedString, whether it comes from the breadcrumb
            // binding, the metadata list, the sheet grid or the pointer callback. Coercion has
            // already turned null into an empty string.
            DataPanelDM control = d as DataPanelDM;

            string newString = e.NewValue as string;

            // An empty value is never kept: the old value is written back, which re-enters this
            // callback with that old string, and the view is marked modified. Example: if the
            // breadcrumb clears its path while "A" is shown, the property returns to "A".
            if (string.IsNullOrEmpty(newString))
            {
                control.Modified = true;
                control.SelectedString = e.OldValue as string;
                return;
            }

            // The pointer of the tree's current folder or item is read so that a string already
            // matching the tree selection ends the callback. This breaks the SelectedPointer →
            // SelectedString → SelectedPointer loop when the change started in the tree.
            DataPointer pntr = null;
            BackboneDataFolder bdf = control._TreeView.SelectedItem as BackboneDataFolder;
            if (bdf != null)
                pntr = bdf.Pointer;
            BackboneDataItem bdi = control._TreeView.SelectedItem as BackboneDataItem;
            if (bdi != null)
                pntr = bdi.Pointer;

            if (pntr != null && pntr.FullPath == newString)
                return;

            if (!string.IsNullOrEmpty(newString))
            {
                // Setting SelectedPointer runs its callback, which writes the resolved pointer's
                // full path back into this property. If that path equals the current string, the
                // property system raises no second change.
                control.SelectedPointer = control.Connection!=null?control.Connection.ResolvePointer(newString):null;
                // The path list is built as in the pointer callback; the result drives both the
                // direct content selection below and the asynchronous tree expansion.
                control._PathItems = DataPathHelper.FindPathItems(control._Connection, newString);

                if (!control._PathItems.Contains(control.Connection.Root))
                {
                    control._PathItems.Insert(0, control.Connection.Root);
                }

                if (control._PathItems.Count > 0 && control._PathItems[control._PathItems.Count - 1] is BackboneData)
                {
                    BackboneData data = control._PathItems[control._PathItems.Count - 1] as BackboneData;
                    if (data != null)
                    {
                        if (data.Pointer.Type == PointerType.BackboneDataItem ||
                            data.Pointer.Type == PointerType.BackboneDataCell ||
                            data.Pointer.Type == PointerType.BackboneDataSheet)
                        {
                            // The shortcut applies only when the tree's selected folder or item
                            // already has the last element's Path, for example a cell string
                            // arriving while its sheet item is selected. The cell is then selected
                            // in the sheet grid without expanding the tree again.
                            if (pntr != null && pntr.FullPath == data.Pointer.Path)
                            {
                                control.SelectContent(data);
                                return;
                            }
                        }
                    }
                }

                // The expansion is asynchronous, so the flag covers only the synchronous part;
                // _TreeNavigator_ExpandTreeCompleted raises it again when it selects the final
                // item.
                control._DataSelectionActive = true;
                control._TreeNavigator.ExpandTree(control._PathItems);
                control._DataSelectionActive = false;
            }
            else
            {
                control._DataSelectionActive = true;
                ClearSelection(control._TreeView);
                control._DataSelectionActive = false;
            }
            
        }

        /// <summary>
        /// Coerces the value to be set for the <see cref="SelectedString"/> property.
        /// If the value is null, this method coerces it to an empty string.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> on which value
        /// is being coerced.</param>
        /// <param name="value">The proposted value for the <see cref="SelectedString"/>
        /// property.</param>
        /// <returns>The coerced value.</returns>
        static object CoerceSelectedStringProperty(DependencyObject d,
            object value)
        {
            string strValue = value as string;

            if (strValue == null)
            {
                return string.Empty;
            }
            else
            {
                return strValue;
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Raised at the end of _DataSheetGrid_Loaded, after the sheet source is set and any cell
        /// or sheet selection from SelectedString has been applied.
        /// </summary>
        public event EventHandler SheetLoadedEvent;
        protected void OnSheetLoadedEvent()
        {
            if (SheetLoadedEvent != null)
                SheetLoadedEvent(this, EventArgs.Empty);
        }
        #region Private members

        /// <summary>
        /// Expands the tree along a path list even though child items load asynchronously, and
        /// raises ExpandTreeCompleted when done. Its LastItem is the deepest container it reached.
        /// </summary>
        private TreeNavigator _TreeNavigator;
        /// <summary>
        /// True only while code itself changes the tree or sheet selection.
        /// _TreeView_SelectedItemChanged then skips SetSelectedFromTreeView, so the change is not
        /// written back into SelectedPointer.
        /// </summary>
        private bool _DataSelectionActive;
        /// <summary>
        /// Read from the control's resources in the constructor. Its SelectedTemplate decides which
        /// DetailPanelView value is current.
        /// </summary>
        private DMPanelContentTemplateSelector _TemplateSelector;
        /// <summary>
        /// Objects along the last resolved selection path, root first. Replaced on each pointer or
        /// string change and cleared when the tree is unloaded.
        /// </summary>
        private IList _PathItems;
        /// <summary>
        /// Container marked selected by a restored XML view. The next SelectedPointer change
        /// consumes it, and TreeViewItemSelected prefers it over the sender while it is set.
        /// </summary>
        private TreeViewItem _curLoadTreeVItem;
        /// <summary>
        /// List box item last right-clicked. The rename menu entry clears its read-only flag, and
        /// the flag is set again when its edit box loses focus.
        /// </summary>
        private ListBoxItem _curFirstListBoxItem;
        /// <summary>
        /// Module instance created in the constructor and handed to the item reference view model.
        /// </summary>
        public DataManagerModule _ModuleRef;
        /// <summary>
        /// Supplies MetaDataStorage for metadata columns; CreateNewDataBoundGridColumn adds no
        /// column while that storage is null.
        /// </summary>
        public Daltemex.Data.LocalBackboneServer LocalServer;
        private DataPannelActiveElement _ActiveElement;
        /// <summary>
        /// Sheet grid currently loaded in the detail area. Set by _DataSheetGrid_Loaded and cleared
        /// when its data context stops being a data sheet item.
        /// </summary>
        private MoxieDataSheetGrid _DataSheetGrid;
        /// <summary>
        /// Captured when the XML template's viewer loads; ZoomXMLViewer does nothing until then.
        /// </summary>
        private FlowDocumentScrollViewer xmlViewer;
        /// <summary>
        /// Text and image elements from resources that UpdateDnDAdornerPosition fills with the
        /// label and icon for the current drag effect.
        /// </summary>
        private TextBlock _TextDndCurrentEffect;
        private Image _ImageDndCurrentEffect;
        /// <summary>
        /// Set when a grid drag starts with the left button. QueryContinueDrag then watches the
        /// left button instead of the right one.
        /// </summary>
        private bool _IsLeftClickDrag;
        private bool _IsRightClickSelectionMode;
        /// <summary>
        /// Image inside the adorner content that shows the composed thumbnails of the dragged
        /// items.
        /// </summary>
        private Image _ImageDnDThumbComposit;
        private UIElement _DragAndDropAdornerContent;
        /// <summary>
        /// Adorner created at drag start and removed by InternalDnDFinished.
        /// </summary>
        private DragDropAdorner _DnDOverlayElement;
        private bool _loadingView;
        /// <summary>
        /// True from InternalDnDStarted until InternalDnDFinished or the next grid mouse-up. While
        /// it is set, drag handlers move the adorner instead of calling the external drop helper,
        /// and choose Move rather than Copy.
        /// </summary>
        private bool _IsDragInternal;
        private FrameworkElement _InternalDnDScope;
        /// <summary>
        /// Backing field for Connection; handlers read it directly, which bypasses the setter's
        /// tree reset.
        /// </summary>
        private BackboneConnection _Connection;
        /// <summary>
        /// Scroll viewer of the tree, looked up on the first drag enter and reused afterwards.
        /// </summary>
        private ScrollViewer sviewer;
        private bool _LeftMouseButtonIsDown;
        private bool _dragHasLeftScope;

        /// <summary>
        /// The order matters. InitializeComponent must run first so resources and named elements
        /// exist, and the template selector is subscribed before any template is chosen. Default
        /// widths of 400 for the name column and 225 for the tree column apply until
        /// ViewFromXmlString reads saved values.
        /// </summary>
        public DataPanelDM()
        {
            InitializeComponent();

            _TemplateSelector = Resources["DMPanelContentTemplateSelector"] as DMPanelContentTemplateSelector;

            _ModuleRef = new DataManagerModule();
            WidthColumn = new DataGridLength(400);
            WidthSplitter = new GridLength(225);
            _loadingView = true;
            // Parent is still null during construction, so this only sets the field and leaves any
            // dock window header alone.
            Modified = false;

            //
            // Initialization of DND Elements
            //
            if (_DragAndDropAdornerContent == null) 
                _DragAndDropAdornerContent = FindResource("dragAndDropAdornerIcon") as UIElement;

            if (_TextDndCurrentEffect == null) _TextDndCurrentEffect = FindResource("_TextAction" ) as TextBlock;

            if (_ImageDndCurrentEffect == null) _ImageDndCurrentEffect = FindResource("_ImageAction") as Image;

            //
            // Treeview Items loads asynchronously so expansion of tree needs to happen after current set of async items have completed
            // TreeNavigator provides that functionality
            // 
            _TemplateSelector.TemplateChanged += _TemplateSelector_TemplateChanged;

            // The navigator works on _TreeView. Its completion event is where the final item of an
            // expansion gets selected.
            _TreeNavigator = new TreeNavigator(_TreeView);
            _TreeNavigator.ExpandTreeCompleted += _TreeNavigator_ExpandTreeCompleted;

            // A property descriptor watches the first column of the main grid, so dragging the
            // splitter raises MainGridColumnWidthChanged and marks the view modified.
            // AddValueChanged keeps a reference from the column definition to this control.
            DependencyPropertyDescriptor dpdWidth = DependencyPropertyDescriptor.FromProperty(
                ColumnDefinition.WidthProperty,
                typeof(ItemsControl));

            dpdWidth.AddValueChanged(_mainGrid.ColumnDefinitions[0], MainGridColumnWidthChanged);

        }

        /// <summary>
        /// Must be called once Connection is set. The breadcrumb gets the connection, and its
        /// SelectedPath is bound two-way to SelectedString, so choosing a crumb drives the tree and
        /// a tree selection updates the crumbs.
        /// </summary>
        public void ConnectBreadCrumbBar()
        {
            _BreadcrumbBar.Connection = Connection;
            Binding bindingPath = new Binding("SelectedString");
            bindingPath.Source = this;
            bindingPath.Mode = BindingMode.TwoWay;
            _BreadcrumbBar.RealBreadcrumb.SetBinding(Breadcrumb.SelectedPathProperty, bindingPath);
        }

        /// <summary>
        /// Restores a layout written by ViewToXmlString. The tree must already hold the connection
        /// root, because the first tree item's container is the starting node.
        /// </summary>
        public void ViewFromXmlString(string xmlData)
        {
            // UpdateLayout forces container generation, so ContainerFromItem returns the root's
            // TreeViewItem instead of null.
            _TreeView.UpdateLayout();
            var root =    (_TreeView.ItemContainerGenerator.ContainerFromItem(_TreeView.Items[0])) as TreeViewItem;
            var viewData = root.DataContext as BackboneDataFolder;

            System.Xml.Linq.XElement data = System.Xml.Linq.XElement.Parse(xmlData);
            System.Xml.Linq.XElement server = data.Element("DataServer");
            if (server != null)
            {
                // Attributes are read by position, matching the order ViewToXmlString writes: the
                // second is the splitter width and the last is the first grid column width. Both
                // go through double.Parse with the current culture, the same culture ToString used
                // when saving. Example: splitter="225" column="400" restores the defaults.
                WidthSplitter = new GridLength(double.Parse(server.FirstAttribute.NextAttribute.Value));
                // Only an absolute width is pushed to the column. WidthColumn is applied later,
                // when the standard grid loads.
                if (WidthSplitter.IsAbsolute)
                {
                    _mainGrid.ColumnDefinitions[0].Width = WidthSplitter;
                }
                WidthColumn = new DataGridLength(double.Parse(server.LastAttribute.Value));
            }

            // Walks the tree from the root, expanding nodes and marking the saved selection. A
            // node marked selected is stored in _curLoadTreeVItem.
            ExpandNodeFromXML(data, root);

            
            // Assigning null runs SelectedPointerPropertyChanged only if a pointer was set before.
            // That handler then uses _curLoadTreeVItem in place of the null value and expands to
            // the saved selection.
            SelectedPointer = null;
        }

        /// <summary>
        /// Depth-first search for the tree item whose full path equals sheetPath; it is selected
        /// and recorded as _curSelectedTreeVItem. Only generated containers are visited: a
        /// collapsed folder's children have no containers, ContainerFromItem returns null, and the
        /// null check ends that branch.
        /// </summary>
        private void ExpandNodeToSheet(string sheetPath, System.Windows.Controls.TreeViewItem node)
        {
            if (node != null)
            {
                var folder = node.DataContext as BackboneDataFolder;
                var item = node.DataContext as BackboneDataItem;

                if (folder != null)
                {
                    // UpdateLayout generates containers for the folder's children before they are
                    // looked up.
                    node.UpdateLayout();
                    for (int i = 0; i < folder.Children.Count; i++)
                    {
                        TreeViewItem treenode = (node.ItemContainerGenerator.ContainerFromItem(folder.Children[i])) as TreeViewItem;
                        ExpandNodeToSheet(sheetPath, treenode);
                    }
                    for (int i = 0; i < folder.Items.Count; i++)
                    {
                        TreeViewItem treenode = (node.ItemContainerGenerator.ContainerFromItem(folder.Items[i])) as TreeViewItem;
                        ExpandNodeToSheet(sheetPath, treenode);
                    }

                }
                else if (item != null && ((DataPointer)item.Pointer).FullPath.Equals(sheetPath))
                {
                    node.IsSelected = true;
                    _curSelectedTreeVItem = node;
                }
            }
        }

        /// <summary>
        /// Recursively applies saved state to generated tree containers. Each node is matched to
        /// saved elements by the third attribute, the pointer GUID; the fourth attribute means
        /// selected and the last means expanded, in the order BuildNode writes them. Every "folder"
        /// element in the document is compared for each folder node, so a GUID that occurs more
        /// than once is applied each time.
        /// </summary>
        private void ExpandNodeFromXML(System.Xml.Linq.XElement data, TreeViewItem node)
        {
            if (node != null)
            {
                var folder = node.DataContext as BackboneDataFolder;
                var item = node.DataContext as BackboneDataItem;
                
                if (folder != null)
                {
                    foreach (System.Xml.Linq.XElement xItem in data.Descendants("folder"))
                    {

                        // Example: an element written as name, pointerPath, pointerGuid,
                        // selected="True", expanded="False" selects the folder with that GUID and
                        // leaves it collapsed. bool.TrueString is "True", matching bool.ToString()
                        // on save.
                        if (xItem.FirstAttribute.NextAttribute.NextAttribute.Value.Equals(folder.Pointer.Guid.ToString()))
                        {
                            node.IsExpanded = xItem.LastAttribute.Value.Equals(bool.TrueString);
                            if (xItem.FirstAttribute.NextAttribute.NextAttribute.NextAttribute.Value.Equals(bool.TrueString))
                            {
                                node.IsSelected = true;
                                _curLoadTreeVItem = node;
                            } 
                            // Expanding alone does not create child containers. Layout must run
                            // first, or ContainerFromItem below returns null and the subtree is
                            // skipped.
                            node.UpdateLayout();
                            for (int i = 0; i < folder.Children.Count; i++)
                            {
                                TreeViewItem treenode = (node.ItemContainerGenerator.ContainerFromItem(folder.Children[i])) as TreeViewItem;
                                ExpandNodeFromXML(data, treenode);
                            }
                            for (int i = 0; i < folder.Items.Count; i++)
                            {
                                TreeViewItem treenode = (node.ItemContainerGenerator.ContainerFromItem(folder.Items[i])) as TreeViewItem;
                                ExpandNodeFromXML(data, treenode);
                            }

                        }
                    }
                }
                else if (item != null)
                {
                    // Items keep only a selection flag; they are never expanded.
                    foreach (System.Xml.Linq.XElement xItem in data.Descendants("item"))
                        {
                            if (xItem.FirstAttribute.NextAttribute.NextAttribute.Value.Equals(((BackboneData)item).Pointer.Guid.ToString()))
                        {
                                if (xItem.FirstAttribute.NextAttribute.NextAttribute.NextAttribute.Value.Equals(bool.TrueString))
                            {
                                node.IsSelected = true;
                                _curLoadTreeVItem = node;
                            }
                            node.UpdateLayout();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Serializes the tree state into one root element carrying the executing assembly version.
        /// Inside is a DataServer element with the root folder name, the splitter width and the
        /// first grid column width (200 when the grid has no columns yet), plus the folder
        /// hierarchy from BuildNode. Attribute order is significant, because ViewFromXmlString and
        /// ExpandNodeFromXML read attributes by position.
        /// </summary>
        public string ViewToXmlString()
        {
            XElement mainDataManagerView = new XElement("MoxieDataManagerView",
                new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString())
            );

            // Takes the first tree item as the root folder; the Connection setter makes it the
            // only top-level item.
            XElement serverData = new XElement("DataServer",
                new XAttribute("name", (_TreeView.Items[0] as BackboneDataFolder).Name),
                new XAttribute("splitter", _mainGrid.ColumnDefinitions[0].Width.Value.ToString()),
                new XAttribute("column", (_sg.Columns.Count>0 ? _sg.Columns[0].Width.Value.ToString() : "200"))
                );

            for (int i = 0; i < _TreeView.Items.Count; i++)
            {
                TreeViewItem item = (_TreeView.ItemContainerGenerator.ContainerFromItem(_TreeView.Items[i])) as TreeViewItem;
                // For top-level folders, the "selected" value is the container's keyboard focus
                // state, not IsSelected.
                serverData.Add(BuildNode(item, _TreeView.Items[i] as BackboneDataFolder, item.IsFocused, item.IsExpanded));
            }


            mainDataManagerView.Add(serverData);

            return mainDataManagerView.ToString();
        }

        public MoxieDataSheetGrid DataSheetGrid
        {
            get { return _DataSheetGrid; }
            set { _DataSheetGrid = value; }
        }
        /// <summary>
        /// Builds one folder element and recurses into child folders that have generated
        /// containers, so folders never expanded in this session drop out together with their
        /// subtrees. Items are always written from the folder's Items list, since they need no
        /// container. An item is marked selected only when a tree item is selected and its data
        /// context is that item.
        /// </summary>
        private System.Xml.Linq.XElement BuildNode(TreeViewItem node, BackboneDataFolder folder, bool isSelected, bool isExpanded)
        {
            XElement folderElem = new XElement("folder",
            new XAttribute("name", folder.Name),
            new XAttribute("pointerPath", ((DataPointer)folder.Pointer).FullPath),
            new XAttribute("pointerGuid", folder.Pointer.Guid.ToString()),
            new XAttribute("selected", isSelected.ToString()),
            new XAttribute("expanded", isExpanded.ToString())
                );

            for (int i = 0; i < folder.Children.Count; i++)
            {
                TreeViewItem treenode = (node.ItemContainerGenerator.ContainerFromItem(folder.Children[i])) as TreeViewItem;
                if (treenode != null)
                {
                    folderElem.Add(BuildNode(treenode, folder.Children[i], treenode.IsFocused, treenode.IsExpanded));
                }
            }
            for (int i = 0; i < folder.Items.Count; i++)
            {
                if (folder.Items[i] != null)
                {
                    var item = folder.Items[i];
                XElement dataItem = new XElement("item",
                    new XAttribute("name", item.Name),
                    new XAttribute("pointerPath", ((DataPointer)((BackboneData)item).Pointer).FullPath),
                    new XAttribute("pointerGuid", ((BackboneData)item).Pointer.Guid.ToString()),
                    new XAttribute("selected", (_curSelectedTreeVItem != null && item == Current_Item).ToString()),
                    new XAttribute("expanded", false.ToString()));
                folderElem.Add(dataItem);
            }
            }
            return folderElem;
        }

        /// <summary>
        /// Reading returns the stored flag. Writing also adds or removes the asterisk on the
        /// hosting dock window header, through SetDataManagerViewModified.
        /// </summary>
        public bool Modified
        {
            get { return _modified; }
            set { SetDataManagerViewModified(value); }
        }

        private bool _modified;

        public bool LoadingView
        {
            get { return _loadingView; }
            set { _loadingView = value; }
        }

        /// <summary>
        /// Splitter width restored from a saved view, or 225 by default. Only absolute values are
        /// applied to the column.
        /// </summary>
        public GridLength WidthSplitter { get; set; }

        /// <summary>
        /// Width given to the first grid column each time a standard grid loads.
        /// </summary>
        public DataGridLength WidthColumn { get; set; }

        public string DataServerItem { get; set; }


        /// <summary>
        /// The header is reached by walking Parent through a Grid, a DockPanel and a DockWindow; if
        /// any step is missing or of another type, only the field changes. Example: a header "Data"
        /// becomes "Data*" when set and stays "Data*" if set again. When cleared it returns to
        /// "Data", because clearing removes every asterisk in the header text.
        /// </summary>
        private void SetDataManagerViewModified(bool modified)
        {
            _modified = modified;
            if (Parent != null)
            {
                var mainGrid = (Parent as Grid);
                if (mainGrid != null)
                {
                    var moxieDataManagerDockPanel = mainGrid.Parent as DockPanel;
                    if (moxieDataManagerDockPanel != null)
                    {
                        var dataManagerDockWindow = moxieDataManagerDockPanel.Parent as DockWindow;
                        if (dataManagerDockWindow != null && dataManagerDockWindow.Header != null)
                        {
                            if (modified)
                            {
                                if (!dataManagerDockWindow.Header.ToString().Contains("*"))
                                {
                                    dataManagerDockWindow.Header = string.Format("{0}*", dataManagerDockWindow.Header.ToString());
                                }
                            }
                            else
                            {
                                dataManagerDockWindow.Header = dataManagerDockWindow.Header.ToString().Replace("*", "");
                            }

                        }
                    }
                }
            }
        }


        public BreadcrumbWrapper BreadcrumbBar
        {
            get { return _BreadcrumbBar; }
        }


        /// <summary>
        /// Explicit accessors over a private event. The public type is EventHandler, so subscribers
        /// cast the arguments to DataPanelDmEventArgs to get the folder.
        /// </summary>
        private event EventHandler _ParentFolderChanged;
        public event EventHandler ParentFolderChanged
        {
            add
            {
                _ParentFolderChanged += value;
            }
            remove
            {
                _ParentFolderChanged -= value;
            }
        }

        /// <summary>
        /// Raised from TreeViewItemSelected with the selected folder or, for a data item, its
        /// parent folder.
        /// </summary>
        private void OnParentFolderChanged(BackboneDataFolder newParentFolder)
        {
            EventHandler handler = _ParentFolderChanged;
            DataPanelDmEventArgs args = new DataPanelDmEventArgs(newParentFolder);
            if (handler != null)
                handler(this, args);
        }


        /// <summary>
        /// Raised when the new data folder or item name has been set by  user interaction.
        /// </summary>
        private event EventHandler _DataFolderOrItemNameChanged;
        /// <summary>
        /// Raised by NotifyNameChanges with a DataPanelDmEventArgs that carries the folder or item,
        /// its OldName and the requested NewName.
        /// </summary>
        public event EventHandler DataFolderOrItemNameChanged
        {
            add
            {
                _DataFolderOrItemNameChanged += value;
            }
            remove
            {
                _DataFolderOrItemNameChanged -= value;
            }
        }

        /// <summary>
        /// Raise the event when the new data folder or item name has been set by  user interaction.
        /// </summary>
        /// <param name="e"></param>
        private void OnDataFolderOrItemNameChanged(DataPanelDmEventArgs e)
        {
            EventHandler handler = _DataFolderOrItemNameChanged;
            if (handler != null) handler(this, e);
        }


        /// <summary>
        /// Raised when the selection has been changed.
        /// </summary>
        private event EventHandler _SelectionChanged;
        /// <summary>
        /// Raised by SelectedPointerPropertyChanged after SelectedString has been updated.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                _SelectionChanged += value;
            }
            remove
            {
                _SelectionChanged -= value;
            }
        }
        
        private event EventHandler _GridSelectionChanged;
        /// <summary>
        /// Raised on mouse-up in the standard grid when exactly one data item is selected, after
        /// SelectedGridPointer is set to its pointer.
        /// </summary>
        public event EventHandler GridSelectionChanged
        {
            add
            {
                _GridSelectionChanged += value;
            }
            remove
            {
                _GridSelectionChanged -= value;
            }
        }

        private void OnSelectionChanged()
        {
            EventHandler handler = _SelectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnGridSelectionChanged()
        {
            EventHandler handler = _GridSelectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }


        /// <summary>
        /// Returns the shared _curentSelectionList, rebuilt on read for the tree or the grid. For
        /// Tree it holds the selected folder or item, or nothing. For Grid it holds the grid's
        /// selected items, falling back to the tree's selection when the grid has none. Callers get
        /// the live instance, so later selection changes alter what they hold.
        /// </summary>
        public List<ISupportsMetadata> CurentSelectionList
        {
            get
            { 
                
                if (_ActiveElement == DataPannelActiveElement.Tree)
                {
                    _curentSelectionList.Clear();
                    if( _TreeView.SelectedItem != null)
                    {
                        BackboneDataFolder newPPF = _TreeView.SelectedItem as BackboneDataFolder;
                        if (newPPF != null)
                        {
                            _curentSelectionList.Add(newPPF);
                        }
                       else
                        {
                            BackboneDataItem di = (_TreeView.SelectedItem as BackboneDataItem);
                            if (di != null)
                            {
                                _curentSelectionList.Add(di);
                            }
                        }
                    }
                }
                if (_ActiveElement == DataPannelActiveElement.Grid && _sg != null)
                {
                    _curentSelectionList.Clear();
                    if (_sg != null)
                    {
                        foreach (var item in _sg.SelectedItems)
                        {
                            _curentSelectionList.Add(item as ISupportsMetadata);
                        }

                        // Example: a folder selected in the tree with no rows selected in the grid
                        // yields a one-element list holding that folder, so commands still act on
                        // the folder.
                        if (_curentSelectionList.Count == 0 && _TreeView.SelectedItem is ISupportsMetadata) _curentSelectionList.Add(_TreeView.SelectedItem as ISupportsMetadata);

                    }
                }

                return _curentSelectionList; 
            }
            private set { _curentSelectionList = value; }
        }

        /// <summary>
        /// Manage DragNdrop from one panel to another one.
        /// </summary>
        public bool IsDragInternal
        {
            // Set by InternalDnDStarted; cleared by InternalDnDFinished and on grid mouse-up.
            get { return _IsDragInternal; }
            set { _IsDragInternal = value;
            }

        }

        public FrameworkElement InternalDnDScope
        {
            // Element the drag adorner is attached to; InternalDnDStarted sets it to this panel.
            get { return _InternalDnDScope; }
            set { _InternalDnDScope = value;
            }
        }
        /// <summary>
        /// The setter clears the tree before storing the connection, then adds the new connection's
        /// Root as the only top-level item. Path code relies on that when it inserts Root at index
        /// 0.
        /// </summary>
        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged(value);
            }
        }

        /// <summary>
        /// Pointer of the single data item chosen in the grid; set just before GridSelectionChanged
        /// is raised.
        /// </summary>
        public BackboneDataPointer SelectedGridPointer { get; set; }

        /// <summary>
        /// Current_Item and Is_Expanded both read through _curSelectedTreeVItem, so a tree item
        /// must have been selected first.
        /// </summary>
        public object Current_Item { get { return _curSelectedTreeVItem.DataContext; } }

        public bool Is_Expanded { get { return _curSelectedTreeVItem.IsExpanded; } }

        /// <summary>
        /// Keeps DetailPanelViewType in step with the template the selector picked. While the
        /// metadata view is shown nothing changes, so a template change does not hide the metadata
        /// list. The XML viewer template has no view value of its own and maps to ContentsDefault.
        /// Each assignment runs DetailPanelViewTypePropertyChanged.
        /// </summary>
        private void _TemplateSelector_TemplateChanged(object sender, EventArgs e)
        {
            if (DetailPanelViewType == DetailPanelView.MetadataView)
            {
                return;
            }
            if (_TemplateSelector.SelectedTemplate == _TemplateSelector.GridTemplate)
            {
                DetailPanelViewType = DetailPanelView.ContentsViewStandardGrid;
                return;
            }
            if (_TemplateSelector.SelectedTemplate == _TemplateSelector.SheetTemplate)
            {
                DetailPanelViewType = DetailPanelView.ContentsSheetView;
                return;
            }
            if (_TemplateSelector.SelectedTemplate == _TemplateSelector.ThumbnailTemplate)
            {
                DetailPanelViewType = DetailPanelView.ContentsViewTumbnail;
                return;
            }
            if (_TemplateSelector.SelectedTemplate == _TemplateSelector.DefaultTemplate)
            {
                DetailPanelViewType = DetailPanelView.ContentsDefault;
                return;
            }
            if (_TemplateSelector.SelectedTemplate == _TemplateSelector.XmlViewerTemplate)
            {
                DetailPanelViewType = DetailPanelView.ContentsDefault;
            }
        }

        /// <summary>
        /// Applies the zoom to the XML viewer captured at load; calls made before that viewer
        /// exists are dropped.
        /// </summary>
        public void ZoomXMLViewer(double zoom)
        {
            if (xmlViewer != null)
            {
                xmlViewer.Zoom = zoom;
            }
        }

        /// <summary>
        /// Resolves each prefix of the tokenized path in turn: for tokens t1..tn, iteration i
        /// resolves t1..ti, giving one pointer per level. Folder pointers become folder objects;
        /// item, sheet, cell and metadata field pointers become data objects. Unresolved prefixes
        /// and other types add nothing, so the list can be shorter than the token count. Example:
        /// three tokens resolving to folder, folder and item give [folder, folder, item].
        /// </summary>
        private static List<object> FindPathItems(BackboneConnection connection, string selectionString)
        {
            LocatorTokenCollection tokens = LocatorTokenizer.Parse(selectionString);
            List<object> pathItems = new List<object>(tokens.Count);
            for (int i = 1; i <= tokens.Count; i++)
            {
                BackboneDataPointer pointer = connection.ResolveTokens(tokens, i);
                if (pointer != null && pointer.Type == PointerType.BackboneDataFolder)
                {
                    pathItems.Add(connection.GetFolder(pointer));
                }
                else if (pointer != null)
                {
                    if (pointer.Type == PointerType.MetaDataField ||
                        pointer.Type == PointerType.BackboneDataItem ||
                        pointer.Type == PointerType.BackboneDataSheet ||
                        pointer.Type == PointerType.BackboneDataCell)
                    {
                        pathItems.Add(connection[pointer]);
                    }
                }
            }
            return pathItems;
        }

        /// <summary>
        /// Clears IsSelected depth-first over generated containers only. Items inside collapsed
        /// folders have no container and are left as they are.
        /// </summary>
        private static void ClearSelection(ItemsControl itemsControl)
        {
            foreach (object item in itemsControl.Items)
            {
                TreeViewItem treeViewItem = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeViewItem != null)
                {
                    treeViewItem.IsSelected = false;
                    ClearSelection(treeViewItem);
                }
            }
        }

        private void OnConnectionChanging(BackboneConnection connection)
        {
            // Clearing before the field changes removes the old root together with its generated
            // containers.
            _TreeView.Items.Clear();
        }

        private void OnConnectionChanged(BackboneConnection connection)
        {
            _TreeView.Items.Add(connection.Root);
        }

        /// <summary>
        /// Runs when the navigator finishes the asynchronous expansion; a path holding only the
        /// root needs no further work. Otherwise the deepest container reached is selected with
        /// _DataSelectionActive raised, so SelectedPointer is not written back. When the path goes
        /// past the tree, such as [root, folder, sheet item, cell], the tree selects the sheet
        /// item. Since the last element differs from it, SelectContent then moves the sheet grid to
        /// the cell.
        /// </summary>
        private void _TreeNavigator_ExpandTreeCompleted(object sender, EventArgs e)
        {
            if (_PathItems.Count > 1)
            {
                _DataSelectionActive = true;
                TreeViewItem lastItem = _TreeNavigator.LastItem;
                if (lastItem != null)
                {
                    lastItem.IsSelected = true;
                }
                _DataSelectionActive = false;

                object lastPathItem = _PathItems[_PathItems.Count - 1];
                if (_TreeView.SelectedItem != lastPathItem)
                {
                    // If the sheet grid exists but has no sheet yet, the selected item's sheet is
                    // loaded first, so SelectContent has a grid with data to select in.
                    if (_DataSheetGrid != null && _DataSheetGrid.DataSheet == null && _TreeView.SelectedItem is BackboneDataItem)
                    {
                        SetSourceToGrid(_TreeView.SelectedItem as BackboneDataItem);
                    }
                    SelectContent(lastPathItem);
                }
            }
        }

        #endregion

        #region Private member handlers

        /// <summary>
        /// Handles the <see cref="TreeView.Loaded"/> event of
        /// the tree view.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data.</param>
        /// <remarks>
        ///     This event is invoked when the control has been loaded
        ///     and is ready for interaction.
        /// </remarks>
        private void _TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            //When the user selects a pointer in another part of the app,
            //this final call to ExpandTree will display the 'open' UI
            //which is different from the default UI, that the user
            //(typically) expects when switching tabs in this way, see
            //TTP #13876

            if (this._PathItems != null && this._PathItems.Count > 0)
            {
                // Raising the flag around the expansion keeps the reapplied selection from being
                // written back into SelectedPointer.
                _DataSelectionActive = true;
                _TreeNavigator.ExpandTree(this._PathItems);
                _DataSelectionActive = false;
            }
            
            _ActiveElement = DataPannelActiveElement.Tree;

            // Keyboard focus returns to the last selected tree item after a reload.
            if (_curSelectedTreeVItem != null) 
                _curSelectedTreeVItem.Focus();

            // Commands re-check CanExecute now that the tree is the active element.
            CommandManager.InvalidateRequerySuggested();
        }

        private void _TreeView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the path means a later reload does not expand it again, and a completion
            // arriving after unload sees an empty list.
            if (this._PathItems != null)
                this._PathItems.Clear();
        }

        private void _TreeView_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void _TreeView_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void _TreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The click gives the tree keyboard focus and is marked handled so ancestors do not
            // react to it.
            Keyboard.Focus(_TreeView);
            e.Handled = true;
        }

        private void _TreeView_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the <see cref="TreeView.SelectedItemChanged"/>
        /// event of the tree view.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void _TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The selection list is emptied on every tree selection change. Only user-driven
            // changes, made while _DataSelectionActive is false, refill it and update
            // SelectedPointer.
            _curentSelectionList.Clear();
            if (!_DataSelectionActive)
            {
                SetSelectedFromTreeView();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Copies the tree's selection into the list and into SelectedPointer, whose callback then
        /// updates SelectedString, the breadcrumb and SelectionChanged listeners. For a folder, the
        /// connection snapshots the folder and its children before the pointer changes. Finally any
        /// sheet edit is ended, its selection cleared and focus moved to the tree item.
        /// </summary>
        private void SetSelectedFromTreeView()
        {
            BackboneDataFolder newPPF = _TreeView.SelectedItem as BackboneDataFolder;

            if (newPPF != null)
            {
                _curentSelectionList.Add(newPPF);
                if (_Connection != null)
                {
                    _Connection.SnapShotServerFolderAndChildren(newPPF);
                }
                SelectedPointer = newPPF.Pointer;
            }

            else
            {
                BackboneDataItem di = (_TreeView.SelectedItem as BackboneDataItem);

                if (di != null)
                {
                    _curentSelectionList.Add(di);
                    SelectedPointer = di.Pointer;
                }
            }

            _ActiveElement = DataPannelActiveElement.Tree;

            ClearSelectedDataPipeItem(true);

        }

        /// <summary>
        /// Ends an active cell edit, empties the sheet's selected ranges and, when asked, moves
        /// keyboard focus to the selected tree item. Nothing happens while no sheet grid is loaded.
        /// </summary>
        private void ClearSelectedDataPipeItem(bool changeFocus)
        {
            if (_DataSheetGrid != null)
            {
                if (_DataSheetGrid.CurrentCell != null && _DataSheetGrid.CurrentCell.IsEditing)
                {
                    _DataSheetGrid.CurrentCell.Deactivate(false);
                }

                _DataSheetGrid.Model.SelectedRanges.Clear();
                if (changeFocus)
                {
                    // Focus is cleared first, so the tree item gets a fresh focus change even when
                    // focus was inside the grid.
                    Keyboard.ClearFocus();
                    Keyboard.Focus(_curSelectedTreeVItem);
                }
            }
        }


        /// <summary>
        /// Selects content that lies below the tree level. A metadata field switches to the
        /// metadata view and selects its entry; a new KeyValuePair matches because pairs compare by
        /// key and value. A cell moves the sheet's current cell with _DataSelectionActive raised. A
        /// range is selected only while the mouse is not over the sheet grid, so a selection the
        /// user is dragging there is not overwritten. Folders and items have no effect here.
        /// </summary>
        private void SelectContent(object lastItem)
        {
            MetaDataField metaField = lastItem as MetaDataField;
            if (metaField != null)
            {
                DetailPanelViewType = DetailPanelView.MetadataView;
                MetaDataListView.SelectedItem = new KeyValuePair<string, MetaDataField>(metaField.Name, metaField);
                return;
            }
            BackboneDataCell bdCell = lastItem as BackboneDataCell;
            if (bdCell != null)
            {
                _DataSelectionActive = true;
                SelectCell(_DataSheetGrid, bdCell);
                _DataSelectionActive = false;
                return;
            }
            BackboneDataSheetRange bdRange = lastItem as BackboneDataSheetRange;

            if (bdRange != null && _DataSheetGrid != null && !_DataSheetGrid.IsMouseOver)
            {
                SelectRange(_DataSheetGrid, bdRange);
                _DataSelectionActive = false;
            }
        }

        /// <summary>
        /// Example: start (2,3) and end (5,4) move the current cell to row 2, column 3 and select
        /// rows 2 to 5, columns 3 to 4. Returns false when the grid or the range is missing.
        /// </summary>
        private static bool SelectRange(MoxieDataSheetGrid shGrid, BackboneDataSheetRange range)
        {
            if (shGrid != null && range != null)
            {
                shGrid.CurrentCell.MoveTo(range.Start.Row, range.Start.Column);
                GridRangeInfo selRange = GridRangeInfo.Cells(range.Start.Row,
                    range.Start.Column, range.End.Row, range.End.Column);
                shGrid.Model.SelectedCells = selRange;
                shGrid.Focus();
                return true;
            }
            return false;
        }

        private static bool SelectCell(MoxieDataSheetGrid shGrid, BackboneDataCell cell)
        {
            // Returns false only when no sheet grid is loaded.
            if (shGrid != null)
            {
                GridCurrentCell currentCell = shGrid.CurrentCell;
                currentCell.MoveTo(cell.Location.Row, cell.Location.Column);
                // need to force the focus to switch, or current cell change will not be accompanied by a grid got focus
                shGrid.Focus();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Selecting a metadata entry writes that field's full path into SelectedString, so the
        /// breadcrumb shows it. SelectedIndex is -1 when the list is cleared, and that case is
        /// ignored.
        /// </summary>
        private void MetaDataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lvSender = sender as ListView;
            if (lvSender.SelectedIndex != -1)
            {
                KeyValuePair<string, MetaDataField> metaData = (KeyValuePair<string, MetaDataField>)lvSender.SelectedItem;
                SelectedString = ((DataPointer)((BackboneData)metaData.Value).Pointer).FullPath;
            }
        }


        /// <summary>
        /// Raised by the watcher set up in the constructor for the tree column width.
        /// </summary>
        private void MainGridColumnWidthChanged(object sender, EventArgs e)
        {
            Modified = true;
        }



        /// <summary>
        /// A double-click on a data item runs the Open command with no parameter; folders keep the
        /// default expand behaviour.
        /// </summary>
        private void TreeViewItemDoubleClick(object sender, RoutedEventArgs e)
        {
            var treeViewItem = sender as TreeViewItem;

            if (treeViewItem != null)
            {
                _ActiveElement = DataPannelActiveElement.Tree;

                var dataItem = treeViewItem.DataContext as BackboneDataItem;
                if (dataItem != null)
                {
                    ((ICommand)DataManagerCommands.Open).Execute(null);
                }
            }
        }
           



        /// <summary>
        /// Handles the <see cref="TreeViewItem.Expanded"/> event of
        /// a tree view item.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void TreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so it is marked handled at the end to keep ancestor items from
            // running this handler too.
            var treeViewItem = sender as TreeViewItem;

            if (treeViewItem != null)
            {
                // Folder has been expanded 

                if (!_loadingView)
                {
                    Modified = true;
                }

                // The first expansion after construction ends the loading phase. From then on each
                // expansion marks the view modified, since the expanded state is saved with the
                // view.
                _loadingView = false;
                _ActiveElement = DataPannelActiveElement.Tree;

                BackboneDataFolder folder = treeViewItem.DataContext as BackboneDataFolder;
                if (folder != null)
                {
                    if (_Connection != null)
                    {
                        // The folder and its children are snapshotted on the connection whenever
                        // the folder opens.
                        _Connection.SnapShotServerFolderAndChildren(folder);
                    }
                }

                if (treeViewItem.ItemsSource != null)
                {
                    var tviSourceView = CollectionViewSource.GetDefaultView(treeViewItem.ItemsSource) as ListCollectionView;
                    if (tviSourceView != null)
                    {
                        // Natural sorting and the visibility filter are installed on the child
                        // collection view unless both already exist, so they are set once per
                        // source. Natural order puts "File2" before "File10", and items rejected
                        // by IsItemVisible are hidden.
                        if (tviSourceView.CustomSort == null || tviSourceView.Filter == null)
                        {
                            tviSourceView.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                            tviSourceView.Filter = new Predicate<object>(BackboneDataPermissions.IsItemVisible);
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the <see cref="TreeViewItem.Selected"/> event of
        /// a tree view item.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void TreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // While a container from a restored view is set, it takes precedence over the sender.
            TreeViewItem currentItem = null;

            if (_curLoadTreeVItem != null)
            {
                currentItem = _curLoadTreeVItem;
            }
            else
            {
                currentItem = sender as TreeViewItem;
            }
            // Selected bubbles through ancestor items. Marking it handled keeps those ancestors
            // from running this handler and replacing the selection.
            e.Handled = true;
            _curentSelectionList.Clear();
            _ActiveElement = DataPannelActiveElement.Tree;

            if (currentItem != null)
            {
                // _curSelectedTreeVItem is the reference that rename, expand, collapse, focus and
                // the XML writer use.
                _curSelectedTreeVItem = currentItem;
                var selectedFolder = currentItem.DataContext as BackboneDataFolder;

                if (selectedFolder != null)
                {
                    //
                    // connection to parents Explorer folder moxieData 
                    //
                    OnParentFolderChanged(selectedFolder);

                    // A folder whose name equals the pending new-folder name enters edit mode
                    // once; clearing the name stops a later selection from doing it again.
                    if (_newFolderName == selectedFolder.Name)
                    {
                        Keyboard.Focus(currentItem); 
                        currentItem.SetValue(ReadOnlyTreeItemProperty, false);
                        _newFolderName = "";
                    }
                    

                    _curentSelectionList.Add(selectedFolder);

                    // The grid is rebound to the folder's child list and its metadata columns are
                    // rebuilt.
                    BindUserMetadataColumnsToGrid(currentItem.ItemsSource as DataList);
                }

                else if (currentItem.DataContext is BackboneDataItem)
                {
                    var item = currentItem.DataContext as BackboneDataItem;
                    OnParentFolderChanged(item.Parent);
                    _curentSelectionList.Add(item);
                }
            }
        }

        private void TreeViewItemLostFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void TreeViewItemGotFocus(object sender, RoutedEventArgs e)
        {
            _ActiveElement = DataPannelActiveElement.Tree;
            e.Handled = true;
        }

        /// <summary>
        /// Right-clicking selects and focuses the item first, so the context menu and its commands
        /// act on it.
        /// </summary>
        private void TreeViewItemRightSelected(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            _ActiveElement = DataPannelActiveElement.Tree;

            _curentSelectionList.Clear();

            if (item != null)
            {
                e.Handled = true;
                item.Focus();
                item.IsSelected = true;

            }
        }

        /// <summary>
        /// Handles the <see cref="TreeViewItem.Unselected"/> event of
        /// a tree view item.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void TreeViewItemUnSelected(object sender, RoutedEventArgs e)
        {
                // Whichever item is losing selection, the item last recorded as selected leaves
                // edit mode; a selection must have been recorded before this runs.
                _curSelectedTreeVItem.SetValue(ReadOnlyTreeItemProperty, true);
                _curentSelectionList.Clear();

                _ActiveElement = DataPannelActiveElement.Tree;
                e.Handled = true;
        }

        #region Drag

        /// <summary>
        /// Handles two kinds of drop payload. A file list from outside goes to the ImportItems
        /// command together with the target folder. Otherwise the internal clipboard format is
        /// placed on the clipboard, marked Copy or Cut from the drop effect, and the Paste command
        /// runs with the folder as parameter, so copy and move share the paste path. Any exception
        /// ends the drop without a message.
        /// </summary>
        private void DoTreeViewDrop(BackboneDataFolder folder, System.Windows.IDataObject data, DragDropEffects effects)
        {
            try
            {
                if (data != null)
                {
                    string[] files = data.GetData(DataFormats.FileDrop) as string[];
                    if (files != null && files.Count() > 0)
                    {
                        FileImportEventArgs args = new Daltemex.DataManager.FileImportEventArgs();
                        args.PathList = files.ToList();
                        args.TargetFolder = folder;
                        DataManagerCommands.ImportItems.Execute(args, this);
                    }
                    else
                    {
                        System.Windows.IDataObject iData = data;

                        BackboneDataClipboardFormat fileTransferItems = (BackboneDataClipboardFormat)iData.GetData(typeof(BackboneDataClipboardFormat));

                        if (fileTransferItems != null)
                        {
                            if (effects == DragDropEffects.Copy)
                            {
                                fileTransferItems.Mode = BackboneDataClipboardFormat.SelectionMode.Copy;
                            }
                            else
                            {
                                fileTransferItems.Mode = BackboneDataClipboardFormat.SelectionMode.Cut;
                            }

                            DataObject myDataObject = new DataObject();
                            myDataObject.SetData(fileTransferItems);

                            try
                            {
                                System.Windows.Clipboard.Clear();
                                // Passing false for copy means the data is not kept on the
                                // clipboard after the application exits.
                                System.Windows.Clipboard.SetDataObject(myDataObject, false);
                                ApplicationCommands.Paste.Execute(folder, this);

                            }
                            catch (Exception) { }

                        }
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Decides the effect for the folder under the cursor when the drag arrives. A drop is
        /// allowed only if the folder permits new items and the connection grants Write; it is then
        /// Move for drags from this panel's grid and Copy for outside drags. enterTime starts the
        /// hover delay used to expand the folder, and outside drags are also reported to the drop
        /// target helper.
        /// </summary>
        private void TreeViewItemDragEnter(object sender, DragEventArgs e)
        {

            var treeViewItem = sender as TreeViewItem;
            currentSelectionEffects = DragDropEffects.None;
            if (treeViewItem == null)
            {
                return;
            }

            // The item captures the mouse while the drag is over it; Drop and DragLeave release
            // the capture.
            treeViewItem.CaptureMouse();
            
            if (treeViewItem.DataContext is BackboneDataFolder)
            {
                _targetDropFolder = treeViewItem.DataContext as BackboneDataFolder;
                enterTime = DateTime.Now;
                if (BackboneDataPermissions.IsNewItemPermitted(_targetDropFolder) && Connection.HasAccess(_targetDropFolder.Pointer, AccessAttributes.Write))
                {
                    if (_IsDragInternal)
                    {
                        currentSelectionEffects = DragDropEffects.Move;
                    }
                    else
                    {
                        currentSelectionEffects = DragDropEffects.Copy;
                    }

                }
                else
                {
                    currentSelectionEffects = DragDropEffects.None;
                }
            }
            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.DragEnter(System.Windows.Application.Current.MainWindow, e.Data, e.GetPosition(this), currentSelectionEffects);

            }

            e.Handled = true;

        }
        /// <summary>
        /// Performs the drop on a folder after the same permission check as DragEnter. An internal
        /// drag copies only when the key state is exactly Ctrl, since the mouse button has been
        /// released, and moves otherwise; outside drags always copy. Targets that are not folders
        /// keep the effect None.
        /// </summary>
        private void TreeViewItemDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            var treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }

            treeViewItem.ReleaseMouseCapture();

            if (treeViewItem.DataContext is BackboneDataFolder)
            {
                _targetDropFolder = treeViewItem.DataContext as BackboneDataFolder;
                if (!treeViewItem.IsExpanded)
                {
                    // The target folder is opened so the dropped items become visible.
                    treeViewItem.IsExpanded = true;
                }

                if (BackboneDataPermissions.IsNewItemPermitted(_targetDropFolder) && Connection.HasAccess(_targetDropFolder.Pointer, AccessAttributes.Write))
                {
                    //Handle the Ctrl if the item is a intern file.
                    if (_IsDragInternal)
                    {
                        if (e.KeyStates == DragDropKeyStates.ControlKey)
                        {
                            e.Effects = DragDropEffects.Copy;

                        }
                        else
                        {
                            e.Effects = DragDropEffects.Move;

                        }
                    }
                    else
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                    DoTreeViewDrop(_targetDropFolder, e.Data, e.Effects);


                }
            }
            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.Drop(e.Data, e.GetPosition(this), e.Effects);

            }
            e.Handled = true;
        }


        /// <summary>
        /// Time the drag entered the current tree item; DragOver measures the hover against it.
        /// </summary>
        private DateTime enterTime;
        /// <summary>
        /// Repeats the effect choice while the cursor moves. Example: hovering over a collapsed
        /// folder for more than 400 milliseconds expands it. When DragEnter found the folder
        /// acceptable, an internal drag becomes Copy with Ctrl held together with either mouse
        /// button and Move otherwise; outside drags stay Copy. Internal drags are passed to
        /// OnDragOver to move the adorner.
        /// </summary>
        private void TreeViewItemDragOver(object sender, DragEventArgs e)
        {

            e.Effects = DragDropEffects.None;
            var treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }

            if (treeViewItem.DataContext is BackboneDataFolder)
            {
                _targetDropFolder = treeViewItem.DataContext as BackboneDataFolder;
                var dragTime = DateTime.Now - enterTime;
                if (!treeViewItem.IsExpanded && dragTime > TimeSpan.FromMilliseconds(400))
                {
                    treeViewItem.IsExpanded = true;
                }
                if (currentSelectionEffects != DragDropEffects.None)
                {
                    if (_IsDragInternal)
                    {
                        if (e.KeyStates == (DragDropKeyStates.LeftMouseButton | DragDropKeyStates.ControlKey) ||
                            e.KeyStates == (DragDropKeyStates.RightMouseButton | DragDropKeyStates.ControlKey))
                        {

                            currentSelectionEffects = DragDropEffects.Copy;
                        }
                        else
                        {
                            currentSelectionEffects = DragDropEffects.Move;
                        }
                    }
                    else
                    {
                        currentSelectionEffects = DragDropEffects.Copy;

                    }
                }

            }
            System.Windows.Point controlPosition = e.GetPosition(this);

            e.Effects = currentSelectionEffects;
            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.DragOver(controlPosition, e.Effects);
            }
            else
            {
                OnDragOver(e);
            }
            e.Handled = true;
        }



        /// <summary>
        /// Effect shared by the tree and grid drag handlers. DragEnter and PreviewDragEnter set it,
        /// DragOver refines it, and PreviewDragOver and PreviewDrop use it.
        /// </summary>
        private DragDropEffects currentSelectionEffects;



        /// <summary>
        /// Releases the capture taken in DragEnter and tells the helper that an outside drag has
        /// left.
        /// </summary>
        private void TreeViewItemDragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            var treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }
            
            treeViewItem.ReleaseMouseCapture();

            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.DragLeave();
            }
            e.Handled = true;
        }

        #region New Folder




        /// <summary>
        /// Name of a folder being created. Set by WaitForNewFolder, checked by TreeViewItemSelected
        /// and cleared once handled.
        /// </summary>
        public string _newFolderName;
        /// <summary>
        /// Container and data object of the new folder, kept for RenameTimer_Tick.
        /// </summary>
        private TreeViewItem _newFolderTreviewItem;
        /// <summary>
        /// Tree container last selected; set in TreeViewItemSelected and ExpandNodeToSheet.
        /// </summary>
        private TreeViewItem _curSelectedTreeVItem;
        private BackboneDataFolder _newFolderItem;

        /// <summary>
        /// We're waiting for the creation of the folder, rename as soon as it is completed.
        /// </summary>
        /// <param name="newFolderName"></param>
        internal void WaitForNewFolder(string newFolderName)
        {
            // Expands the selected item so containers for its children are generated. If the new
            // folder's container already exists, the rename has been started. Otherwise the
            // handler is removed and added again, so exactly one StatusChanged subscription waits
            // for generation.
            _newFolderName = newFolderName;
            _curSelectedTreeVItem.IsExpanded = true;
            if (IsNewFolderGenerated())
            {
                return;
            }
            _curSelectedTreeVItem.ItemContainerGenerator.StatusChanged -= new EventHandler(OnItemContainerGenerator_NewFolderGenerated);
            _curSelectedTreeVItem.ItemContainerGenerator.StatusChanged += new EventHandler(OnItemContainerGenerator_NewFolderGenerated);
        }

        /// <summary>
        /// Finds the child folder with the pending name, publishes it if it is still unpublished,
        /// then looks for its container. If the container exists, it is focused, selected and made
        /// editable, its Header is set to the folder, and a 200 millisecond timer opens the rename
        /// dialog. If not, the item is scrolled into view by index to generate it, and the lookup
        /// is tried once more. Returns false when no container appears.
        /// </summary>
        private bool IsNewFolderGenerated()
        {
            _newFolderItem = null;
            foreach (var child in _curSelectedTreeVItem.Items)
            {
                var newestFolder = child as BackboneDataFolder;
                if (newestFolder != null && newestFolder.Name.Equals(_newFolderName))
                {
                    _newFolderItem = newestFolder;
                    if (_newFolderItem.IsUnpublished)
                    {
                        //Publish the folder so that it can be found in the tree navigation
                        Connection.PublishFolder(_newFolderItem);
                    }
                    break;
                }
            }
            _curSelectedTreeVItem.UpdateLayout();
            _newFolderTreviewItem = (_curSelectedTreeVItem.ItemContainerGenerator.ContainerFromItem(_newFolderItem)) as TreeViewItem;
            if (_newFolderTreviewItem != null)
            {
                Keyboard.Focus(_newFolderTreviewItem);

                _newFolderTreviewItem.IsSelected = true;

                _newFolderTreviewItem.SetValue(ReadOnlyTreeItemProperty, false);

                _newFolderTreviewItem.Header = _newFolderItem;

                DispatcherTimer renameTimer = new DispatcherTimer();
                renameTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                renameTimer.Tick += RenameTimer_Tick;
                renameTimer.Start();
                return true;
            }
            else
            {
                var currentTVI = _curSelectedTreeVItem;
                if (currentTVI != null)
                {
                    int curIndex = currentTVI.Items.IndexOf(_newFolderItem);
                    // BringIntoView at the child's index makes a virtualized item's container
                    // exist, so ContainerFromItem can find it.
                    TreeNavigator.BringIntoView(currentTVI, curIndex);
                    _newFolderTreviewItem = (_curSelectedTreeVItem.ItemContainerGenerator.ContainerFromItem(_newFolderItem)) as TreeViewItem;
                    if (_newFolderTreviewItem != null)
                    {
                        _newFolderTreviewItem.Focus();
                        _newFolderTreviewItem.IsSelected = true;

                        DispatcherTimer renameTimer = new DispatcherTimer();
                        renameTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                        renameTimer.Tick += RenameTimer_Tick;
                        renameTimer.Start();
                        return true;

                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The timer fires once: it stops and unhooks itself on its first tick. A header showing
        /// the DisconnectedItem text is set back to the folder object before RenameCurrentItem
        /// opens the new-name dialog.
        /// </summary>
        private void RenameTimer_Tick(object sender, EventArgs e)
        {
            var timer  = sender as DispatcherTimer;
            if ( timer != null)
            {
                timer.Stop();
                timer.Tick -= RenameTimer_Tick;
                timer = null;

            }

            if (_newFolderTreviewItem != null)
            {
                if (_newFolderTreviewItem.Header.ToString().Equals(Properties.Resources.DisconnectedItem))
                {
                    _newFolderTreviewItem.Header = _newFolderItem;
                }
                RenameCurrentItem(_newFolderTreviewItem, false);
            }

        }

        /// <summary>
        /// Acts only when the generator reports ContainersGenerated, unsubscribing first so this
        /// runs once. The pending name is cleared whether or not the folder container was found.
        /// </summary>
        private void OnItemContainerGenerator_NewFolderGenerated(object sender, EventArgs e)
        {
            var treeViewItemGenerator = sender as ItemContainerGenerator;
            if (treeViewItemGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                treeViewItemGenerator.StatusChanged -= OnItemContainerGenerator_NewFolderGenerated;
                IsNewFolderGenerated();
                _newFolderName = "";
            }
        }

        #endregion
        
        /// <summary>
        /// Expands the selected item and then every descendant container that already exists, up to
        /// levels generations below it. Example: levels 2 expands generated children and their
        /// generated children. Children that are only now being expanded have no containers yet, so
        /// they are not descended into.
        /// </summary>
        internal void CurentTVIExpand(byte levels)
        {
            _curSelectedTreeVItem.IsExpanded = true;

            NodeBrowse(_curSelectedTreeVItem, levels, true);
        }
        
        /// <summary>
        /// Does nothing for a collapsed item. Otherwise it collapses the item and up to levels
        /// generations of generated descendants.
        /// </summary>
        internal void CurentTVICollapse(byte levels)
        {
            if (_curSelectedTreeVItem.IsExpanded)
            {
                _curSelectedTreeVItem.IsExpanded = false;

                NodeBrowse(_curSelectedTreeVItem, levels, false);
            }
        }

        /// <summary>
        /// Renames from the item's Header, which must hold a folder or a data item. For a non-root
        /// folder, rename true opens the rename dialog and false the new-name dialog, titled for
        /// workspaces when the parent is ||Data|Workspaces. When a non-duplicate name is accepted,
        /// listeners are told, SelectedString moves to the new path, and a timer later applies the
        /// name and reselects. The root folder has no parent and is not renamed.
        /// </summary>
        internal void RenameCurrentItem(TreeViewItem currentItem, bool rename)
        {
            BackboneDataFolder currentFolder = null;
            BackboneDataItem currentDataItem = null;
            try
            { currentFolder = currentItem.Header as BackboneDataFolder; }
            catch (Exception) { }

            if (currentFolder == null)
            {
                try
                {
                    currentDataItem = currentItem.Header as BackboneDataItem;
                }
                catch (Exception) { }
            }


            RenameDialog renameDialog = new RenameDialog(System.Windows.Application.Current.MainWindow);
            if (currentFolder != null && currentFolder.Parent != null)
            {
                BackboneDataFolder currentFolderParent = currentFolder.Parent;
                if (String.Compare(((DataPointer)currentFolderParent.Pointer).FullPath,
                    "||Data|Workspaces", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    renameDialog.Title = Properties.Resources.WorkspaceName;
                }
                bool? dialogResult = rename ?
                    renameDialog.RenameFolder(currentFolder.Name) :
                    renameDialog.NewName(currentFolder.Name);
                if (dialogResult.HasValue && dialogResult.Value &&
                    !DataUtil.IsDuplicateNewName(currentFolder, renameDialog.NameEdit))
                {
                    NotifyNameChanges(currentFolder, renameDialog.NameEdit);
                    string newfolder = ((DataPointer)currentFolder.Pointer).FullPath;
                    // The last segment after the final '|' is replaced. Example:
                    // "||Data|Projects|Old" renamed to "New" gives "||Data|Projects|New".
                    newfolder = newfolder.Substring(0, newfolder.LastIndexOf("|") + 1) + renameDialog.NameEdit;
                    SelectedString = newfolder;
                    selectHeader = currentFolder;
                    selectNewName = renameDialog.NameEdit;
                    StartSelectTimer();
                }
            }
            else if (currentDataItem != null)
            {
                // Data items always use the rename-file dialog.
                bool? dialogResult = renameDialog.RenameFile(((BackboneData)currentDataItem).Name);
                if (dialogResult.HasValue && dialogResult.Value &&
                    !DataUtil.IsDuplicateNewName(currentDataItem, renameDialog.NameEdit))
                {
                    NotifyNameChanges(currentDataItem, renameDialog.NameEdit);
                    // The selection moves to the item's existing path before its Name is changed
                    // locally.
                    SelectedString = ((DataPointer)((BackboneData)currentDataItem).Pointer).FullPath;
                    ((BackboneData)currentDataItem).Name = renameDialog.NameEdit;
                    selectHeader = currentDataItem;
                    selectNewName = ((BackboneData)currentDataItem).Name;
                    StartSelectTimer();
                }
            }
        }
        /// <summary>
        /// Starts a 200 millisecond timer that fires once; SelectTimer_Tick stops it on the first
        /// tick.
        /// </summary>
        private void StartSelectTimer()
        {
            DispatcherTimer selectTimer = new DispatcherTimer();
            selectTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            selectTimer.Tick += SelectTimer_Tick;
            selectTimer.Start();

        }
        /// <summary>
        /// selectNewName and selectHeader carry the accepted name and the renamed object from
        /// RenameCurrentItem to SelectTimer_Tick.
        /// </summary>
        private string selectNewName;
        private object selectHeader;
        /// <summary>
        /// After the delay, a renamed folder gets its new Name and becomes SelectedPointer. The
        /// path to the renamed folder or item is then resolved, Root is put first if missing, and
        /// the tree is expanded to it with _DataSelectionActive raised.
        /// </summary>
        private void SelectTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= SelectTimer_Tick;
                timer = null;

            }
            BackboneDataItem currentDataItem = selectHeader as BackboneDataItem;
            BackboneDataFolder currentFolder = selectHeader as BackboneDataFolder;
            if (currentFolder != null)
            {
                currentFolder.Name = selectNewName;
                SelectedPointer = currentFolder.Pointer;
            }

            IList ilist = currentDataItem != null ?
                DataPathHelper.FindPathItems(Connection, ((DataPointer)((BackboneData)currentDataItem).Pointer).FullPath)
                : DataPathHelper.FindPathItems(Connection, ((DataPointer)currentFolder.Pointer).FullPath);

            if (!ilist.Contains(Connection.Root))
            {
                ilist.Insert(0, Connection.Root);
            }

            _DataSelectionActive = true;
            _TreeNavigator.ExpandTree(ilist);
            _DataSelectionActive = false;
            
            
        }
        /// <summary>
        /// Renames the item in the slectedItem
        /// </summary>
        internal void CurentTVIRename()
        {
            // The item is made editable first, then the rename dialog opens for it.
            _curSelectedTreeVItem.SetValue(ReadOnlyTreeItemProperty, false);

            RenameCurrentItem(_curSelectedTreeVItem, true);
        }

        /// <summary>
        /// Depth-first: each generated child container gets the new expand state and is descended
        /// into with levels one lower, stopping at zero. Example: levels 1 touches only direct
        /// children.
        /// </summary>
        private void NodeBrowse(TreeViewItem startNode, int levels, bool newExpandStatus)
        {
            if (levels == 0) return;

            foreach (var item in startNode.Items)
            {
                    var trvItem = (startNode.ItemContainerGenerator.ContainerFromItem(item)) as TreeViewItem;
                    if (trvItem != null)
                    {
                        trvItem.IsExpanded = newExpandStatus;
                        NodeBrowse(trvItem, levels - 1, newExpandStatus);

                    }
                
            }

        }


        /// <summary>
        /// When the edit box appears, its whole text is selected and focused. The data context is
        /// copied to Tag so later handlers can still reach the item when DataContext is null.
        /// </summary>
        private void OnTxtBoxEditTVIName_Loaded(object sender, RoutedEventArgs e)
        {
            var txtBxEditNameTvi = (sender as TextBox);

            if (txtBxEditNameTvi != null)
            {
                txtBxEditNameTvi.TabIndex = 1;
                txtBxEditNameTvi.Select(0, txtBxEditNameTvi.Text.Length);
                Keyboard.Focus(txtBxEditNameTvi);
                txtBxEditNameTvi.Tag = txtBxEditNameTvi.DataContext;
            }
        }

        /// <summary>
        /// Escape restores the name from Tag and leaves edit mode. Tab and Return only move focus
        /// back to the tree item; that raises LostFocus, where the name is committed. Return first
        /// clears the text selection.
        /// </summary>
        private void OnTxtBoxEditTVIName_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtBxEditNameTvi = sender as TextBox;

            if (txtBxEditNameTvi != null)
            {
                switch (e.Key)
                {
                    case Key.Escape:
                        BackboneDataFolder escFolder = txtBxEditNameTvi.Tag as BackboneDataFolder;
                        if (escFolder != null)
                        {
                            txtBxEditNameTvi.Text = escFolder.Name;
                            _curSelectedTreeVItem.SetValue(ReadOnlyTreeItemProperty, true);
                            _curSelectedTreeVItem.Focus();
                            e.Handled = true;
                            break;
                        }
                        BackboneDataItem escItem = txtBxEditNameTvi.Tag as BackboneDataItem;
                        if (escItem != null)
                        {
                            txtBxEditNameTvi.Text = escItem.Name;
                            _curSelectedTreeVItem.SetValue(ReadOnlyTreeItemProperty, true);
                        }

                        e.Handled = true;
                        _curSelectedTreeVItem.Focus();
                        break;

                    case Key.Tab:
                        _curSelectedTreeVItem.Focus();
                        e.Handled = true;
                        break;

                    case Key.Return:
                        txtBxEditNameTvi.Select(0, 0);
                        _curSelectedTreeVItem.Focus();
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The trimmed name is checked through the dispatcher rather than inline. The focus change
        /// that caused LostFocus has then finished, so VerifyNameChanges sees where focus went.
        /// </summary>
        private void OnTxtBoxEditTVIName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBxEditNameTvi = sender as TextBox;

            if (txtBxEditNameTvi == null)
            {
                return;
            }
            object selectedItem;
            string newItemName = txtBxEditNameTvi.Text.Trim();

            if (txtBxEditNameTvi.DataContext == null)
            {
                selectedItem = txtBxEditNameTvi.Tag;
            }
            else
            {
                selectedItem = txtBxEditNameTvi.DataContext;
            }

            Dispatcher.BeginInvoke(
                DispatcherPriority.Send,
                new VerifyNameDelegate(VerifyNameChanges), selectedItem, _curSelectedTreeVItem, txtBxEditNameTvi, newItemName);

            e.Handled = true;
        }
        private delegate void VerifyNameDelegate(object selectedItem, TreeViewItem item, TextBox textBox, string newName);
        private delegate void Del();
        /// <summary>
        /// A non-duplicate name is reported, the item leaves edit mode, and SelectedString moves to
        /// the item's path. For a duplicate, listeners get an empty name, which NotifyNameChanges
        /// turns into the current name. If focus has moved elsewhere the item just leaves edit
        /// mode; otherwise it is selected again and the edit box refocused.
        /// </summary>
        private void VerifyNameChanges(object selectedItem, TreeViewItem item, TextBox textBox, string newItemName)
        {
            if (!DataUtil.IsDuplicateNewName(selectedItem, newItemName))
            {
                NotifyNameChanges(selectedItem, newItemName);
                item.SetValue(ReadOnlyTreeItemProperty, true);
                DataManagerCommands.NewFolder.CanExecute(null, null);
                if (selectedItem is BackboneDataFolder)
                {
                    SelectedString = ((DataPointer)((BackboneDataFolder)selectedItem).Pointer).FullPath;
                }
                if (selectedItem is BackboneDataItem)
                {
                    SelectedString = ((DataPointer)((BackboneData)((BackboneDataItem)selectedItem)).Pointer).FullPath;
                }

            }
            else
            {
                NotifyNameChanges(selectedItem, string.Empty);
                DataManagerCommands.NewFolder.CanExecute(null, null);
                if (Keyboard.FocusedElement != null &&
                    !Keyboard.FocusedElement.Equals(item))
                {
                    item.SetValue(ReadOnlyTreeItemProperty, true);
                }
                else
                    Dispatcher.BeginInvoke(DispatcherPriority.Send,
                        new Del(delegate { item.IsSelected = true; item.SetValue(ReadOnlyTreeItemProperty, false); item.Focus(); Keyboard.Focus(textBox); }));
            }
        }


        /// <summary>
        /// While the user types, removes every character in IllegalCharacters and every backslash
        /// and keeps the caret in place. Example: with the caret at 3 in "ab" followed by one
        /// illegal character, the text becomes "ab" and the caret is clamped to 2. Setting Text
        /// raises TextChanged again; that pass finds nothing to remove, so it stops.
        /// </summary>
        private void OnTxtBoxEditTVIName_TextChanged(object sender, TextChangedEventArgs e)
        {
            char[] badChars = BackboneDataPointer.IllegalCharacters;
            StringBuilder sb = new StringBuilder(100);
            bool found = false;
            TextBox txtBxEditNameTvi = sender as TextBox;
            if (txtBxEditNameTvi == null)
            {
                return;
            }
            int curPos = txtBxEditNameTvi.SelectionStart;
            string toParse = txtBxEditNameTvi.Text;
            char c;
            for (int i = 0; i < toParse.Length; i++)
            {
                c = toParse[i];
                if (badChars.Contains(c) || c == '\\')
                { found = true; }
                else
                { sb.Append(c); }
            }
            if (found)
            {
                txtBxEditNameTvi.Text = sb.ToString();
                txtBxEditNameTvi.SelectionStart = curPos <= (txtBxEditNameTvi.Text.Length) ? curPos : txtBxEditNameTvi.Text.Length;
            }
        }

        /// <summary>
        /// Raises DataFolderOrItemNameChanged when the new name differs case-sensitively under the
        /// current UI culture, or when the object is still unpublished, so a new folder is reported
        /// even under its default name. An empty new name is replaced by the current name, and
        /// OldName is the name before any change. Example: renaming "Data" to "data" is reported;
        /// "Data" to "Data" on a published folder is not.
        /// </summary>
        private void NotifyNameChanges(object selectedItem, string newName)
        {
            DataPanelDmEventArgs args;
            BackboneDataFolder selectedFolder = selectedItem as BackboneDataFolder;
            if (selectedFolder != null)
            {
                if (String.Compare(newName, selectedFolder.Name, ignoreCase: false, culture: CultureInfo.CurrentUICulture) != 0 || selectedFolder.IsUnpublished)
                {
                    args = new DataPanelDmEventArgs(selectedFolder);
                    if (string.IsNullOrEmpty(newName))
                    {
                        newName = selectedFolder.Name;
                    }
                    args.NewName = newName;
                    args.OldName = selectedFolder.Name;
                    OnDataFolderOrItemNameChanged(args);
                }
                return;
            }
            
            BackboneDataItem selectedItemData = selectedItem as BackboneDataItem;
            if (selectedItemData != null)
            {
                if (String.Compare(newName, selectedItemData.Name, ignoreCase: false, culture: CultureInfo.CurrentUICulture) != 0 || selectedItemData.IsUnpublished)
                {
                    args = new DataPanelDmEventArgs(selectedItemData);
                if (string.IsNullOrEmpty(newName))
                {
                    newName = selectedItemData.Name;
                }
                args.NewName = newName;
                args.OldName = selectedItemData.Name;
                OnDataFolderOrItemNameChanged(args);
            }
            }
        }

        #region not used
        // not used anymore i kept it here for future correction
        private void TurnEditOn(TreeViewItem _curitem)
        {
            ContentPresenter cp = FindVisualChild<ContentPresenter>(_curitem);
            if (cp != null)
            {
                DataTemplate dataTemplate = cp.ContentTemplate;
                TextBlock textb = (TextBlock)dataTemplate.FindName("label", cp);
                TextBox tb_editname = (TextBox)dataTemplate.FindName("TxtContent", cp);
                textb.Visibility = Visibility.Collapsed;
                tb_editname.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Depth-first search returning the first descendant of the given type. Each child is
        /// tested before its own subtree, and null is returned when none exists.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj)
             where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        #endregion
        #endregion
        #endregion


        #region Grid properties
        //--- Grid properties handler -----

        #region Split properties list view
        private void txtBoxEditNameListItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Ends editing on the list box item recorded by the last right-click.
            _curFirstListBoxItem.SetValue(ReadOnlyTreeItemProperty, true);
        }

        /// <summary>
        /// Records the item and prepares the shared context menu resource. If the current selection
        /// contains a folder, the first menu entry is disabled, otherwise it is enabled. The entry
        /// at index 3 is disabled whenever more than one object is selected, so the menu must have
        /// at least four entries.
        /// </summary>
        private void ListBoxItem_PrevRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            _curFirstListBoxItem = item;
            bool folderIn = false;
            foreach (ISupportsMetadata curItem in _curentSelectionList)
            {
                var cur = curItem as BackboneDataFolder;
                if (cur != null)
                {
                    folderIn = true;
                    var _cmListBox = item.FindResource("_DataItemMenuListBox") as ContextMenu;
                    if (_cmListBox == null) break;
                    (_cmListBox.Items[0] as MenuItem).IsEnabled = false;
                    item.ContextMenu = _cmListBox;
                    break;
                }
            }
            if (!folderIn)
            {
                ContextMenu _cmListBox = item.FindResource("_DataItemMenuListBox") as ContextMenu;
                if (_cmListBox != null)
                {
                    (_cmListBox.Items[0] as MenuItem).IsEnabled = true;
                    item.ContextMenu = _cmListBox;
                }
            }
            if (_curentSelectionList.Count > 1)
            {
                (item.ContextMenu.Items[3] as MenuItem).IsEnabled = false;
            }
            else
            { (item.ContextMenu.Items[3] as MenuItem).IsEnabled = true; }
        }


        private void DataListBoxMenu_Rename(object sender, RoutedEventArgs e)
        {
            _curFirstListBoxItem.SetValue(ReadOnlyTreeItemProperty, false);
        }

        /// <summary>
        /// Keeps the shared selection list in step with the list box by removing deselected objects
        /// and adding newly selected ones.
        /// </summary>
        private void DataListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.RemovedItems)
            {
                _curentSelectionList.Remove(item as ISupportsMetadata);
            }
            foreach (var item in e.AddedItems)
            {
                _curentSelectionList.Add(item as ISupportsMetadata);
            }
        }
        #endregion

        #region File Item Transfer support

        public void SetDataSourceForFileTransferGrid(ObservableCollection<FileItemTransferProgress> sourceList)
        {
            _FileItemTransferGrid.BindData(sourceList);
        }
        #endregion

        #region Grid support

        #region Events

        #region Grid Load
        /// <summary>
        /// A new grid instance loads whenever its template is applied. The previous instance's
        /// binding, view and context menu are cleared before _sg switches to the new one.
        /// </summary>
        private void StdGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            StandardGridControl sdGrid = sender as StandardGridControl;
            sdGrid.AutoGenerateColumns = false;
            if (sdGrid != null)
            {
                if (_sg != null)
                {
                    _sg.Binding = null;
                    _sg.View = null;
                    _sg.ContextMenu = null;
                }
                _sg = sdGrid;
            }
            else
            {
                throw new ArgumentNullException("StandardGrid Load Event ! sender parameter object is null " +
                    "or is not convertable to type: StandardGrid.StandardGridControl");
            }


            // When a folder is selected, the grid gets its context menu and the folder's child
            // list is bound with its metadata columns.
            var currentFolder = _TreeView.SelectedItem as BackboneDataFolder;
            if (currentFolder != null)
            {

                var _gridMenu = _sg.FindResource("_GridMenu") as ContextMenu;
                _sg.AddContextMenu(_gridMenu);

                BindUserMetadataColumnsToGrid(_curSelectedTreeVItem.ItemsSource as DataList);
            }


            List<string> nonRestrict = new List<string>();
            nonRestrict.Add("Name");
            // The user cannot remove the Name column; it takes the saved width, and changes to
            // column headers mark the view modified.
            _sg.NonRemovableColumns.Add("Name");
            _sg.Columns[0].Width = WidthColumn;

            _sg.GridColumHeadersModified += new EventHandler(_sg_GridColumHeadersModified);
        }

        void _sg_GridColumHeadersModified(object sender, EventArgs e)
        {
            Modified = true;
        }


        #region Bind User Defined Column

        /// <summary>
        /// Builds a text column for one user metadata field. A MultiBinding takes both the
        /// UserMetadata collection and UserMetadata[field].Value, and GetMetadataFieldValue
        /// receives the field name as its parameter; nulls and failed bindings show as empty. When
        /// metadata storage is unavailable it traces a warning and returns null, and callers skip
        /// the column.
        /// </summary>
        private DataGridTextColumn CreateNewDataBoundGridColumn(string metadataFieldName)
        {
            if (LocalServer.MetaDataStorage == null)
            {
                Trace.TraceWarning("Metadata column not added because metadata storage is not available");
                return null;
            }

            var col = new DataGridTextColumn();
            const string keyMetadata = "UserMetadata";

            col.Header = metadataFieldName;

            MultiBinding multi = new MultiBinding();
            multi.Mode = BindingMode.OneWay;
            multi.FallbackValue = string.Empty;
            multi.TargetNullValue = string.Empty;
            Binding b1 = new Binding(keyMetadata);
            b1.Mode = BindingMode.OneWay;
            (b1).FallbackValue = string.Empty;
            (b1).TargetNullValue = string.Empty;
            multi.Bindings.Add(b1);

            string bindingPath = string.Format("{0}[{1}].Value", keyMetadata, metadataFieldName);
            Binding b2 = new Binding(bindingPath);
            (b1).Mode = BindingMode.OneWay;
            (b2).FallbackValue = string.Empty;
            (b2).TargetNullValue = string.Empty;
            multi.Bindings.Add(b2);

            // The format follows the field's declared type. "N0" shows 12345 as 12,345 under
            // en-US, "R" writes a double in round-trip form, and "g" writes a TimeSpan in the
            // general short form, such as 1:02:03.
            var fieldFormat = MetadataFieldTypeFormat.GetFieldTypeFormat(metadataFieldName, LocalServer.MetaDataStorage);
            if (fieldFormat != null)
            {
                if (fieldFormat.FieldType == BackboneDataType.IntegerDataType)
                {
                    multi.StringFormat = "N0";
                }
                if (fieldFormat.FieldType == BackboneDataType.DoubleDataType)
                {
                    multi.StringFormat = "R";
                }
                if (fieldFormat.FieldType == BackboneDataType.TimeSpanDataType)
                {
                    multi.StringFormat = "g";
                }

            }

            multi.ConverterParameter = metadataFieldName;
            multi.Converter = new GetMetadataFieldValue();
            // Sorting keys on the bare field name, which StdGridControl_GridSorting passes to
            // BackboneMetadataComparer.
            col.SortMemberPath = metadataFieldName;

            col.Binding = multi;
            col.CanUserReorder = true;
            col.CanUserResize = true;
            col.CanUserSort = true;
            return col;
        }

        /// <summary>
        /// Adds columns for newly defined metadata fields while the grid is in use; nothing happens
        /// while the tree is active. Fields marked DeleteField are skipped, names are de-duplicated
        /// and sorted, and a name already used as a column header is not added again.
        /// </summary>
        public void BindNewUserMetadataColumnsToGrid(ObservableList<Daltemex.Controls.PropertyItem> fieldList)
        {
            if (_ActiveElement == DataPannelActiveElement.Tree) return;

            // The query is lazy, so each Contains check also sees columns added earlier in the
            // loop.
            var existingNames = from column in _sg.Columns
                                select column.Header;


            var names = from mfi in fieldList
                        where (mfi is MetadataFieldItem) && !(mfi as MetadataFieldItem).DeleteField
                        select ((MetadataFieldItem)(mfi)).Name;

            var sortedUniqueNames =
                (from s in new HashSet<string>(names) orderby s select s);

            foreach (string name in sortedUniqueNames)
            {
                if (!existingNames.Contains(name))
                {
                    DataGridTextColumn col = CreateNewDataBoundGridColumn(name);
                    if (col != null)
                    {
                        _sg.Columns.Add(col);
                    }
                }
            }

        }

        /// <summary>
        /// Rebinds the grid to a folder's child list and rebuilds its metadata columns. Every
        /// column after Name is removed, the source, visibility filter and natural sort are set,
        /// and the active record is cleared. If the list and the selected folder have content, each
        /// metadata key found on any child becomes one column, in sorted order. Example: children
        /// with keys {Author, Date} and {Date, Size} give Name, Author, Date, Size.
        /// </summary>
        void BindUserMetadataColumnsToGrid(DataList itemsSource)
        {
            
            if (itemsSource == null) return;


            if (_sg != null && _sg.Columns != null && itemsSource != null)
            {

                ResetUserMedataBoundColumns(_sg.Columns);
               
                _sg.Binding = itemsSource;
                _sg.Filter = new Predicate<object>(BackboneDataPermissions.IsItemVisible);
                if (_sg.View != null)
                    _sg.View.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                _sg.ActiveRecord = null;
            }

            if (itemsSource != null && itemsSource.Count == 0)
            {
                return;
            }

            var cFolder = _TreeView.SelectedItem as BackboneDataFolder;
            if (cFolder == null) 
                return;

            if (cFolder.Children.Count == 0 && cFolder.Items.Count == 0)
            {
                return;  //binding empty Folder dont need to complete this Binding
            }

            var names = from item in itemsSource.Cast<ISupportsMetadata>()
                        from mField in item.UserMetadata
                        select mField.Key;

            var sortedUniqueNames =
                (from s in new HashSet<string>(names) orderby s select s);

            ResetUserMedataBoundColumns(_sg.Columns);
            
            foreach (string name in sortedUniqueNames)
            {
                DataGridTextColumn col = CreateNewDataBoundGridColumn(name);
                if (col != null)
                {
                    _sg.Columns.Add(col);
                }
            }
        }


        #endregion
        #region GotFocus
        /// <summary>
        /// Switching from the tree to the grid rebuilds the shared list from the grid's current
        /// selection; later grid changes are tracked incrementally.
        /// </summary>
        private void StdGridControl_GridGotFocus(object sender, RoutedEventArgs e)
        {
            if (_ActiveElement != DataPannelActiveElement.Grid)
            {
                _curentSelectionList.Clear();
                foreach (var item in _sg.SelectedItems)
                {
                    _curentSelectionList.Add(item as ISupportsMetadata);
                }
            }

            _ActiveElement = DataPannelActiveElement.Grid;
        }
        #endregion

        /// <summary>
        /// Removes every column except the first, the Name column, working from the end backwards.
        /// </summary>
        private void ResetUserMedataBoundColumns(ObservableCollection<DataGridColumn> columns)
        {
            if (columns.Count == 1)
                return;
            while (columns.Count > 1)
            {
                columns.RemoveAt(columns.Count - 1);
            }
        }


        #region Scrolling
        /// <summary>
        /// Sort direction per property name, compared case-insensitively. Entries survive between
        /// clicks only while Shift is held, which gives multi-column sorting.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;

        /// <summary>
        /// Called internally when the grid is being sorted. Helps provide 
        /// an experience that is consistent with the Windows Explorer control.
        /// </summary>
        private void StdGridControl_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            // Clicking a header cycles through unsorted, ascending, descending, then ascending
            // again.
            _ActiveElement = DataPannelActiveElement.Grid;
            // mark that the event has been handled so that the grid itself 
            // does not try to sort the items - we'll do that as it's a custom sort
            e.Handled = true;

            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }

            string propName = e.Column.SortMemberPath;

            // If the user isn't holding onto shift (don't want to sort the selection) 
            // clear out previous stored sort directions as we should only track sort 
            // between columns when shift is held down.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                _sortDescriptions.Clear();
            }

            // get the item collection as a ListCollectionView so that the SortDescriptions property can be used
            ListCollectionView _Collection = _sg.View;

            // Metadata columns can carry a path like "UserMetadata[Author].Value"; the text
            // between the brackets, here "Author", becomes the dictionary key.
            if (propName.StartsWith("UserMetadata["))
            {
                propName = e.Column.SortMemberPath.Substring(e.Column.SortMemberPath.IndexOf('[') + 1,
                    e.Column.SortMemberPath.IndexOf(']') - e.Column.SortMemberPath.IndexOf('[') - 1);
            }
            object currentSelection;
            // set the sort direction of the column being clicked as the opposite of what it is now
            if (!e.Column.SortDirection.HasValue)
            {
                _sortDescriptions[propName] = ListSortDirection.Ascending;
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            else if (e.Column.SortDirection == ListSortDirection.Ascending)
            {
                _sortDescriptions[propName] = ListSortDirection.Descending;
            }
            else
            {
                _sortDescriptions[propName] = ListSortDirection.Ascending;
            }

            e.Column.SortDirection = _sortDescriptions[propName];
            // Name sorts in natural order on its own. Any other column sorts through the metadata
            // comparer with every stored direction, so Shift-clicked columns act as further keys.
            if (propName == "Name")
            {
                _Collection.CustomSort = new NaturalSortComparer(e.Column.SortDirection);
            }
            else
            {
                propName = e.Column.SortMemberPath;
                _Collection.CustomSort = new BackboneMetadataComparer(_sortDescriptions);
            }
            // The selected item is cleared and then restored, so the same item is selected again
            // in the re-sorted view.
            currentSelection = _sg.SelectedItem;
            _sg.SelectedItem = null;
            _sg.SelectedItem = currentSelection;
        }
        #endregion
        #region Selection
        /// <summary>
        /// Marks the grid active and keeps the shared list in step with added and removed rows.
        /// </summary>
        private void StdGridControl_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _ActiveElement = DataPannelActiveElement.Grid;
            foreach (var item in e.AddedItems)
            {
                _curentSelectionList.Add(item as ISupportsMetadata);    
            }
            foreach (var item in e.RemovedItems)
            {
                _curentSelectionList.Remove(item as ISupportsMetadata);
            }
        }
        #endregion

        #region Context Menu

        void treeMenu_AddProperties(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region ListView Mouse

        private void StdGridControl_GridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking in the grid moves keyboard focus to the detail area's content presenter.
            Keyboard.Focus(ContentPresenter);
        }

        #region TextView
        /// <summary>
        /// Gives the text viewer a Copy and Select All menu with localized headers; the application
        /// commands act on the text box.
        /// </summary>
        private void _TextViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var tv = sender as System.Windows.Controls.TextBox;

            ContextMenu cm = new ContextMenu();
            MenuItem mi = new MenuItem();
            
            mi.Header = Localized.GetCommonString(Localized.MoxieCommon.MoCmn_Format_HeaderCopy);
            mi.Command = ApplicationCommands.Copy;
            cm.Items.Add(mi);
            
            mi = new MenuItem();
            mi.Header = Localized.GetCommonString(Localized.MoxieCommon.MoCmn_Format_HeaderSelectAll);
            mi.Command = ApplicationCommands.SelectAll;
            cm.Items.Add(mi);
            tv.ContextMenu = cm;
            
        }
        
        #endregion

        #region XMLView
        private void _FlowDocXML_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept for ZoomXMLViewer.
            xmlViewer = sender as FlowDocumentScrollViewer;
        }
        #endregion
        #endregion
        /// <summary>
        /// Calls the grid's choose columns event to allow the user to select a set of columns for display
        /// </summary>
        public void ShowGridChooseColumnsDialog()
        {
            // Opens the grid's own column chooser.
            _sg.ChooseColumns();
        }
        #endregion
        #region PreviewRightButton



        private void StdGridControl_GridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-clicking the grid makes it the active element before the context menu opens.
            _ActiveElement = DataPannelActiveElement.Grid;
        }

        #endregion
        /// <summary>
        /// If any selected row is a data item of unknown file type, the Properties command runs
        /// instead of Open.
        /// </summary>
        private void StdGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_sg != null)
            {
                foreach (var item in _sg.SelectedItems)
                {
                    if (item is BackboneDataItem)
                    {
                        BackboneDataItem di = item as BackboneDataItem;
                        if (di.DataType == BackboneDataType.UnknownFileDataType)
                        {
                            DataManagerCommands.Properties.Execute(null, null);
                            return;
                        }
                    }
                }
            }
            DataManagerCommands.Open.Execute(null, null);
        }
        #endregion
        #region Keyboard
        private void StdGridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.FocusedElement is DataGridCell || Keyboard.FocusedElement is DataGrid)
            {
                if (e.Key == Key.Delete)
                {
                    return;
                }
                else if ((Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C))
                {
                    return;
                }
            }
        }

        private void StdGridControl_KeyDown(object sender, KeyEventArgs e)
        {
        }
        #endregion

        #region DataSheet loading and synchronisation
        /// <summary>
        /// Load the data sheet grid and its datasheet value when the tree view container is generated
        /// when an XML file has been previously loaded and selected pointer
        /// is set to the sheet data in the current tree view container.
        /// </summary>
        /// <param name="di">Dataitem holds the datasheet value</param>
        private void SetSourceToGrid(BackboneDataItem di)
        {
            // Loads a data item's sheet into the sheet grid; a null grid or item returns at once.
            // The scroll position remembered for this item is looked up first. It is applied after
            // the grid records the position of the sheet it is leaving. The grid is read-only when
            // the connection grants no Write access.
            if (_DataSheetGrid == null) return;
            if (di == null) return;
            SheetScrollPosition sheetScrollPostion = _SheetViewState.GetScrollPosition(di);

            // synchronize any changes made to sheet before opening a new one
            _DataSheetGrid.GetSheetScrollPosition();

            _DataSheetGrid.SetSheetScrollPosition(sheetScrollPostion);

            _DataSheetGrid.IsReadOnly = !Connection.HasAccess(di.Pointer, AccessAttributes.Write);

            ClearSelectedDataPipeItem(false);
            _DataSelectionActive = false;
            //
            //If BackboneDataItem is a BackboneDataSheet then check the backboneDataItem.backboneDatasheet reference 
            //to see if its null and if its null initialize a new BackboneDataSheet
            //
            if (di != null && di.DataType == BackboneDataType.DataSheetDataType && di.Value == null)
            {
                BackboneDataSheet newSheet = new BackboneDataSheet();
                di.Value = newSheet;
           
            }

            if (di != null && di.Value != null && di.Value is BackboneDataSheet)
            {
                _DataSheetGrid.DataSheet = di.Value as BackboneDataSheet;
            }
        }

        /// <summary>
        /// Each cell selection in the sheet grid sets SelectedString to the item path followed by
        /// the grid's selection string. The breadcrumb then shows the cell or range, and the path
        /// list ends in it.
        /// </summary>
        void OnSheetGridCellSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            BackboneDataItem di = _TreeView.SelectedItem as BackboneDataItem;
            Trace.TraceInformation(string.Format("OnSheetGridCellSelectionChanged dataItem {0}", di));
           
            if (di != null && _DataSheetGrid != null)
            {
                _DataSelectionActive = false;
                SelectedString =  ((DataPointer)((BackboneData)di).Pointer).FullPath + _DataSheetGrid.CurrentSelectionString;
            }
        }

        /// <summary>
        /// A sheet item arriving as data context loads its sheet. Anything else detaches the
        /// selection handler and drops the grid reference, so later selection code sees no sheet
        /// grid.
        /// </summary>
        void _DataSheetGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Trace.TraceInformation(string.Format("_DataSheetGrid_DataContextChanged;HashCode:{0}", sender.GetHashCode()));
           
            BackboneDataItem newDi = e.NewValue as BackboneDataItem;

            if (newDi != null && newDi.DataType == BackboneDataType.DataSheetDataType)
            {
                SetSourceToGrid(newDi);
            }
            else
            {
                if (_DataSheetGrid != null)
                {
                    _DataSheetGrid.Model.SelectionChanged -= new GridSelectionChangedEventHandler(OnSheetGridCellSelectionChanged);
                    ClearSelectedDataPipeItem(false);
                    _DataSheetGrid = null;
                }
            }

        }

        /// <summary>
        /// Unsubscribing with a newly created delegate works because delegate removal matches on
        /// target and method.
        /// </summary>
        void _DataSheetGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation(string.Format("_DataSheetGrid_Unloaded;HashCode:{0}", sender.GetHashCode()));

            MoxieDataSheetGrid shGrid = sender as MoxieDataSheetGrid;

            if (shGrid != null)
            {
                shGrid.Model.SelectionChanged -= new GridSelectionChangedEventHandler(OnSheetGridCellSelectionChanged);

            }
        }



        /// <summary>
        /// Tracks the newly loaded sheet grid, detaching from a different grid that was tracked
        /// before. When the tree's selection is a sheet item, its sheet is loaded and any cell or
        /// sheet named by SelectedString is selected, which restores the selection after a template
        /// switch. SheetLoadedEvent is raised last.
        /// </summary>
        private void _DataSheetGrid_Loaded(object sender, RoutedEventArgs e)
        {

            Trace.TraceInformation(string.Format("_DataSheetGrid_Loaded;HashCode:{0}", sender.GetHashCode()));

            if (!sender.Equals(_DataSheetGrid) && _DataSheetGrid != null)
            {
                _DataSheetGrid.Model.SelectionChanged -= new GridSelectionChangedEventHandler(OnSheetGridCellSelectionChanged);

            }

            _DataSheetGrid = sender as MoxieDataSheetGrid;
            _DataSheetGrid.Model.SelectionChanged += new GridSelectionChangedEventHandler(OnSheetGridCellSelectionChanged);

            BackboneDataItem di = _TreeView.SelectedItem as BackboneDataItem;
            if (di != null && di.DataType == BackboneDataType.DataSheetDataType)
            {
                SetSourceToGrid(di);

                if (!String.IsNullOrEmpty(SelectedString))
                {
                    BackboneDataPointer Pointer = Connection.ResolvePointer(SelectedString);
                    if (Pointer != null)
                        if (
                            Pointer.Type == PointerType.BackboneDataCell ||
                            Pointer.Type == PointerType.BackboneDataSheet)
                        {
                            BackboneData bdata = Connection[Pointer];
                            if (bdata != null)
                            {
                                SelectContent(bdata);
                            }
                        }
                }

            }
            OnSheetLoadedEvent();
        }
#endregion
        #region GRAB DRAG DROP

        // GRAB INTERNAL FILES

        Point _DragAndDropStartPoint;

        /// <summary>
        /// Records the drag start relative to the window for comparison with later positions in
        /// PreviewMouseMove, and makes the grid the active element.
        /// </summary>
        private void StdGridControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _DragAndDropStartPoint = e.GetPosition(null);
            _ActiveElement = DataPannelActiveElement.Grid;
        }

        /// <summary>
        /// Starts an internal drag of the selected rows, but only with the left button down, no
        /// drag running and no mouse capture. An unselected row under the cursor is selected first.
        /// Once a selected row is under the cursor and the pointer has moved beyond the system drag
        /// distance, the drag begins. Example: with a threshold of 4, a move from x=100 to x=106
        /// starts it. Errors end the attempt silently.
        /// </summary>
        private void StdGridControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed && !IsDragInternal && Mouse.Captured ==null)   
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        _IsLeftClickDrag = true;
                    }
                    DataGridRow gridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

                    //Auto select the row under the cursor to avoid DND lag.
                    if (gridRow != null && !gridRow.IsSelected)
                    {
                        gridRow.IsSelected = true;
                    }
                    else if (gridRow != null && gridRow.IsSelected && !_IsRightClickSelectionMode)
                    {
                        _LeftMouseButtonIsDown = true;

                        Point ddsp = e.GetPosition(null);

                        if (Math.Abs(ddsp.X - _DragAndDropStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(ddsp.Y - _DragAndDropStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // The dragged objects travel in Cut mode; DoTreeViewDrop switches them
                            // to Copy when the drop effect is Copy.
                            BackboneDataClipboardFormat fileTransferItems = new BackboneDataClipboardFormat(_sg.SelectedItems.Cast<ISupportsMetadata>().ToList());
                            fileTransferItems.Mode = BackboneDataClipboardFormat.SelectionMode.Cut;

                            DataObject myDataObject = new DataObject();
                            myDataObject.SetData(fileTransferItems);

                            try { System.Windows.Clipboard.Clear(); }
                            catch (Exception) { }

                            SetupAdornerContent();

                              fixselect = false;
                              GiveFeedbackEventHandler feedback = new GiveFeedbackEventHandler(DragSource_GiveFeedback);

                              _sg.GiveFeedback += feedback;
                              // DoDragDrop blocks until the drop completes or is cancelled;
                              // afterwards the adorner is removed and the feedback handler
                              // detached.
                              System.Windows.DragDropEffects effect = DragDrop.DoDragDrop(_sg, myDataObject, DragDropEffects.Copy | DragDropEffects.Move);
                              InternalDnDFinished(false);
                              _sg.GiveFeedback -= feedback;
                        }
                    }
                }
            }
            catch (Exception) { }
         }

        /// <summary>
        /// Warm the internal OnDragDrop.
        /// </summary>
        private void SetupAdornerContent()
        {

            // Composes the drag image. The adorner is placed first, then up to seven entries, each
            // 5 right and 10 down from the previous one, so the third sits at (15, 30). Data items
            // with thumbnails use the thumbnail at its own size, bound so an image arriving later
            // replaces it. Others fall back to a 32 by 32 tree icon, and a count badge appears
            // when more than one item is selected.
            InternalDnDStarted();

            // The adorner content must be a Grid whose first child is a Border wrapping an Image
            // and whose third child is a TextBlock.
            _ImageDnDThumbComposit = ((_DragAndDropAdornerContent as Grid).Children[0] as Border).Child as Image;

            DrawingGroup dg = new DrawingGroup();
            _DrawingImageDndImageSource = new DrawingImage(dg);
            _ImageDnDThumbComposit.Height = 99;

            dg.Opacity = 0.8;
            dg.Open();

            Binding drawingBinding = new Binding();
            drawingBinding.Source = dg;
            BindingOperations.SetBinding(_DrawingImageDndImageSource, DrawingImage.DrawingProperty, drawingBinding);

            Binding imageSourceBinding = new Binding();
            imageSourceBinding.Source = _DrawingImageDndImageSource;
            BindingOperations.SetBinding(_ImageDnDThumbComposit, Image.SourceProperty, imageSourceBinding);

            int x = 0;
            int y = 0;
            int top = 0;

            foreach (var item in _sg.SelectedItems)
            {
                // The counter rises only for drawn entries, so items without any image do not
                // count toward the limit.
                if (top > 6)
                {
                    break;
                }

                if (item is BackboneDataItem)
                {
                    var objs = new[] { item, Connection };

                    var _itemImages = new GetThumbnail();
                    ThumbnailWrapper thumbWrapper = _itemImages.Convert(objs, null, null, null) as ThumbnailWrapper;

                    if (thumbWrapper != null && thumbWrapper.Thumbnail != null)
                    {

                        x += 5;
                        y += 10;

                        ImageDrawing im = new ImageDrawing(thumbWrapper.Thumbnail, new Rect(x, y, thumbWrapper.Thumbnail.Width, thumbWrapper.Thumbnail.Height));

                        Binding ib = new Binding();
                        ib.Source = thumbWrapper;
                        ib.Path = new System.Windows.PropertyPath("Thumbnail");

                        System.Windows.Data.BindingOperations.SetBinding(im, ImageDrawing.ImageSourceProperty, ib);

                        im.Changed += im_Changed;

                        dg.Children.Add(im);

                        top += 1;
                        continue;
                    }
                }

                if (item is BackboneDataItem || item is BackboneDataFolder)
                {
                    var _tvImageSource = new GetTreeViewItemImageConverter();
                    BitmapImage tvsImageSource = _tvImageSource.Convert(item, null, null, null) as BitmapImage;
                    if (tvsImageSource != null)
                    {
                        x += 5;
                        y += 10;
                        ImageDrawing im = new ImageDrawing(tvsImageSource, new Rect(x, y, 32, 32));
                        dg.Children.Add(im);

                        top += 1;
                    }
                }
            }

            var t = (_DragAndDropAdornerContent as Grid).Children[2] as TextBlock;
            if (t != null)
            {
                if (_sg.SelectedItems.Count > 1)
                {
                    t.Visibility = Visibility.Visible;
                    t.Text = _sg.SelectedItems.Count.ToString();
                }
                else
                {
                    t.Visibility = Visibility.Collapsed;
                }
            }


        }

        /// <summary>
        /// When a bound thumbnail changes, for example when its image arrives later, the drawing is
        /// swapped for one sized to the new image at the same offset. Unhooking first keeps the
        /// replacement from triggering this handler again.
        /// </summary>
        void im_Changed(object sender, EventArgs e)
        {
            var im = sender as ImageDrawing;
            im.Changed -= im_Changed;
            var imNew = new ImageDrawing(im.ImageSource,
                new Rect(im.Rect.X, im.Rect.Y, im.ImageSource.Width, im.ImageSource.Height));
            
            var dg = _DrawingImageDndImageSource.Drawing as DrawingGroup;
            dg.Children.Remove(im);
            dg.Children.Add(imNew);
            
        }

        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The arrow cursor replaces the system drag cursors, while the adorner shows the
            // effect.
            e.UseDefaultCursors = false;
            Mouse.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }
        /// <summary>
        /// Tries to find a parent of a given item, that meets the condition specified
        /// by the passed in function.
        /// </summary>
        /// <typeparam name="T">The type of the element to be found.
        /// </typeparam>
        /// <param name="element">The item to be checked.</param>
        /// <returns>The first parent item that meets the
        /// condition, or null if no matching parent self is found</returns>
        static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            // The starting element itself counts, so a row clicked directly is returned as is.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Follows only the first visual child at each level until a ScrollViewer appears.
        /// </summary>
        private static ScrollViewer GetChildScrollPanel(DependencyObject child)
        {
            var parent = VisualTreeHelper.GetChild(child, 0);
            if (parent == null)
                return null;
            var panel = parent as ScrollViewer;
            if (panel != null)
                return panel;

            return GetChildScrollPanel(parent);
        }
        private static ScrollViewer GetParentScrollPanel(DependencyObject child)
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;
            var panel = parent as ScrollViewer;
            if (panel != null)
                return panel;

            return GetParentScrollPanel(parent);
        }

        /// <summary>
        /// Scrolls the tree automatically when a drag enters items near its edges with only the
        /// left button down. Within 5 pixels of the top it scrolls up by 19; within 100 pixels of
        /// the bottom it scrolls down by 19. Example: with a tree height of 600, Y=550 is 50 from
        /// the bottom, so the tree scrolls down.
        /// </summary>
        private void _TreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.KeyStates == DragDropKeyStates.LeftMouseButton)
            {
                if (sviewer == null)
                    sviewer = GetParentScrollPanel(_TreeView);
                if (sviewer == null)
                    sviewer = GetChildScrollPanel(_TreeView);
                var position = e.GetPosition(_TreeView);
                if (position.Y < 5)
                {
                    sviewer.ScrollToVerticalOffset(sviewer.VerticalOffset - 19);

                }
                if (Math.Abs(_TreeView.RenderSize.Height - position.Y) < 100)
                {
                    sviewer.ScrollToVerticalOffset(sviewer.VerticalOffset + 19);
                }
            }

        }

        /// <summary>
        /// Marks the drag as internal and places the adorner on this panel's adorner layer, at the
        /// drag start point minus the adorner's adjustment offsets.
        /// </summary>
        private void InternalDnDStarted()
        {

            InternalDnDScope = this;
            IsDragInternal = true;
            _DnDOverlayElement = new DragDropAdorner(InternalDnDScope, _DragAndDropAdornerContent);
            AdornerLayer adornerLayer =
                 AdornerLayer.GetAdornerLayer(InternalDnDScope);
            adornerLayer.Add(_DnDOverlayElement);
            _DnDOverlayElement.LeftOffset = _DragAndDropStartPoint.X - DragDropAdorner.AdjustmentOffsetX ;
            _DnDOverlayElement.TopOffset = _DragAndDropStartPoint.Y - DragDropAdorner.AdjustmentOffsetY ;
            _dragHasLeftScope = false;
        }

        /// <summary>
        /// Moves the adorner with the cursor. It shows a blue Move or Copy label, or a red
        /// not-allowed icon for None; combined and other effects leave the previous label in place.
        /// </summary>
        private void UpdateDnDAdornerPosition(DragEventArgs args)
        {
            System.Windows.Point p = args.GetPosition(InternalDnDScope);

            if (_DnDOverlayElement != null)
            {
                _DnDOverlayElement.LeftOffset = p.X - DragDropAdorner.AdjustmentOffsetX ;
                _DnDOverlayElement.TopOffset = p.Y - DragDropAdorner.AdjustmentOffsetY ;

                switch (args.Effects)
                {
                    case DragDropEffects.Scroll:
                        break;
                    case DragDropEffects.All:
                        break;
                    case DragDropEffects.Copy | DragDropEffects.Move:
                        break;
                    case DragDropEffects.Link:
                        break;
                    case DragDropEffects.Move:
                        _TextDndCurrentEffect.Foreground = Brushes.Blue;
                        _TextDndCurrentEffect.Text = Properties.Resources.DragNDropMoveLbl;
                        _ImageDndCurrentEffect.Source = DataManagerImages.DragNDropMove16;
                        _TextDndCurrentEffect.Visibility = Visibility.Visible;
                        _TextDndCurrentEffect.Background = Brushes.WhiteSmoke;

                        break;
                    case DragDropEffects.Copy:
                        _TextDndCurrentEffect.Foreground = Brushes.Blue;
                        _TextDndCurrentEffect.Text = Properties.Resources.DragNDropCopyLbl;
                        _ImageDndCurrentEffect.Source = DataManagerImages.DragNDropCopy16;
                        _TextDndCurrentEffect.Visibility = Visibility.Visible;
                        _TextDndCurrentEffect.Background = Brushes.WhiteSmoke;
                        break;

                    case DragDropEffects.None:
                        _TextDndCurrentEffect.Text = "";
                        _ImageDndCurrentEffect.Source = DataManagerImages.DragNDropNotAllowed16;
                        _TextDndCurrentEffect.Foreground = Brushes.Red;
                        _TextDndCurrentEffect.Visibility = Visibility.Visible;
                        _TextDndCurrentEffect.Background = Brushes.Transparent;
                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Removes the adorner if the drag was internal, ignoring failures, and always clears the
        /// internal flag.
        /// </summary>
        private void InternalDnDFinished(bool cancelled)
        {
            if (_IsDragInternal)
            {
                try
                {
                    AdornerLayer.GetAdornerLayer(
                        InternalDnDScope).Remove(_DnDOverlayElement);
                }
                catch (Exception)
                { }
                _DnDOverlayElement = null;
            }
            IsDragInternal = false;

        }

        /// <summary>
        /// Outside drags entering the panel body are reported to the helper; internal drags get no
        /// such report.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.DragEnter(System.Windows.Application.Current.MainWindow, e.Data, e.GetPosition(this), e.Effects);
            }

        }

        /// <summary>
        /// Internal drags anywhere on the panel just move the adorner. Outside drags over parts
        /// without their own handler are refused.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (_IsDragInternal)
            {
                UpdateDnDAdornerPosition(e);
                base.OnDragOver(e);
            }
            else
            {
                e.Effects = DragDropEffects.None;
                MoxieDragDropLib.DropTargetHelper.DragOver(e.GetPosition(this), e.Effects);
            }
            e.Handled = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.DragLeave();


            }
            e.Handled = true;

            base.OnDragLeave(e);
        }


        /// <summary>
        /// An outside drop on the panel body reports Copy to the helper only when the tree's
        /// selected folder accepts new items and the connection grants Write; otherwise it reports
        /// None.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            _targetDropFolder = _TreeView.SelectedItem as BackboneDataFolder;

            if( _targetDropFolder != null && BackboneDataPermissions.IsNewItemPermitted(_targetDropFolder) && Connection.HasAccess(_targetDropFolder.Pointer, AccessAttributes.Write) && !_IsDragInternal)
            {
                e.Effects = DragDropEffects.Copy;
            }

            if (!_IsDragInternal)
            {
                MoxieDragDropLib.DropTargetHelper.Drop(e.Data, e.GetPosition(this), e.Effects);
            }
            e.Handled = true;
            base.OnDrop(e);
         }

        /// <summary>
        /// Drops on the grid go into the folder selected in the tree, after the same permission
        /// check.
        /// </summary>
        private void StdGridControl_PreviewDrop(object sender, DragEventArgs e)
        {
            var cFolder = _TreeView.SelectedItem as BackboneDataFolder;
            if (cFolder == null)
            {
                return;
            }

            if (BackboneDataPermissions.IsNewItemPermitted(cFolder) && Connection.HasAccess(cFolder.Pointer, AccessAttributes.Write))
            {
                currentSelectionEffects = DragDropEffects.Copy;
                MoxieDragDropLib.DropTargetHelper.Drop(e.Data, e.GetPosition(this), currentSelectionEffects);
                DoTreeViewDrop(cFolder, e.Data, currentSelectionEffects);
            }
        }

        /// <summary>
        /// An internal drag over the grid is refused, but the adorner still follows the cursor.
        /// Outside drags use the effect PreviewDragEnter chose.
        /// </summary>
        private void StdGridControl_PreviewDragOver(object sender, DragEventArgs e)
        {
            var cFolder = _TreeView.SelectedItem as BackboneDataFolder;
            if (cFolder == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (!_IsDragInternal)
            {
                e.Effects = currentSelectionEffects;

                MoxieDragDropLib.DropTargetHelper.DragOver(e.GetPosition(this), e.Effects);


            }
            else
            {
                e.Effects = DragDropEffects.None;
                OnDragOver(e);
            }
            
            e.Handled = true;
        }

        /// <summary>
        /// On entering the grid, internal drags are refused and shown with an arrow cursor. Outside
        /// drags get Copy only when the folder permits new items and the connection grants Write
        /// access.
        /// </summary>
        private void StdGridControl_PreviewDragEnter(object sender, DragEventArgs e)
        {
            var cFolder = _TreeView.SelectedItem as BackboneDataFolder;
            if (cFolder == null)
            {
                return;
            }

            if (_IsDragInternal)
            {
                e.Effects = DragDropEffects.None;
                Mouse.SetCursor(Cursors.Arrow);
                e.Handled = true;
            }
            else
            {
                if (BackboneDataPermissions.IsNewItemPermitted(cFolder) && Connection.HasAccess(cFolder.Pointer, AccessAttributes.Write))
                {
                    currentSelectionEffects = DragDropEffects.Copy;
                }
                else
                {
                    currentSelectionEffects = DragDropEffects.None;
                }
            }
        }

        private void StdGridControl_PreviewDragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// The drag drops as soon as the key state is neither the starting button alone nor that
        /// button with Ctrl, which happens when the button is released. Escape cancels. Example:
        /// once the button of a left-button drag is released, KeyStates holds no buttons and the
        /// drag drops.
        /// </summary>
        private void StdGridControl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            bool leftRight = false;
            e.Action = DragAction.Continue;
            if (_IsLeftClickDrag)
            {
                leftRight = e.KeyStates != (DragDropKeyStates.LeftMouseButton | DragDropKeyStates.ControlKey) &&
                    e.KeyStates != DragDropKeyStates.LeftMouseButton;
            }
            else
            {
                leftRight = e.KeyStates != (DragDropKeyStates.RightMouseButton | DragDropKeyStates.ControlKey) &&
                    e.KeyStates != DragDropKeyStates.RightMouseButton;
            }

            if (e.EscapePressed)
            {

                e.Action = DragAction.Cancel;
            }
            else if (leftRight)
            {
                e.Action = DragAction.Drop;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Set when a mouse-down on a row inside a multi-selection is swallowed so the whole
        /// selection can be dragged. If mouse-up follows without a drag, the selection collapses to
        /// that row.
        /// </summary>
        bool fixselect = false;
        private void StdGridControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StandardGridControl dataGrid = sender as StandardGridControl;
            DataGridRow gridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

            // A Ctrl-click on a selected row deselects it here; Shift-click is left to the grid.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (gridRow != null && gridRow.IsSelected)
                {
                    gridRow.IsSelected = !gridRow.IsSelected;
                    e.Handled = true;
                }
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                return;
            }


            _DragAndDropStartPoint = e.GetPosition(null);
            if (dataGrid != null && dataGrid.SelectedItems.Count > 1 && gridRow != null && gridRow.IsSelected
                && !fixselect && e.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
                fixselect = true;
                return;
            }


            fixselect = false;


        }

        /// <summary>
        /// Every mouse-up clears the internal drag flag. A swallowed click collapses the selection
        /// to the clicked row. A single data item selection updates SelectedGridPointer and raises
        /// GridSelectionChanged.
        /// </summary>
        private void StdGridControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            StandardGridControl dataGrid = sender as StandardGridControl;
            DataGridRow gridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

            IsDragInternal = false;

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                return;
            }

            if (dataGrid != null && dataGrid.SelectedItems.Count > 1 && fixselect)
            {
                fixselect = false;
                dataGrid.SelectedItems.Clear();
                if (gridRow != null)
                {
                    gridRow.IsSelected = true;
                }
            }
            
            else
            if (dataGrid != null && dataGrid.SelectedItems.Count == 1)
            {
                BackboneDataItem data = dataGrid.SelectedItems[0] as BackboneDataItem;
                if (data != null)
                {
                    SelectedGridPointer = data.Pointer;
                    OnGridSelectionChanged();
                }
            }
            

        }

        #region External drag drop handling
        private BackboneDataFolder _targetDropFolder;
        #endregion


        #endregion
        #region Shortcut
        /// <summary>
        /// Ctrl+A anywhere in the panel selects all grid rows and makes the grid active; the key is
        /// not marked handled.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_sg != null && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                _ActiveElement = DataPannelActiveElement.Grid;
                _sg.SelectAll();
            }
        }

        #endregion
        #endregion
        #endregion
        #region Private members

        /// <summary>
        /// Replaced at each drag start; im_Changed reads its Drawing.
        /// </summary>
        DrawingImage _DrawingImageDndImageSource = new DrawingImage();

        /// <summary>
        /// Replaced by each StandardGridControl that loads from the template.
        /// </summary>
        StandardGridControl _sg = new StandardGridControl();


        /// <summary>
        /// Remembers a sheet scroll position per data item for SetSourceToGrid.
        /// </summary>
        SheetViewState _SheetViewState = new SheetViewState();

        /// <summary>
        /// Shared selection list returned by CurentSelectionList; tree, grid and list handlers all
        /// change it.
        /// </summary>
        List<ISupportsMetadata> _curentSelectionList = new List<ISupportsMetadata>();

            #endregion

        /// <summary>
        /// Opens a modeless related-items dialog for the sheet's current cell or range. The path is
        /// the item's pointer text followed by the grid's selection string, and the lookup starts
        /// after the dialog is shown.
        /// </summary>
        void _DataSheetGrid_ViewReferences(object sender, RoutedEventArgs e)
        {
            string path = ((BackboneData)(_DataSheetGrid.DataContext as BackboneDataItem)).Pointer + _DataSheetGrid.CurrentSelectionString;
            ItemReferenceModel model = new ItemReferenceModel(Connection);
            ItemReferenceViewModel viewModel = new ItemReferenceViewModel(_ModuleRef, model);
            RelatedItemsDialog referenceDialog = new RelatedItemsDialog(viewModel, true, true);
            referenceDialog.Owner = Application.Current.MainWindow;
            referenceDialog.Show();
            referenceDialog.Owner = null;
            viewModel.LookupItem(path, true);
        }

    }




}
