/*
 * Shows a player's spreadsheet data in a read-only grid and highlights the cells that the player's
 * assigned item refers to. InitializeSheetDataViewer stores the player and connection, hooks the
 * player's local-sheet events and resolves the assigned item; once that pointer is valid, a
 * PreviewReferenceResolver collects data-pipe references, which are sorted and split into
 * DataReference rows. Local sheet snapshots arrive through player events, are decrypted and parsed
 * into twenty fixed slots. When both references and sheet data exist, a short timer selects the
 * first reference. Selecting a reference routes to a local or global sheet and highlights its
 * cell, range or lookup match, with the player's sheet, row and column offsets applied.
 */
using Daltemex.BackboneShared;
using Daltemex.Controls.BreadcrumbBar;
using Daltemex.Data;
using Daltemex.Moxie.Serialization;
using Daltemex.Presentation;
using Daltemex.Presentation.Common.Controls.Resources;
using Daltemex.Presentation.Common.Controls.VideoManager;
using Daltemex.Presentation.Zones.Resources;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Common;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Interaction logic for SheetDataViewer.xaml
    /// </summary>
    public partial class SheetDataViewer : UserControl, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Folder markers matched as substrings by IsGlobalSheet and IsLocalSheet; a path counts as
        /// global or local if the marker appears anywhere in it.
        /// </summary>
        private const string GlobalFolder = "|Sources|DataPipe|";
        private const string LocalFolder = "|Sources|Local|";
        /// <summary>
        /// Prefix for workspace sheet names, which GetWorskpaceSheetNameFromSheetIndex formats as
        /// "Sheet 1" to "Sheet 3".
        /// </summary>
        private const string SheetNamePrefix = "Sheet";
        #endregion Constants

        #region Fields

        /// <summary>
        /// Backing dependency property for SelectedString. It defaults to empty, and coercion turns
        /// null or non-string values into empty, so readers never see null.
        /// </summary>
        public static readonly DependencyProperty SelectedStringProperty =
            DependencyProperty.Register(
              "SelectedString",
              typeof(string),
              typeof(SheetDataViewer),
              new UIPropertyMetadata(string.Empty,
                 new PropertyChangedCallback(SelectedStringPropertyChanged),
                 new CoerceValueCallback(CoerceSelectedStringProperty)));

        /// <summary>
        /// Sorted reference strings from the last resolver run; they are rebuilt on every
        /// completion.
        /// </summary>
        private List<string> _dataPipeReferences = new List<string>();
        /// <summary>
        /// Stays true until the grid raises Loaded; until then ClearSelectedDataPipeItem does
        /// nothing, because no grid exists to clear.
        /// </summary>
        private bool _isLoading = true;
        private int _columnOffset;
        /// <summary>
        /// Set around programmatic cell moves so that DataGrid_SelectionChanged ignores the
        /// selection change they cause and does not overwrite SelectedString.
        /// </summary>
        private bool _dataSelectionActive;
        /// <summary>
        /// Set when the initial-selection timer is armed, so that later sheet updates do not start
        /// another timer; the resolver completion resets it.
        /// </summary>
        private bool _initialSelectionWasCompleted = false;
        private bool _sheetDataArrived = false;
        /// <summary>
        /// Sheet, row and column offsets copied from the player in InitializeResolver; each
        /// defaults to 0 when no player is set.
        /// </summary>
        private int _rowOffset;
        private int _sheetOffet;
        private PlayerFolder _player;
        private PreviewReferenceResolver _previewResolver;
        private DataReference _selectedReference;

        private BackboneConnection _connection;
        private MoxieDataSheetGrid _dataSheetGrid;

        public bool AllowMultiselect { get; set; }

        /// <summary>
        /// These three static strings are joined in the order _adata2, _edata1, _sdata3 to form the
        /// key passed to DecryptSecure for local sheet values.
        /// </summary>
        private static string _adata2 = "KEY_PART_1_PLACEHOLDER";
        private static string _edata1 = "KEY_PART_2_PLACEHOLDER";
        private static string _sdata3 = "KEY_PART_3_PLACEHOLDER";

        private string _selectedLocalSheetName;

        /// <summary>
        /// Parallel slots: _sheetNames[i] names the sheet stored in _sheets[i]. Both hold exactly
        /// 20 entries from construction on, and UpdateSheetCollection overwrites slots rather than
        /// adding.
        /// </summary>
        private List<string> _sheetNames = new List<string>(20);
        private BackboneDataSheet[] _sheets = new BackboneDataSheet[20];

        #endregion Fields

        #region Constructors

        /// <summary>
        /// InitializeComponent runs before DataContext is set and before the default sheets are
        /// created. DataReferences stays null until InitializePlayerLocalDataView runs, so
        /// reference handling needs one of the initialize methods first.
        /// </summary>
        public SheetDataViewer() : base()
        {
            AllowMultiselect = true;
            this.InitializeComponent();
            DataContext = this;
            InitializeDefaultTwentyLocalSheets();
        }

        #endregion Constructors

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        private event EventHandler _selectionChanged;

        /// <summary>
        /// Public wrapper over the private _selectionChanged delegate; OnSelectionChanged raises it
        /// with EventArgs.Empty.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { _selectionChanged += value; }
            remove { _selectionChanged -= value; }
        }

        #endregion Events

        #region Properties

        public bool AllowDataPipeOffsets { get; set; }

        public ObservableCollection<DataReference> DataReferences { get; private set; }

        /// <summary>
        /// Empty when no player is attached; DisplayPlayerInfo raises the change notification for
        /// it.
        /// </summary>
        public string LocalDataSource
        {
            get
            {
                if (_player != null)
                {
                    return _player.LocalDataSource;
                }
                return string.Empty;
            }
        }

        public string LookupRangePointerValue { get; set; }

        public string OffsetSettingString { get; set; }

        public List<string> References { get; set; }

        public string SelectedString
        {
            get { return (string)GetValue(SelectedStringProperty); }
            set { SetValue(SelectedStringProperty, value); }
        }

        public List<string> SheetNames
        {
            get
            {
                return _sheetNames;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Removes this viewer's two handlers from a player that is no longer shown.
        /// InitializeSheetDataViewer does not unhook a previous player itself, so callers switching
        /// players use this; a null player is ignored.
        /// </summary>
        public void DeselectLastPlayer(PlayerFolder oldPlayer)
        {
            if (oldPlayer != null)
            {
                oldPlayer.LocalSheetsDataChanged -= Player_LocalSheetsSnapshotDataChanged;
                oldPlayer.ReloadLocalSheetsData -= Player_ReloadLocalSheetsData;
            }
        }

        /// <summary>
        /// Resets all per-player state. A fresh ObservableCollection replaces the bound one, which
        /// is why DataReferences is announced through PropertyChanged afterwards.
        /// </summary>
        public void InitializePlayerLocalDataView()
        {
            AllowMultiselect = true;
            _initialSelectionWasCompleted = false;
            _sheetDataArrived = false;
            HasColumnOffsets = false;
            HasRowOffsets = false;
            HasDatapipeReferences = false;
            HasSheetOffsets = false;
            _dataPipeReferences = new List<string>();
            DataReferences = new ObservableCollection<DataReference>();
            _selectedLocalSheetName = string.Empty;
            NotifyPropertyChanged("DataReferences");
        }

        /// <summary>
        /// Order matters: state is reset first, then the connection and player are stored, because
        /// InitializeResolver reads both. Removing each handler before adding it keeps a repeated
        /// call for the same player from subscribing twice.
        /// </summary>
        public void InitializeSheetDataViewer(PlayerFolder player, BackboneConnection connection, string assignedItem)
        {
            InitializePlayerLocalDataView();
            _connection = connection;
            this._player = player;
            player.LocalSheetsDataChanged -= Player_LocalSheetsSnapshotDataChanged;
            player.LocalSheetsDataChanged += Player_LocalSheetsSnapshotDataChanged;
            player.ReloadLocalSheetsData -= Player_ReloadLocalSheetsData;
            player.ReloadLocalSheetsData += Player_ReloadLocalSheetsData;
            InitializeResolver(assignedItem);
        }

        /// <summary>
        /// Returns the cell text with the stored offsets added where the pointer's dynamic offset
        /// kind asks for them. Text without '^' is returned unchanged. For example, a RowOffset
        /// pointer on row 5 with _rowOffset 2 yields the CellLocation text for row 7 in the same
        /// column.
        /// </summary>
        private string ApplyOffsetsToCell(string cell)
        {
            if (!cell.Contains("^"))
            {
                return cell;
            }
            // A sheet-index prefix ending in "]^" is cut off, so only the cell part is parsed for
            // row and column.
            if (cell.Contains("]^"))
            {
                cell = cell.Substring(cell.IndexOf("]^") + 2);
            }
            DynamicPointerOffsets dynamicPointerOffsets = LayoutZoneHelper.GetDynamicOffsets(cell);
            // Carets are stripped before parsing; when no offset kind applies, this stripped text
            // is the result.
            string cellText = cell.Replace("^", "");
            int row = TelvidorCellItem.GetRowFromString(cellText);
            int column = TelvidorCellItem.GetColumnFromString(cellText);
            switch (dynamicPointerOffsets)
            {
                case DynamicPointerOffsets.RowOffset:
                    row += _rowOffset;
                    return new CellLocation(row, column).ToString();
                case DynamicPointerOffsets.ColumnOffset:
                    column += _columnOffset;
                    return new CellLocation(row, column).ToString();
                case DynamicPointerOffsets.RowAndColumnOffset:
                    row += _rowOffset;
                    column += _columnOffset;
                    return new CellLocation(row, column).ToString();
                default:
                    return cellText;
            }
        }

        /// <summary>
        /// Builds the sheet path with the sheet offset applied when CellRange carries a sheet index
        /// ending in "]^"; otherwise it returns Path unchanged. The text from position 2 up to the
        /// first ']' is parsed as the index.
        /// </summary>
        private string ApplySheetOffset(DataReference refItem)
        {
            if (!refItem.CellRange.Contains("]^"))
            {
                return refItem.Path;
            }
            string indexText = refItem.CellRange.Substring(2, refItem.CellRange.IndexOf("]") - 2);
            int sheetIndex = 1;
            if (int.TryParse(indexText, out sheetIndex))
            {
                int unshiftedIndex = sheetIndex;
                sheetIndex = unshiftedIndex + _sheetOffet;
                // Shifted indexes above 19 fall back to the unshifted one. For example, index 5
                // with offset 3 gives 8, but index 18 with offset 3 gives 21, so 18 is kept.
                if (sheetIndex > 19)
                {
                    sheetIndex = unshiftedIndex;
                }
                string sheetName = GetSheetName(refItem.Path, sheetIndex);
                // Keeps everything up to and including the last '|' and appends the mapped sheet
                // name, replacing the last path segment.
                string folderPath = refItem.Path.Substring(0, refItem.Path.LastIndexOf("|") + 1);
                return string.Format("{0}{1}", folderPath, sheetName);
            }
            return refItem.Path;
        }

        /// <summary>
        /// Appends one DataReference per string without clearing, so callers clear DataReferences
        /// first, as InitializeResolver does.
        /// </summary>
        private void BuildReferencesList(List<string> dataPipeReferences)
        {
            foreach (string item in dataPipeReferences)
            {
                DataReference dataReference = null;
                if (!item.Contains("<Lookup"))
                {
                    // Plain references split at the last '!' when present, else at the last '|'.
                    // For example, "|Sources|Local|Sheet 2!A1:B4" gives Path "|Sources|Local|Sheet
                    // 2" and CellRange "A1:B4".
                    string path = (!item.Contains("!")) ? item.Substring(0, item.LastIndexOf("|")) : item.Substring(0, item.LastIndexOf("!"));
                    string cellRange = (!item.Contains("!")) ? item.Substring(item.LastIndexOf("|") + 1, item.Length - item.LastIndexOf("|") - 1) : item.Substring(item.LastIndexOf("!") + 1, item.Length - item.LastIndexOf("!") - 1);
                    dataReference = new DataReference
                    {
                        CellRange = cellRange,
                        Path = path,
                        FullPath = item
                    };
                }
                else
                {
                    // Lookup references split at the first '!' instead; the range runs from there
                    // to the first '<'. For example, "X!A1:C9<Lookup…" gives Path "X" and
                    // CellRange "A1:C9".
                    string key = item.Substring(0, item.IndexOf("!"));
                    string lookupRange = item.Substring(item.IndexOf("!") + 1);
                    lookupRange = lookupRange.Substring(0, lookupRange.IndexOf("<"));
                    dataReference = new DataReference
                    {
                        CellRange = lookupRange,
                        Path = key,
                        FullPath = item
                    };
                }
                DataReferences.Add(dataReference);
            }
        }

        /// <summary>
        /// Assumes _dataSheetGrid is set; ClearSelectedDataPipeItem performs that check before
        /// calling here.
        /// </summary>
        private void ClearAnyLookupSheetValues()
        {
            _dataSheetGrid.ClearSelectedLookup();
            _dataSheetGrid.Model.SelectedRanges.Clear();
        }

        private void ClearSelectedDataPipeItem()
        {
            if (_dataSheetGrid != null && !_isLoading)
            {
                ClearAnyLookupSheetValues();
            }
        }

        /// <summary>
        /// Walks the tree recursively, deselecting every item whose container has been generated;
        /// items without a realized container are skipped along with their children.
        /// </summary>
        private static void ClearSelection(ItemsControl itemsControl)
        {
            foreach (object item in itemsControl.Items)
            {
                if (itemsControl.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem treeViewItem)
                {
                    treeViewItem.IsSelected = false;
                    ClearSelection(treeViewItem);
                }
            }
        }

        private static object CoerceSelectedStringProperty(DependencyObject d, object value)
        {
            return value as string ?? string.Empty;
        }

        /// <summary>
        /// Mirrors a user's single-cell grid pick into SelectedString as the cell pointer's path.
        /// Empty and multi-cell selections leave SelectedString unchanged, and the handler does
        /// nothing while _dataSelectionActive marks a programmatic move.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid dataGrid && !_dataSelectionActive)
            {
                if (dataGrid.SelectedItems.Count == 0)
                {
                    return;
                }
                if (dataGrid.SelectedItems.Count > 1)
                {
                    BackboneDataCell topLeftCell = dataGrid.SelectedItems[0] as BackboneDataCell;
                    BackboneDataCell bottomRightCell = topLeftCell;
                    for (int i = 1; i < dataGrid.SelectedItems.Count; i++)
                    {
                        if (dataGrid.SelectedItems[i] is BackboneDataCell selectedCell)
                        {
                            if (topLeftCell != null && selectedCell.Location.Row <= topLeftCell.Location.Row && selectedCell.Location.Column <= topLeftCell.Location.Column)
                            {
                                topLeftCell = selectedCell;
                            }
                            if (bottomRightCell != null && selectedCell.Location.Row >= bottomRightCell.Location.Row && selectedCell.Location.Column >= bottomRightCell.Location.Column)
                            {
                                bottomRightCell = selectedCell;
                            }
                        }
                    }
                    return;
                }
                if (dataGrid.SelectedItems[0] is BackboneDataCell singleCell)
                {
                    // The cast assumes every cell's Pointer is a BackboneDataPointer.
                    SelectedString = ((BackboneDataPointer)singleCell.Pointer).Path;
                }
            }
        }

        /// <summary>
        /// A string picked in the list becomes SelectedString, and any lookup highlight in the grid
        /// is cleared either way.
        /// </summary>
        private void DataListBox_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                if (listBox.SelectedItem is string text)
                {
                    SelectedString = text;
                }
            }
            ClearSelectedDataPipeItem();
        }

        /// <summary>
        /// Runs when the preview resolver finishes. It records which offset kinds occur, rebuilds
        /// the sorted reference rows and re-arms the initial selection, which fires only if sheet
        /// data has also arrived.
        /// </summary>
        private void DataPipeReferencesResolver_Completed(object sender, PreviewReferenceFoundEventArgs e)
        {
            HasSheetOffsets = e.HasSheetOffsets;
            HasColumnOffsets = e.HasColumnOffsets;
            HasRowOffsets = e.HasRowOffsets;
            HasDatapipeReferences = e.DatapipeRefs.Count > 0;
            _dataPipeReferences = SortOutSheets(e.DatapipeRefs);
            BuildReferencesList(_dataPipeReferences);
            NotifyPropertyChanged("DataReferences");
            _initialSelectionWasCompleted = false;
            MakeInitialSelection();
        }

        /// <summary>
        /// Builds a new dictionary with the same keys and decrypted values and assigns it back to
        /// the player, so the player afterwards holds plain sheet text for UpdateSheetCollection to
        /// parse.
        /// </summary>
        private void DecyptLocalSheetsData(PlayerFolder player)
        {
            LocalSheetsDictionary<string, string> localSheetsDictionary = new LocalSheetsDictionary<string, string>();
            foreach (KeyValuePair<string, string> item in player.LocalDataSheets)
            {
                string key = item.Key;
                string value = item.Value;
                string text = Daltemex.Common.Secure.DecryptSecure(value, ToSecureStringInternal(_adata2 + _edata1 + _sdata3));

                localSheetsDictionary.Add(key, text);
            }
            player.LocalDataSheets = localSheetsDictionary;
        }
        /// <summary>
        /// Fills OffsetSettingString from a resource format with the sheet, row and column offsets
        /// as arguments 0, 1 and 2.
        /// </summary>
        private void DisplayPlayerInfo()
        {
            this.OffsetSettingString = string.Format(PlayerViewResources.OffsetsString, _sheetOffet.ToString(), _rowOffset.ToString(), _columnOffset.ToString());
            this.NotifyPropertyChanged("OffsetSettingString");
            this.NotifyPropertyChanged("LocalDataSource");
        }

        /// <summary>
        /// Maps a sheet index to a name by path kind: global and local paths use the server's index
        /// mapper, and anything else uses the workspace naming. Without a connection the result is
        /// empty; a null name from the mapper falls back to the path passed in.
        /// </summary>
        private string GetSheetName(string lastToken, int sheetIndex)
        {
            string sheetName = string.Empty;
            if (_connection != null)
            {
                IDataPipeSheetNameToIndexMapper dataPipeSheetNameIndexMapper = _connection.LocalServer.DataPipeSheetNameIndexMapper;
                // The global test runs first, and an empty path also counts as global.
                if (IsGlobalSheet(lastToken))
                {
                    sheetName = dataPipeSheetNameIndexMapper.GetGlobalSheetNameForIndex(sheetIndex);
                }
                else if (IsLocalSheet(lastToken))
                {
                    sheetName = dataPipeSheetNameIndexMapper.GetLocalSheetNameForIndex(sheetIndex);
                }
                else
                {
                    sheetName = GetWorskpaceSheetNameFromSheetIndex(sheetIndex);
                }
            }
            if (sheetName == null)
            {
                sheetName = lastToken;
            }
            return sheetName;
        }

        /// <summary>
        /// Only indexes 1 to 3 produce a name; for example, 2 gives "Sheet 2", and 4 gives the text
        /// "Sheet out of range".
        /// </summary>
        private string GetWorskpaceSheetNameFromSheetIndex(int index)
        {
            string result = null;
            if (index >= 1 && index <= 3)
            {
                result = string.Format("{0} {1}", SheetNamePrefix, index);
            }
            else
            {
                result = "Sheet out of range";
            }
            return result;
        }

        /// <summary>
        /// One-shot handler: it unhooks itself before loading the sheet, so a later resolution of
        /// the same pointer does not reload it.
        /// </summary>
        private void GlobalSheetPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            if (sender is BackboneDataPointer backboneDataPointer)
            {
                backboneDataPointer.PointerResolved -= GlobalSheetPointer_PointerResolved;
                ProcessGlobalSheetDataPointer(backboneDataPointer);
            }
        }

        /// <summary>
        /// Seeds the 20 slots with names "Sheet 1" to "Sheet 20" and empty sheets, so lookups by
        /// name work before any snapshot arrives.
        /// </summary>
        private void InitializeDefaultTwentyLocalSheets()
        {
            for (int i = 0; i < 20; i++)
            {
                _sheetNames.Add("Sheet " + (i + 1));
                _sheets[i] = new BackboneDataSheet();
            }
        }

        /// <summary>
        /// Reloads the offsets from the player, clears the reference rows and starts resolving the
        /// assigned item. An exception anywhere in the try block, such as a null _connection, ends
        /// the method without DisplayPlayerInfo and UpdateSheetCollection running.
        /// </summary>
        private void InitializeResolver(string assignedItem)
        {
            _sheetOffet = _player?.SheetOffset ?? 0;
            _rowOffset = _player?.RowOffset ?? 0;
            _columnOffset = _player?.ColumnOffset ?? 0;

            try
            {
                if (DataReferences != null)
                {
                    DataReferences.Clear();
                }
                // A pointer that is not yet valid subscribes to resolution and starts the resolver
                // later. A null pointer starts no resolver, and the display update below still runs.
                var inferenceRef = _connection.ResolvePointer(assignedItem);
                if (inferenceRef != null && inferenceRef.IsValid)
                {
                    StartResolver(inferenceRef);
                }
                else if (inferenceRef != null)
                {
                    inferenceRef.PointerResolved += ItemPointer_PointerResolved;
                }
                this.DisplayPlayerInfo();
                UpdateSheetCollection();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops and unhooks the timer so it fires once, then selects the first reference row;
        /// MakeInitialSelection starts the timer only when at least one row exists.
        /// </summary>
        private void InitialSelectTimer_Tick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer dispatcherTimer)
            {
                dispatcherTimer.Tick -= InitialSelectTimer_Tick;
                dispatcherTimer.Stop();
                dispatcherTimer = null;
            }
            SelectContent(DataReferences[0]);
        }

        /// <summary>
        /// Substring test against GlobalFolder; an empty or null name counts as global, and
        /// IsLocalSheet treats it as local too.
        /// </summary>
        private static bool IsGlobalSheet(string sheetName)
        {
            return string.IsNullOrEmpty(sheetName) || sheetName.Contains(GlobalFolder);
        }

        private static bool IsLocalSheet(string sheetName)
        {
            return string.IsNullOrEmpty(sheetName) || sheetName.Contains(LocalFolder);
        }

        /// <summary>
        /// One-shot handler for a pointer that was invalid when first resolved; the resolver starts
        /// only if resolution succeeded and the pointer is now valid.
        /// </summary>
        private void ItemPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer backboneDataPointer = sender as BackboneDataPointer;
            if (backboneDataPointer != null)
            {
                backboneDataPointer.PointerResolved -= ItemPointer_PointerResolved;
            }
            if (e.Successful && backboneDataPointer.IsValid)
            {
                StartResolver(backboneDataPointer);
            }
        }

        /// <summary>
        /// References and sheet data arrive through separate events in either order, so both paths
        /// call here and only the later one passes all three checks. The 300 ms timer delays the
        /// first selection, and the flag keeps a second timer from starting.
        /// </summary>
        private void MakeInitialSelection()
        {
            if (!_initialSelectionWasCompleted && _sheetDataArrived && DataReferences.Count > 0)
            {
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(300.0);
                dispatcherTimer.Tick += InitialSelectTimer_Tick;
                dispatcherTimer.Start();
                _initialSelectionWasCompleted = true;
            }
        }

        /// <summary>
        /// Copying the handler to a local first avoids a race with a concurrent unsubscribe between
        /// the null check and the call.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private void OnSelectionChanged()
        {
            EventHandler selectionChanged = this._selectionChanged;
            if (selectionChanged != null)
            {
                selectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Decryption has to come first, because UpdateSheetCollection parses the player's values
        /// as cell text.
        /// </summary>
        private void Player_LocalSheetsSnapshotDataChanged(object sender, EventArgs e)
        {
            DecyptLocalSheetsData(this._player);
            this.UpdateSheetCollection();
        }

        /// <summary>
        /// Reruns the whole resolution for the player's current assignment, which also rereads its
        /// offsets.
        /// </summary>
        private void Player_ReloadLocalSheetsData(object sender, EventArgs e)
        {
            InitializeResolver(this._player.CurrentAssignment);
        }

        /// <summary>
        /// Loads a global sheet now if its pointer is already valid; otherwise it waits for
        /// GlobalSheetPointer_PointerResolved. A null pointer shows nothing.
        /// </summary>
        private void ProcessGlobalSheet(string name)
        {
            BackboneDataPointer backboneDataPointer = _connection.ResolvePointer(name);
            if (backboneDataPointer != null)
            {
                if (backboneDataPointer.IsValid)
                {
                    ProcessGlobalSheetDataPointer(backboneDataPointer);
                }
                else
                {
                    backboneDataPointer.PointerResolved += GlobalSheetPointer_PointerResolved;
                }
            }
        }

        /// <summary>
        /// Clearing _selectedLocalSheetName keeps later local snapshot updates from replacing this
        /// global sheet in the grid. A value that is not a BackboneDataSheet becomes null, which
        /// UpdateSheetVisual ignores.
        /// </summary>
        private void ProcessGlobalSheetDataPointer(BackboneDataPointer pointer)
        {
            BackboneData backboneData = _connection[pointer];
            if (backboneData != null && backboneData.Value != null)
            {
                BackboneDataSheet sheet = backboneData.Value as BackboneDataSheet;
                _selectedLocalSheetName = string.Empty;
                UpdateSheetVisual(sheet);
            }
        }

        /// <summary>
        /// Finds the slot whose name equals the last path segment, ignoring case; for example,
        /// "|Sources|Local|sheet 3" matches "Sheet 3" in slot 2. With no match the index reaches
        /// 20, and an empty sheet is shown without recording a selected name.
        /// </summary>
        private void ProcessLocalSheet(string name)
        {
            int index = 0;
            name = name.Substring(name.LastIndexOf("|") + 1);
            foreach (string sheetName in _sheetNames)
            {
                if (sheetName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                index++;
            }
            BackboneDataSheet sheet = null;
            if (index < 20)
            {
                sheet = _sheets[index];
                // Remembering the name lets UpdateSheetCollection refresh the grid when a new
                // snapshot for this sheet arrives.
                _selectedLocalSheetName = _sheetNames[index];
            }
            else
            {
                sheet = new BackboneDataSheet();
            }
            UpdateSheetVisual(sheet);
        }

        /// <summary>
        /// Routes on the "|Local|" substring; every other path, including workspace paths, goes
        /// through the global pointer route.
        /// </summary>
        private void ProcessSheet(string name)
        {
            if (name.Contains("|Local|"))
            {
                ProcessLocalSheet(name);
            }
            else
            {
                ProcessGlobalSheet(name);
            }
        }

        /// <summary>
        /// Hides every row's marker and clears lookup highlights before applying the new selection.
        /// When the only change is a removal, the row with the same CellRange is selected again, so
        /// a reference stays selected; a single addition becomes the selected reference.
        /// </summary>
        private void ReferencesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (DataReference item in DataReferences)
            {
                item.IsSelected = Visibility.Hidden;
            }
            _dataSheetGrid.ClearSelectedLookup();
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count == 1)
            {
                DataReference dataReference = e.RemovedItems[0] as DataReference;
                foreach (object listItem in this._ReferencesList.Items)
                {
                    if ((listItem as DataReference).CellRange.Equals(dataReference.CellRange))
                    {
                        this._ReferencesList.SelectedItem = listItem;
                        this.SelectContent(listItem as DataReference);
                        break;
                    }
                }
            }
            else if (e.AddedItems.Count == 1)
            {
                _selectedReference = (e.AddedItems[0] as DataReference);
                this.SelectContent(_selectedReference);
            }
        }

        /// <summary>
        /// Moves the grid's current cell to the given cell; returns false only when no grid is
        /// given.
        /// </summary>
        private static bool SelectCell(MoxieDataSheetGrid shGrid, BackboneDataCell cell)
        {
            if (shGrid != null)
            {
                shGrid.CurrentCell.MoveTo(cell.Location.Row, cell.Location.Column);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the matched key cell as a one-cell range and highlights the lookup result column
        /// on that same row. The column comes from the current _selectedReference, so that field
        /// has to be set before this is called.
        /// </summary>
        private void SelectCells(BackboneDataCell lookUpCell, BackboneDataCell targetCell)
        {
            if (lookUpCell != null && targetCell != null)
            {
                GridRangeInfo lookUpCellRange = GridRangeInfo.Cells(lookUpCell.Location.Row, lookUpCell.Location.Column, lookUpCell.Location.Row, lookUpCell.Location.Column);
                _dataSheetGrid.Model.SelectedRanges.Add(lookUpCellRange);
                _dataSheetGrid.SelectedRange = lookUpCellRange;

                int lookupColumn = LookupHelpers.GetLookupColumn(_selectedReference.FullPath);
                GridRangeInfo lookupRange = GridRangeInfo.Cells(targetCell.Location.Row, lookupColumn, targetCell.Location.Row, lookupColumn);
                _dataSheetGrid.LookupColumnRange = lookupRange;
                _dataSheetGrid.ShowLookupColumn();
            }
        }

        private void SelectContent(string sheetRef)
        {
            ProcessSheet(sheetRef);
        }

        private void SelectContent(DataReference refItem)
        {
            _selectedReference = refItem;
            _selectedReference.IsSelected = Visibility.Visible;
            string name = ApplySheetOffset(refItem);
            ProcessSheet(name);
        }

        private static void SelectedStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Turns on lookup mode and first tries to match the key value. If nothing matches, the
        /// whole range is selected and the lookup column is highlighted over all its rows. Returns
        /// whether a key match was found.
        /// </summary>
        private bool SelectLookupColumn(DataReference _selectedReference, BackboneDataSheetRange range, BackboneDataSheet sheet)
        {
            this._dataSheetGrid.Model.SelectedRanges.Clear();
            this._dataSheetGrid.LookupRangeMode = true;
            bool valuesSelected = this.SelectLookupValues(this._dataSheetGrid, _selectedReference, sheet);
            if (!valuesSelected)
            {
                GridRangeInfo lookupRange = GridRangeInfo.Cells(range.Start.Row, range.Start.Column, range.End.Row, range.End.Column);
                this._dataSheetGrid.Model.SelectedRanges.Add(lookupRange);
                this._dataSheetGrid.SelectedRange = lookupRange;
                int lookupColumn = LookupHelpers.GetLookupColumn(_selectedReference.FullPath);
                GridRangeInfo lookupColumnRange = GridRangeInfo.Cells(range.Start.Row, lookupColumn, range.End.Row, lookupColumn);
                this._dataSheetGrid.LookupColumnRange = lookupColumnRange;
                this._dataSheetGrid.ShowLookupColumn();
            }
            return valuesSelected;
        }

        /// <summary>
        /// Finds the lookup token by walking back from the last token to the nearest one whose name
        /// contains "Lookup", ignoring case. The token just before it holds the range, inner token
        /// 1 names the result column and inner token 2 the key. The first row whose first-column
        /// cell matches the key is selected.
        /// </summary>
        private bool SelectLookupValues(MoxieDataSheetGrid dataSheetGrid, DataReference selectedReference, BackboneDataSheet sheet)
        {
            string fullPath = selectedReference.FullPath;
            LocatorTokenCollection locatorTokenCollection = LocatorTokenizer.Parse(fullPath);
            int lookupTokenIndex = locatorTokenCollection.Count - 1;
            while (locatorTokenCollection[lookupTokenIndex].Name.IndexOf("Lookup", StringComparison.OrdinalIgnoreCase) < 0)
            {
                lookupTokenIndex--;
            }
            LocatorToken lookupToken = locatorTokenCollection[lookupTokenIndex];
            string rangeText = locatorTokenCollection[lookupTokenIndex - 1].Name;
            string resultColumnName = lookupToken.InnerTokens[1].Name;
            int columnFromString = CellLocation.GetColumnFromString(resultColumnName);
            if (this._player == null)
            {
                return false;
            }
            LocatorToken keyToken = lookupToken.InnerTokens[2];
            string keyName = keyToken.Name;
            object keyValue = null;
            LocatorTokenType type = keyToken.Type;
            // Only user-metadata keys get a value; any other key type leaves keyValue null, no
            // type branch below matches, and the method returns false.
            if (type == LocatorTokenType.IdentifierUserMetadata)
            {
                keyValue = _player.GetUserMetadataValue(keyName);
            }
            LocatorTokenCollection args = locatorTokenCollection.Subset(0, lookupTokenIndex - 1);
            args.ToString();
            CellLocation start = default(CellLocation);
            // The range text is split at ':' into start and end; for example, "A2:C9" yields A2
            // and C9.
            CellLocation.TryParse(rangeText.Substring(0, rangeText.IndexOf(":")), out start);
            CellLocation end = default(CellLocation);
            CellLocation.TryParse(rangeText.Substring(rangeText.IndexOf(":") + 1), out end);
            try
            {
                BackboneDataSheetRange backboneDataSheetRange = sheet.CreateRange(start, end);
                for (int i = 0; i < backboneDataSheetRange.Rows; i++)
                {
                    BackboneDataCell cell = backboneDataSheetRange.GetCell(i, 0);
                    if (keyValue is bool)
                    {
                        string cellText = cell.Value.ToString();
                        if ((bool)keyValue)
                        {
                            // A true key matches "true", "yes", "t" or "1", ignoring case.
                            if (cellText.Equals("true", StringComparison.OrdinalIgnoreCase) || cellText.Equals("yes", StringComparison.OrdinalIgnoreCase) || cellText.Equals("t", StringComparison.OrdinalIgnoreCase) || cellText.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                this.SelectCells(cell, sheet.CreateCell(new CellLocation(cell.Location.Row, columnFromString)));
                                return true;
                            }
                        }
                        // A false key matches only "false", "no", "f" or "0"; any other text, and
                        // any row with a true key that failed the check above, moves on. For
                        // example, a false key matches a cell reading "No".
                        if ((bool)keyValue || (!cellText.Equals("false", StringComparison.OrdinalIgnoreCase) && !cellText.Equals("no", StringComparison.OrdinalIgnoreCase) && !cellText.Equals("f", StringComparison.OrdinalIgnoreCase) && !cellText.Equals("0", StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        this.SelectCells(cell, sheet.CreateCell(new CellLocation(cell.Location.Row, columnFromString)));
                        return true;
                    }
                    if (keyValue is string)
                    {
                        // String keys match on case-insensitive equality with the cell text.
                        if (!cell.Value.ToString().Equals(keyValue.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        this.SelectCells(cell, sheet.CreateCell(new CellLocation(cell.Location.Row, columnFromString)));
                        return true;
                    }
                    if (keyValue is int)
                    {
                        int cellInt = 0;
                        if (!int.TryParse(cell.Value.ToString(), out cellInt) || cellInt != (int)keyValue)
                        {
                            continue;
                        }
                        this.SelectCells(cell, sheet.CreateCell(new CellLocation(cell.Location.Row, columnFromString)));
                        return true;
                    }
                    // Double keys need the cell text to parse to exactly the same value; keys of
                    // any other type never match.
                    if (!(keyValue is double))
                    {
                        continue;
                    }
                    double cellDouble = 0.0;
                    if (double.TryParse(cell.Value.ToString(), out cellDouble) && cellDouble == (double)keyValue)
                    {
                        this.SelectCells(cell, sheet.CreateCell(new CellLocation(cell.Location.Row, columnFromString)));
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Turns lookup mode off, replaces the selection with the range and puts the current cell
        /// on its start; returns false when the grid or range is missing.
        /// </summary>
        private static bool SelectRange(MoxieDataSheetGrid shGrid, BackboneDataSheetRange range)
        {
            if (shGrid != null && range != null)
            {
                shGrid.LookupRangeMode = false;
                shGrid.Model.SelectedRanges.Clear();
                shGrid.CurrentCell.MoveTo(range.Start.Row, range.Start.Column);
                GridRangeInfo gridRangeInfo = GridRangeInfo.Cells(range.Start.Row, range.Start.Column, range.End.Row, range.End.Column);
                shGrid.Model.SelectedCells = gridRangeInfo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A sheet-typed item with no value gets an empty sheet, so the grid always receives a
        /// sheet to show, read-only.
        /// </summary>
        private void SetSourceToGrid(BackboneDataItem di)
        {
            if (di != null && di.DataType == Daltemex.Data.BackboneDataType.DataSheetDataType && di.Value == null)
            {
                di.Value = new BackboneDataSheet();
            }
            ClearSelectedDataPipeItem();
            if (di != null && di.Value != null && di.Value is BackboneDataSheet)
            {
                _dataSheetGrid.DataSheet = (di.Value as BackboneDataSheet);
                _dataSheetGrid.ReadOnly = true;
            }
        }

        private void SetupCellOffsetFormatter(LocalBackboneServer localServer)
        {
            new CellOffsetFormatter(localServer);
        }

        /// <summary>
        /// Orders references for display: global ones by "Sheet 1" to "Sheet 20", then global ones
        /// without "|Sheet"; local ones the same way; then workspace ones for Sheets 1 to 3.
        /// Workspace references for other sheets, and references in none of these groups, are left
        /// out. Empty input gives an empty list.
        /// </summary>
        private List<string> SortOutSheets(List<string> dataPipeReferences)
        {
            List<string> sortedReferences = new List<string>();
            if (dataPipeReferences.Count > 0)
            {
                List<string> sheetReferences = new List<string>();
                foreach (string reference in dataPipeReferences)
                {
                    if (IsGlobalSheet(reference))
                    {
                        sheetReferences.Add(reference);
                    }
                }
                for (int i = 1; i < 21; i++)
                {
                    // The trailing '|' or '!' keeps "|Sheet 1" from also matching "|Sheet 10" or
                    // "|Sheet 12", so each sheet number is grouped exactly.
                    string sheetSegment = "|Sheet " + i;
                    foreach (string reference in sheetReferences)
                    {
                        if (reference.Contains(sheetSegment + "|") || reference.Contains(sheetSegment + "!"))
                        {
                            sortedReferences.Add(reference);
                        }
                    }
                }
                foreach (string reference in sheetReferences)
                {
                    if (!reference.Contains("|Sheet"))
                    {
                        sortedReferences.Add(reference);
                    }
                }
                sheetReferences = new List<string>();
                foreach (string reference in dataPipeReferences)
                {
                    if (IsLocalSheet(reference))
                    {
                        sheetReferences.Add(reference);
                    }
                }
                for (int j = 1; j < 21; j++)
                {
                    string sheetSegment = "|Sheet " + j;
                    foreach (string reference in sheetReferences)
                    {
                        if (reference.Contains(sheetSegment + "|") || reference.Contains(sheetSegment + "!"))
                        {
                            sortedReferences.Add(reference);
                        }
                    }
                }
                foreach (string reference in sheetReferences)
                {
                    if (!reference.Contains("|Sheet"))
                    {
                        sortedReferences.Add(reference);
                    }
                }
                sheetReferences = new List<string>();
                foreach (string reference in dataPipeReferences)
                {
                    if (reference.Contains("|Data|Workspaces|"))
                    {
                        sheetReferences.Add(reference);
                    }
                }
                for (int k = 1; k < 4; k++)
                {
                    string sheetSegment = "|Sheet " + k;
                    foreach (string reference in sheetReferences)
                    {
                        if (reference.Contains(sheetSegment + "|") || reference.Contains(sheetSegment + "!"))
                        {
                            sortedReferences.Add(reference);
                        }
                    }
                }
            }
            return sortedReferences;
        }

        /// <summary>
        /// Looks up the data item behind the pointer and searches its full path for data-pipe
        /// references. When no item exists, no resolver starts and the reference rows stay as they
        /// are.
        /// </summary>
        private void StartResolver(BackboneDataPointer pointer)
        {
            BackboneDataItem backboneDataItem = _connection[pointer] as BackboneDataItem;
            this._previewResolver = ((backboneDataItem != null) ? new PreviewReferenceResolver(this._connection, backboneDataItem.Pointer.FullPath) : null);
            if (this._previewResolver != null)
            {
                this._previewResolver.ResolutionComplete += DataPipeReferencesResolver_Completed;
                this._previewResolver.StartSearch();
            }
        }

        private void TextBlock_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the text character by character into a new SecureString; null or whitespace input
        /// gives an empty one.
        /// </summary>
        private static SecureString ToSecureStringInternal(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return new SecureString();
            }
            SecureString secureString = new SecureString();
            foreach (char c in source.ToCharArray())
            {
                secureString.AppendChar(c);
            }
            return secureString;
        }

        /// <summary>
        /// Parses each of the player's decrypted local sheets into the slots in dictionary order,
        /// renaming slot i to the i-th key. An empty value renames the slot but keeps its previous
        /// sheet. The grid is updated only for the sheet matching _selectedLocalSheetName.
        /// </summary>
        private void UpdateSheetCollection()
        {
            int slot = 0;
            // With no local sheets, an already loaded grid is blanked and its lookup highlights
            // cleared; in this case sheet data is not marked as arrived.
            if (_player.LocalDataSheets.Count == 0 && _dataSheetGrid != null)
            {
                _dataSheetGrid.DataSheet = new BackboneDataSheet();
                ClearSelectedDataPipeItem();
                return;
            }
            if (_player.LocalDataSheets.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<string, string> localDataSheet in _player.LocalDataSheets)
            {
                if (!string.IsNullOrEmpty(localDataSheet.Value))
                {
                    TelvidorCellItemCollection collection = TelvidorCellItemCollection.Parse(localDataSheet.Value);
                    BackboneDataSheet snapshotSheet = new BackboneDataSheet(collection);
                    _sheets[slot] = snapshotSheet;
                    if (localDataSheet.Key.Equals(_selectedLocalSheetName))
                    {
                        _dataSheetGrid.DataSheet = snapshotSheet;
                    }
                }
                _sheetNames[slot] = localDataSheet.Key;
                slot++;
            }
            // Marks sheet data as present and tries the initial selection, which needs the
            // reference rows as well.
            _sheetDataArrived = (_player.LocalDataSheets.Count > 0);
            MakeInitialSelection();
        }

        /// <summary>
        /// Shows the sheet and selects what _selectedReference points at, with offsets applied.
        /// When the whole CellRange parses to an existing cell, that cell is selected. Otherwise a
        /// range with ':' has each end offset separately and is shown as a lookup column or a plain
        /// range.
        /// </summary>
        private void UpdateSheetVisual(BackboneDataSheet sheet)
        {
            if (_dataSheetGrid != null && sheet != null)
            {
                _dataSheetGrid.Model.SelectedRanges.Clear();
                _dataSheetGrid.DataSheet = sheet;
                _dataSheetGrid.ReadOnly = true;
                CellLocation start = default(CellLocation);
                CellLocation.TryParse(ApplyOffsetsToCell(_selectedReference.CellRange), out start);
                BackboneDataCell cell = _dataSheetGrid.DataSheet[start];
                if (cell != null)
                {
                    // The flag is raised around the programmatic move so that
                    // DataGrid_SelectionChanged does not treat it as a user pick.
                    _dataSelectionActive = true;
                    SelectCell(_dataSheetGrid, cell);
                    _dataSelectionActive = false;
                }
                else if (_selectedReference.CellRange.Contains(":"))
                {
                    CellLocation rangeStart = default(CellLocation);
                    CellLocation end = default(CellLocation);
                    string startText = _selectedReference.CellRange.Substring(0, _selectedReference.CellRange.IndexOf(":"));
                    CellLocation.TryParse(ApplyOffsetsToCell(startText), out rangeStart);
                    string endText = _selectedReference.CellRange.Substring(_selectedReference.CellRange.IndexOf(":") + 1, _selectedReference.CellRange.Length - _selectedReference.CellRange.IndexOf(":") - 1);
                    CellLocation.TryParse(ApplyOffsetsToCell(endText), out end);
                    BackboneDataSheetRange sheetRange = _dataSheetGrid.DataSheet.CreateRange(rangeStart, end);
                    if (sheetRange != null && _dataSheetGrid != null)
                    {
                        if (_selectedReference.FullPath.Contains("<Lookup"))
                        {
                            SelectLookupColumn(_selectedReference, sheetRange, sheet);
                        }
                        else
                        {
                            SelectRange(_dataSheetGrid, sheetRange);
                        }
                        _dataSelectionActive = false;
                    }
                }
            }
        }

        #endregion Methods

        /// <summary>
        /// The grid reference is only obtained here, so sheet display and selection are skipped
        /// until the grid has loaded. It takes the current AllowMultiselect setting and ends the
        /// loading state.
        /// </summary>
        private void _DataSheetGrid_Loaded(Object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("_DataSheetGrid_Loaded;HashCode:{0}", sender.GetHashCode());
            _dataSheetGrid = sender as MoxieDataSheetGrid;
            if (null != _dataSheetGrid)
            {
                _dataSheetGrid.AllowMultiselect = this.AllowMultiselect;
                _dataSheetGrid.ReadOnly = true;
            }
            _isLoading = false;
            DisplayPlayerInfo();
        }

        /// <summary>
        /// These four flags are plain fields with no change notification;
        /// InitializePlayerLocalDataView resets them and the resolver completion sets them.
        /// </summary>
        private bool HasDatapipeReferences;

        private bool HasColumnOffsets;

        private bool HasRowOffsets;

        private bool HasSheetOffsets;
    }
}
