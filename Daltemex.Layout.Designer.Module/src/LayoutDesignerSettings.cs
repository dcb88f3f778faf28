using System.ComponentModel;
using System.Windows.Media;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;


namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Represents the user settings for the Layout Designer.
    /// </summary>
    public sealed class LayoutDesignerSettings
    {
        #region Data Members

        /// <summary>
        /// The default width for new layouts.
        /// </summary>
        const int DFLT_DSP_WIDTH = 1920;

        /// <summary>
        /// The default height for new layouts.
        /// </summary>
        const int DFLT_DSP_HEIGHT = 1080;

        /// <summary>
        /// The default autosave interval.
        /// </summary>
        const int DFLT_AUTOSAVE_INTERVAL = 10;

        /// <summary>
        /// The default value for whether autosave is enabled, or not.
        /// </summary>
        const bool DFLT_IS_AUTOSAVE_ENABLED = true;

        /// <summary>
        /// The default value for whether to show and display the grid, or not.
        /// </summary>
        const bool DFLT_IS_SHOWGRID_ON = false;

        /// <summary>
        /// The default value for whether to show the rulers, or not.
        /// </summary>
        const bool DFLT_IS_SHOWRULERS_ON = false;

        /// <summary>
        /// The default value for showing or hiding the subdivision gridlines.
        /// </summary>
        const bool DFLT_IS_SHOWSUBDIVISIONS_ON = false;

        /// <summary>
        /// The default value for enabling/disabling snapping to the grid.
        /// </summary>
        const bool DFLT_IS_ENABLESNAPTOGRID_ON = false;

        /// <summary>
        /// The default value for gridline spacing.
        /// </summary>
        const int DFLT_GRIDLINESPACING = 100;

        /// <summary>
        /// The default sort order.
        /// </summary>
        const ZoneSortOrder DFLT_SORT_ORDER = ZoneSortOrder.Layer;
        /// <summary>
        /// Store key for the swatch collection. Unlike the other settings, it is read directly in
        /// Load rather than through LoadSetting.
        /// </summary>
        const string ColorIdentifier = "Colors";

        int _LayoutWidth = DFLT_DSP_WIDTH;
        int _LayoutHeight = DFLT_DSP_HEIGHT;
        bool _IsAutoSaveEnabled = DFLT_IS_AUTOSAVE_ENABLED;
        int _AutoSaveInterval = DFLT_AUTOSAVE_INTERVAL;
        ColorCollection _ColorSwatches = new ColorCollection();
        ZoneSortOrder _DesignerSortOrder = DFLT_SORT_ORDER;
        /// <summary>
        /// This default has no DFLT_ constant; it applies whenever the store has no "Timeline Sort
        /// Direction" item.
        /// </summary>
        ListSortDirection _DesignerSortDirection = ListSortDirection.Descending;

        bool _PreviewFullScreen = true;
        /// <summary>
        /// Preview size starts at 1920 x 1080 independently of DFLT_DSP_WIDTH and DFLT_DSP_HEIGHT;
        /// changing one pair does not change the other.
        /// </summary>
        double _PreviewWidth = 1920;
        double _PreviewHeight = 1080;

        bool _AutoRefreshTimelineListSorting = true;
        
        bool _ShowGrid = DFLT_IS_SHOWGRID_ON;
        /// <summary>
        /// Opaque default grid colour (alpha 255). Load falls back to alpha 215 instead when the
        /// stored colour is empty, so first-run and reset colours differ.
        /// </summary>
        Brush _GridColorBrush = new SolidColorBrush(Color.FromArgb(255, 215, 215, 215));
        int _GridLineSpacing = DFLT_GRIDLINESPACING;
        Daltemex.Data.LocalBackboneServer _LocalBackboneServer;

        bool _ShowSubdivisions = DFLT_IS_SHOWSUBDIVISIONS_ON;
        bool _EnableSnapToGrid = DFLT_IS_ENABLESNAPTOGRID_ON;
        bool _ShowRulers = DFLT_IS_SHOWRULERS_ON;
        /// <summary>
        /// GuideColorBrush is neither saved nor loaded, so it always starts at this value.
        /// </summary>
        Brush _GuideColorBrush = new SolidColorBrush(Color.FromArgb(255, 102, 255, 255));

        /// <summary>
        /// It starts at the enum's zero value until Load reads "Media Set Duration".
        /// </summary>
        MediaSetDuration _MediaSetDuration;
        double _PreviewLeft;
        double _PreviewTop;
        /// <summary>
        /// _ShowConsole has no property and is never saved or loaded here.
        /// </summary>
        bool _ShowConsole;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new LayoutDesignerSettings.
        /// </summary>
        /// <param name="server">The backbone server to load settings from.</param>
        public LayoutDesignerSettings(Daltemex.Data.LocalBackboneServer server)
        {
            // Nothing is read until Load is called; until then every setting holds its default.
            _LocalBackboneServer = server;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Width of layout.
        /// </summary>
        public int LayoutWidth
        {
            get { return _LayoutWidth; }
            set { _LayoutWidth = value; }
        }

        /// <summary>
        /// Height of layout.
        /// </summary>
        public int LayoutHeight
        {
            get { return _LayoutHeight; }
            set { _LayoutHeight = value; }
        }

        /// <summary>
        /// Whether Autosave is enabled or not.
        /// </summary>
        public bool IsAutoSaveEnabled
        {
            get { return _IsAutoSaveEnabled; }
            set { _IsAutoSaveEnabled = value; }
        }

        /// <summary>
        /// The AutoSave Interval.
        /// </summary>
        public int AutoSaveInterval
        {
            get { return _AutoSaveInterval; }
            set { _AutoSaveInterval = value; }
        }

        /// <summary>
        /// The ColorCollection to use for ColorPickers.
        /// </summary>
        public ColorCollection ColorSwatches
        {
            get { return _ColorSwatches; }
            set { _ColorSwatches = value; }
        }
        
        /// <summary>
        /// The sort order.
        /// </summary>
        /// <remarks>Valid values are described in the <see cref="ZoneSortOrder"/> enumeration.</remarks>
        public ZoneSortOrder DesignerSortOrder
        {
            get { return _DesignerSortOrder; }
            set { _DesignerSortOrder = value; }
        }

        /// <summary>
        /// The sort direction.
        /// </summary>
        /// <remarks>Valid values are described in the <see cref="System.ComponentModel.ListSortDirection"/> enumeration.</remarks>
        public ListSortDirection DesignerSortDirection
        {
            get { return _DesignerSortDirection; }
            set { _DesignerSortDirection = value; }
        }

        /// <summary>
        /// The duration of a MediaSet.
        /// </summary>
        public MediaSetDuration MediaSetDuration
        {
            get { return _MediaSetDuration; }
            set { _MediaSetDuration = value; }
        }

        /// <summary>
        /// The fullscreen property of the preview dialog.
        /// </summary>
        public bool PreviewFullScreen
        {
            get { return _PreviewFullScreen; }
            set { _PreviewFullScreen = value; }
        }

        /// <summary>
        /// The left property of the preview dialog.
        /// </summary>
        public double PreviewLeft
        {
            get { return _PreviewLeft; }
            set { _PreviewLeft = value; }
        }

        /// <summary>
        /// The top property of the preview dialog.
        /// </summary>
        public double PreviewTop
        {
            get { return _PreviewTop; }
            set { _PreviewTop = value; }
        }

        /// <summary>
        /// The width of the preview dialog.
        /// </summary>
        public double PreviewWidth
        {
            get { return _PreviewWidth; }
            set { _PreviewWidth = value; }
        }

        /// <summary>
        /// The height of the preview dialog.
        /// </summary>
        public double PreviewHeight
        {
            get { return _PreviewHeight; }
            set { _PreviewHeight = value; }
        }

        /// <summary>
        /// Whether to automatically refresh when emptying or removing a zone from the timeline.  
        /// This causes the zone sorting list to refresh with an animation instead of just disappearing.
        /// </summary>
        public bool AutoRefreshTimelineListSorting
        {
            get { return _AutoRefreshTimelineListSorting; }
            set { _AutoRefreshTimelineListSorting = value; }
        }

        /// <summary>
        /// Whether to show the designer canvas grid or not.
        /// </summary>
        public bool ShowGrid
        {
            get { return _ShowGrid; }
            set { _ShowGrid = value; }
        }

        /// <summary>
        /// The color of the grid when ShowGrid == true.
        /// </summary>
        public Brush GridColorBrush
        {
            get { return _GridColorBrush; }
            set { _GridColorBrush = value; }
        }

        /// <summary>
        /// Space between gridlines displayed (odd values produce odd results).
        /// </summary>
        public int GridLineSpacing
        {
            get { return _GridLineSpacing; }
            set { _GridLineSpacing = value; }
        }

        /// <summary>
        /// Whether to show grid subdivisions or not.
        /// </summary>
        public bool ShowSubdivisions
        {
            get { return _ShowSubdivisions; }
            set { _ShowSubdivisions = value; }
        }

        /// <summary>
        /// Whether snapping to the grid is enabled or not.
        /// </summary>
        public bool EnableSnapToGrid
        {
            get { return _EnableSnapToGrid; }
            set { _EnableSnapToGrid = value; }
        }

        /// <summary>
        /// Whether to show the rulers in the layout designer or not.
        /// </summary>
        public bool ShowRulers
        {
            get { return _ShowRulers; }
            set { _ShowRulers = value; }
        }

        /// <summary>
        /// The color of the zone guides.
        /// </summary>
        public Brush GuideColorBrush
        {
            get { return _GuideColorBrush; }
            set { _GuideColorBrush = value; }
        }
        #endregion

        #region Behaviors

        /// <summary>
        /// Save settings using local Backbone Server.
        /// </summary>
        public void Save()
        {
            // Save Layout Settings.
            SaveSetting("Default Width", _LayoutWidth);
            // Each enum is stored as its int value. Renumbering ZoneSortOrder, ListSortDirection
            // or MediaSetDuration members changes what older stores load as.
            SaveSetting("Default Height", _LayoutHeight);
            SaveSetting("AutoSave Enabled", _IsAutoSaveEnabled);
            SaveSetting("AutoSave Interval", _AutoSaveInterval);
            int sortOrder = (int)_DesignerSortOrder;
            SaveSetting("Timeline Sort", sortOrder);
            int sortDirection = (int)_DesignerSortDirection;
            SaveSetting("Timeline Sort Direction", sortDirection);
            int duration = (int)_MediaSetDuration;
            SaveSetting("Media Set Duration", duration);
            // Swatches are stored as the string from ColorCollection.Save, and Load parses it back
            // with ColorCollection.LoadXML.
            SaveSetting(ColorIdentifier, _ColorSwatches.Save());

            SaveSetting("Preview Top", _PreviewTop);
            SaveSetting("Preview Left", _PreviewLeft);
            SaveSetting("Preview Width", _PreviewWidth);
            SaveSetting("Preview Height", _PreviewHeight);
            SaveSetting("Preview Fullscreen", _PreviewFullScreen);
            SaveSetting("AutoRefreshTimelineListSorting", _AutoRefreshTimelineListSorting);

            SaveSetting("ShowGrid", _ShowGrid);
            // The brush is stored through ToString; Load parses that text back with
            // BrushConverter, so only brush types that round-trip through text survive.
            SaveSetting("GridColorBrush", _GridColorBrush.ToString());
            SaveSetting("GridLineSpacing", _GridLineSpacing);
            SaveSetting("ShowSubdivisions", _ShowSubdivisions);
            SaveSetting("EnableSnapToGrid", _EnableSnapToGrid);
            SaveSetting("ShowRulers", _ShowRulers);
        }

        /// <summary>
        /// Load settings from local Backbone Server.
        /// </summary>
        public void Load()
        {
            // Load Layout Settings.
            LoadSetting("Default Width", ref _LayoutWidth);
            LoadSetting("Default Height", ref _LayoutHeight);
            LoadSetting("AutoSave Enabled", ref _IsAutoSaveEnabled);
            LoadSetting("AutoSave Interval", ref _AutoSaveInterval);
            // The current value is passed in so that, when the key is missing, the default is both
            // kept and written to the store.
            int sortOrder = (int)_DesignerSortOrder;
            LoadSetting("Timeline Sort", ref sortOrder);
            _DesignerSortOrder = (ZoneSortOrder)sortOrder;
            int sortDirection = (int)_DesignerSortDirection;
            LoadSetting("Timeline Sort Direction", ref sortDirection);
            _DesignerSortDirection = (ListSortDirection)sortDirection;
            // The cast back to MediaSetDuration is not range-checked; any stored int becomes the
            // enum value.
            int duration = (int)_MediaSetDuration;
            LoadSetting("Media Set Duration", ref duration);
            _MediaSetDuration = (MediaSetDuration)duration;
            // Unlike LoadSetting, a missing swatch item is not added to the store here; the
            // current collection stays in place.
            BackboneDataItem color = _LocalBackboneServer.Private.FindItem(ColorIdentifier);
            if (color != null) 
                _ColorSwatches = ColorCollection.LoadXML(color.Value as string);

            LoadSetting("Preview Top", ref _PreviewTop);
            LoadSetting("Preview Left", ref _PreviewLeft);
            LoadSetting("Preview Width", ref _PreviewWidth);
            LoadSetting("Preview Height", ref _PreviewHeight);
            LoadSetting("Preview Fullscreen", ref _PreviewFullScreen);
            LoadSetting("AutoRefreshTimelineListSorting", ref _AutoRefreshTimelineListSorting);

            LoadSetting("ShowGrid", ref _ShowGrid);
            LoadSetting("GridLineSpacing", ref _GridLineSpacing);
            // An empty string passed as the default means a missing key is stored as empty, and on
            // the next load that empty value selects the fallback brush below.
            string gridColor= string.Empty;
            LoadSetting("GridColorBrush", ref gridColor);
            if (string.IsNullOrEmpty(gridColor))
                _GridColorBrush = new SolidColorBrush(Color.FromArgb(215, 215, 215, 215));
            else
                _GridColorBrush = new BrushConverter().ConvertFromString(gridColor) as SolidColorBrush;
            LoadSetting("ShowSubdivisions", ref _ShowSubdivisions);
            LoadSetting("EnableSnapToGrid", ref _EnableSnapToGrid);
            LoadSetting("ShowRulers", ref _ShowRulers);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Every LoadSetting overload follows one rule: a missing key is created with the passed-in
        /// value, so the default persists on first load. A present key overwrites the value with an
        /// unchecked cast, which throws InvalidCastException if the stored type differs.
        /// </summary>
        private void LoadSetting(string name, ref double value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                // AddItem is called on the server with the Private store; lookups use
                // Private.FindItem, so both must refer to the same store.
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.DoubleDataType));
            }
            else
            {
                value = (double) item.Value;
            }
        }

        private void LoadSetting(string name, ref int value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.IntegerDataType));
            }
            else
            {
                // Int settings also accept a stored double, truncated toward zero (e.g. 99.7 loads
                // as 99).
                if(item.DataType == BackboneDataType.DoubleDataType)
                    value = (int)(double)item.Value;
                else
                    value = (int) item.Value;
            }
        }

        private void LoadSetting(string name, ref bool value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.BooleanDataType));
            }
            else
            {
                value = (bool) item.Value;
            }
        }

        private void LoadSetting(string name, ref string value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                // The string item is created without an explicit data type, unlike the typed
                // overloads.
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value));
            }
            else
            {
                // ToString converts any stored type to text; a null Value throws
                // NullReferenceException here.
                value = item.Value.ToString();
            }
        }

        /// <summary>
        /// Every SaveSetting overload creates the key when it is missing, and otherwise replaces
        /// the value in place without changing the item's recorded DataType.
        /// </summary>
        private void SaveSetting(string name, double value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.DoubleDataType));
            }
            else
            {
                item.Value = value;
            }
        }

        private void SaveSetting(string name, int value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.IntegerDataType));
            }
            else
            {
                item.Value = value;
            }
        }

        private void SaveSetting(string name, bool value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value, BackboneDataType.BooleanDataType));
            }
            else
            {
                item.Value = value;
            }
        }

        private void SaveSetting(string name, string value)
        {
            BackboneDataItem item = _LocalBackboneServer.Private.FindItem(name);
            if (item == null)
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private, new BackboneDataItem(name, value));
            }
            else
            {
                item.Value = value;
            }
        }
        #endregion
    }
}
