/*
 * Connects the designer host to whichever design is current. Simple properties forward grid,
 * ruler, guide, zoom and alignment settings to that design, and switching designs moves selection,
 * clock position and keyboard focus across. Zone selection is held in three lists: the host's
 * _selectedZones, SelectedTimelines and the current design's SelectedZones. The two
 * collection-changed handlers copy each change across, and three flags stop those copies from
 * echoing back. Thumbnail snapshots are written as PNG files after one overwrite prompt, and table
 * commands insert, delete and distribute rows and columns through _TableZoneEditor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Linq;
using System.Windows.Media.Animation;
using ComponentArt.Win.DataVisualization.Gauges;

using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Presentation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Threading;

using Thickness = System.Windows.Thickness;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using System.Xml.Linq;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// LayoutDesigner manages the components of the designer, including the current design,
    /// its clock controller, editor, selection and commands.
    /// </summary>
    internal sealed partial class LayoutDesigner : IDesignerManager, ITableEditorManager, ITimelineManager
    {
        #region Events

        /// <summary>
        /// The accessors forward to the private _CurrentEditorChanged field, so handlers are stored
        /// on that backing event.
        /// </summary>
        public event EventHandler CurrentEditorChanged
        {
            add { _CurrentEditorChanged += value; }
            remove { _CurrentEditorChanged -= value; }
        }

        private event EventHandler _CurrentEditorChanged;

        #endregion

        #region Properties

        /// <summary>
        /// With no current design the getter reports AlignToCanvas, while the setter throws
        /// InvalidOperationException through VerifyCurrentDesign.
        /// </summary>
        public AlignState AlignState
        {
            get
            {
                if (_currentDesign != null)
                {
                    return _currentDesign.AlignState;
                }
                else
                {
                    return AlignState.AlignToCanvas;
                }
            }
            set
            {
                VerifyCurrentDesign();
                _currentDesign.AlignState = value;        
            }
        }

        public ZoneEditor CurrentEditor
        {
            get
            {
                return _currentDesign != null ? _currentDesign.CurrentEditor : null;
            }            
        }
              
        /// <summary>
        /// Reads as false when no design is current, but setting it then throws; ShowRulers and
        /// ShowGuideLines below follow the same rule.
        /// </summary>
        public Boolean ShowGrid
        {
            get
            {
                return _currentDesign != null ? _currentDesign.GridVisible : false;
            }
            set
            {
                VerifyCurrentDesign();
                _currentDesign.GridVisible = value;
            }
        }

        public Boolean ShowRulers
        {
            get
            {
                return _currentDesign != null ? _currentDesign.RulersVisible : false;
            }
            set
            {
                VerifyCurrentDesign();
                _currentDesign.RulersVisible = value;
            }
        }

        public Boolean ShowGuideLines
        {
            get
            {
                return _currentDesign != null ? _currentDesign.GuidesVisible : false;
            }
            set
            {
                VerifyCurrentDesign();
                _currentDesign.GuidesVisible = value;
            }
        }

        public Int32? TableColumns
        {
            get;
            set;
        }

        public Int32? TableRows
        {
            get;
            set;
        }

        public Object ZoneCreationDelayedParameter
        {
            get;
            set;
        }

        /// <summary>
        /// Reads 0 with no current design. The setter does nothing without a design and assigns
        /// only when the value differs, so repeating the current zoom causes no write to the
        /// design.
        /// </summary>
        public Double Zoom
        {
            get
            {
                return _currentDesign != null ? _currentDesign.Zoom : 0;
            }
            set
            {
                if (_currentDesign != null && _currentDesign.Zoom != value)
                {
                    _currentDesign.Zoom = value;
                }
            }
        }

        /// <summary>
        /// True only while a table editor exists and reports that it is editing. The table commands
        /// below use _TableZoneEditor directly, so it must be non-null when they run.
        /// </summary>
        public Boolean IsTableEditing
        {
            get {
                return _TableZoneEditor != null && _TableZoneEditor.IsEditing;
            }
        }

        /// <summary>
        /// All three conditions must hold: editing in progress, at least one selected cell group,
        /// and the editor's own CanModifyCellCount. Short-circuit evaluation means the first check
        /// also keeps the other two from touching a null editor.
        /// </summary>
        public Boolean CanModifyCellCount
        {
            get {

                return IsTableEditing && _TableZoneEditor.SelectedItems.Count > 0 && _TableZoneEditor.CanModifyCellCount;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Returns true at once when none of the destinations exists. Otherwise it asks the user
        /// once, listing every colliding file, and returns true only for Yes.
        /// </summary>
        private Boolean OkToOverwrite(List<string> destinations)
        {
            List<string> collidingDestinations = new List<string>();

            foreach (string filename in destinations)
            {
                if (File.Exists(filename))
                {
                    collidingDestinations.Add(filename);
                }
            }


            // No files to worry about
            if (collidingDestinations.Count == 0)
            {
                return true;
            }

            //Get files to ask about
            String displayedFiles = String.Empty;

            // Consumes the list from the front, joining bare file names with a comma and two
            // spaces; for a.png and b.png the text becomes "a.png,  b.png".
            while (collidingDestinations.Count > 0)
            {
                if(displayedFiles.Length > 0) {
                    displayedFiles += ",  " + Path.GetFileName(collidingDestinations[0]);
                }
                else {
                    displayedFiles = Path.GetFileName(collidingDestinations[0]);
                }
                    
                collidingDestinations.RemoveAt(0);
            }

            //Message String
            String message = String.Empty;
            // A comma in the joined text selects the plural resource, so one colliding file uses
            // ThumbnailExists and two or more use ThumbnailsExist. Both formats receive the names
            // as {0} and a newline as {1}.
            if(displayedFiles.IndexOf(",") < 0) {
                message = String.Format(Daltemex.Presentation.Design.Properties.Resources.ThumbnailExists, displayedFiles,Environment.NewLine);
            }
            else {
                message = String.Format(Daltemex.Presentation.Design.Properties.Resources.ThumbnailsExist,displayedFiles,Environment.NewLine);
            }

            DialogResult answer = MessageBox.Show(message, Daltemex.Presentation.Design.Properties.Resources.ThumbnailExistsTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (answer == DialogResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the host's subscriptions, selection and clock from the old design to the new one,
        /// then raises the design-changed event.
        /// </summary>
        private void OnCurrentDesignChanged(Designer oldDesign, Designer newDesign)
        {            
            if (oldDesign != null)
            {
                // After unsubscribing, selection changes in the old design no longer feed this
                // host.
                oldDesign.SelectedZones.CollectionChanged -= Designer_SelectedZones_CollectionChanged;

                // The flag keeps SelectedZones_CollectionChanged from clearing the old design's
                // own SelectedZones, so that design keeps its selection while only the host list
                // is emptied.
                _selectionUpdateFromDesigner = true;
                _selectedZones.Clear();
                _selectionUpdateFromDesigner = false;

                // The clock position is stored on the old design before its timeline is detached.
                // It is restored through PositionClock when a design becomes current.
                oldDesign.CurrentTime = ClockController.CurrentTime;
                ClockController.Timeline = null;
                
            }

            if (newDesign != null)
            {
                newDesign.SelectedZones.CollectionChanged += Designer_SelectedZones_CollectionChanged;

                ClockController.Timeline = newDesign.RootContainer.Timeline;
                ClockController.PositionClock(newDesign.CurrentTime);
            }

            // Listeners are notified after the clock and subscriptions point at the new design,
            // but before its selection is copied into the host list.
            EventHandler eh = _currentDesignChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }

            if (newDesign != null)
            {
                // Copies the new design's selection into the host list with the designer flag set.
                // The change handler then updates SelectedTimelines without writing the same zones
                // back into the design.
                _selectionUpdateFromDesigner = true;
                foreach (Daltemex.Presentation.Zones.BaseZone zone in newDesign.SelectedZones)
                {
                    _selectedZones.Add(zone);
                }
                _selectionUpdateFromDesigner = false;

                // Focus moves to the design surface so keyboard input reaches the new design.
                if(newDesign.DesignSurface != null) {
                    Keyboard.Focus(newDesign.DesignSurface); 
                }
            }
        }

        /// <summary>
        /// Any zone being edited is finished before the current design is replaced, so the edit
        /// does not stay open across the switch.
        /// </summary>
        private void OnCurrentDesignChanging(Designer oldDesign, Designer newDesign)
        {
            if (IsEditing)
            {
                EndEditingZone();
            }
        }

        /// <summary>
        /// Does nothing without a current design; otherwise it only sets the modified flag and
        /// never clears it.
        /// </summary>
        private void OnDesignerModified()
        {
            if (_currentDesign == null)
            {
                return;
            }

            _currentDesign.IsModified = true;
        }

        private void OnDesignStateChanged()
        {
            EventHandler eh = _designStateChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Refreshes command availability in both the designer's Commands and WPF's CommandManager.
        /// The clock is rebuilt only when asked, and VisualTreeModified is raised last.
        /// </summary>
        private void OnVisualTreeModified(Boolean recreateClock)
        {
            Commands.Invalidate();
            CommandManager.InvalidateRequerySuggested();

            if (recreateClock)
            {
                ClockController.RecreateClock();                
            }

            EventHandler eh = _visualTreeModified;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies _thumbnailZonesToReselect into a new list and adds all of them to the host
        /// selection in a single AddRange call.
        /// </summary>
        private void ReselectAnyPreviouslySelectedZones()
        {
            List<BaseZone> reselectZones = new List<BaseZone>();


            foreach (BaseZone zone in _thumbnailZonesToReselect)
            {
                reselectZones.Add(zone);
            }

            _selectedZones.AddRange(reselectZones);

        }

        /// <summary>
        /// Skips null bitmaps, then hands a frozen copy to SaveImageThreaded through
        /// DispatcherThreadOperation.Run. A frozen WPF BitmapSource can be read from threads other
        /// than the one that created it.
        /// </summary>
        private static void SaveImage(String zone, BitmapSource bitmap, String filename, Size size)
        {
            if (bitmap == null)
            {
                return;
            }

            DispatcherThreadOperation.Run<Boolean>(new Func<String, BitmapSource, String, Size, Boolean>(SaveImageThreaded), new Object[] { zone, bitmap.GetAsFrozen() as BitmapSource, filename, size });
        }

        /// <summary>
        /// Replaces any existing file with the serialized image and returns true on success. An IO
        /// error is shown in a message box, and the method then returns false.
        /// </summary>
        private static Boolean SaveImageThreaded(String zone, BitmapSource image, String destination, Size size)
        {
            if (image == null)
            {
                return false;
            }

            try
            {
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }

                FileStream fs = null;
                try
                {
                    fs = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite);
                    BitmapSerializer.Serialize(fs, image, size);

                    return true;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Errors when writing snapshots to disk are reported to the user.
                String errorMessage = string.Format(Daltemex.Presentation.Design.Properties.Resources.ThumbnailFileError, destination);
                MessageBox.Show(errorMessage, Daltemex.Presentation.Design.Properties.Resources.ThumbnailFileIOError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally {
                // The shared _thumbnailSnapShotsToProcess counter drops on every attempt that
                // reaches the try block, whether it succeeds or fails. A null image returns
                // earlier and does not count down.
                _thumbnailSnapShotsToProcess -= 1; 


                // once we are done, clear out our storage for the thumbnails.
                if(_thumbnailSnapShotsToProcess == 0) {
                    ClearThumbnailSnapShots();
                }

                image = null;
            }

            return false;
        }

        /// <summary>
        /// Stores the folder under the _thumbnailFolderStr key in the private backbone store. It
        /// creates a string item the first time and overwrites that item's value afterwards.
        /// </summary>
        private void SaveThumbnailFolderToStorage(String folder)
        {
            BackboneDataItem folderItem = (BackboneDataItem)LocalBackboneServer.Private.FindItem(_thumbnailFolderStr);
            if (folderItem == null)
            {
                folderItem = new BackboneDataItem(_thumbnailFolderStr, folder, BackboneDataType.StringDataType);
                LocalBackboneServer.AddItem(LocalBackboneServer.Private, folderItem);
            }
            else
            {
                folderItem.Value = folder;
            }
        }

        /// <summary>
        /// Mirrors timeline selection into _selectedZones. It returns at once while
        /// SelectedZones_CollectionChanged is pushing the other way, and it sets
        /// _selectionUpdateFromTimelines so that handler does not write these changes back into
        /// SelectedTimelines.
        /// </summary>
        private void SelectedTimelines_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_selectionUpdateFromMainList)
                return;

            // prevent a stack overflow
            try
            {
                _selectionUpdateFromTimelines = true;

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            // Only zones directly under RootContainer can be selected from the
                            // timeline list; the root itself, nested zones and timelines without a
                            // zone are dropped.
                            _selectedZones.AddRange((from t in e.NewItems.OfType<ZoneTimeline>() select t.Zone)
                                                .Where(z => z != null && z != RootContainer && z.Parent == RootContainer));
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            // Unlike the add branch, removal filters out only the root and does
                            // not check nulls or parentage.
                            _selectedZones.RemoveRange((from t in e.OldItems.OfType<ZoneTimeline>() select t.Zone)
                                                   .Where(z => z != RootContainer));
                        }
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        if (e.OldItems != null)
                        {
                            _selectedZones.RemoveRange((from t in e.OldItems.OfType<ZoneTimeline>() select t.Zone)
                                                   .Where(z => z != RootContainer));
                        }
                        if (e.NewItems != null)
                        {
                            _selectedZones.AddRange((from t in e.NewItems.OfType<ZoneTimeline>() select t.Zone)
                                                .Where(z => z != null && z != RootContainer && z.Parent == RootContainer));
                        }
                        break;

                    // Reset rebuilds the host list from the whole SelectedTimelines collection,
                    // using the same filter as Add.
                    case NotifyCollectionChangedAction.Reset:
                        _selectedZones.Clear();
                        _selectedZones.AddRange((from t in SelectedTimelines.OfType<ZoneTimeline>() select t.Zone)
                                            .Where(z => z != null && z != RootContainer && z.Parent == RootContainer));
                        break;
                }
            }
            finally
            {
                _selectionUpdateFromTimelines = false;
            }
        }


        /// <summary>
        /// Pushes each change of the host selection out to SelectedTimelines and to the current
        /// design's SelectedZones. The two flags mark which side a change came from, and that side
        /// is skipped; command state is refreshed at the end.
        /// </summary>
        private void SelectedZones_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Listeners hear about the change before the copies are made.
                OnSelectedZonesChanged();

                // This flag stays set for the whole body so SelectedTimelines_CollectionChanged
                // ignores the timeline edits made here. The finally block clears it even if a copy
                // throws.
                _selectionUpdateFromMainList = true;

                if (!_selectionUpdateFromTimelines)
                {
                    // Any host-list change that does not come from the timelines also drops the
                    // root container's timeline from the timeline selection.
                    if (RootContainer != null && SelectedTimelines.Contains(RootContainer.Timeline))
                    {
                        SelectedTimelines.Remove(RootContainer.Timeline);
                    }
                }

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            if (!_selectionUpdateFromTimelines)
                            {
                                SelectedTimelines.AddRange(from z in e.NewItems.OfType<BaseZone>() select z.Timeline);
                            }
                            if (!_selectionUpdateFromDesigner && _currentDesign != null)
                            {
                                // Only this Add branch changes DesignState: zones added from
                                // outside the designer switch the design into Selection when its
                                // list is non-empty afterwards.
                                _currentDesign.SelectedZones.AddRange(e.NewItems.OfType<BaseZone>());
                                if (_currentDesign.SelectedZones.Count != 0)
                                    DesignState = DesignSurfaceState.Selection;
                            }
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            if (!_selectionUpdateFromTimelines)
                            {
                                SelectedTimelines.RemoveRange(from z in e.OldItems.OfType<BaseZone>() select z.Timeline);
                            }
                            if (!_selectionUpdateFromDesigner && _currentDesign != null)
                            {
                                _currentDesign.SelectedZones.RemoveRange(e.OldItems.OfType<BaseZone>());
                            }
                        }
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        if (e.OldItems != null)
                        {
                            if (!_selectionUpdateFromTimelines)
                            {
                                SelectedTimelines.RemoveRange(from z in e.OldItems.OfType<BaseZone>() select z.Timeline);
                            }
                            if (!_selectionUpdateFromDesigner && _currentDesign != null)
                            {
                                _currentDesign.SelectedZones.RemoveRange(e.OldItems.OfType<BaseZone>());
                            }
                        }
                        if (e.NewItems != null)
                        {
                            if (!_selectionUpdateFromTimelines)
                            {
                                SelectedTimelines.AddRange(from z in e.NewItems.OfType<BaseZone>() select z.Timeline);
                            }
                            if (!_selectionUpdateFromDesigner && _currentDesign != null)
                            {
                                _currentDesign.SelectedZones.AddRange(e.NewItems.OfType<BaseZone>());
                            }
                        }
                        break;

                    // Reset clears both mirrors and refills them from the full host list, because
                    // a Reset event carries no item lists.
                    case NotifyCollectionChangedAction.Reset:
                        if (!_selectionUpdateFromTimelines)
                        {
                            SelectedTimelines.Clear();
                        }
                        if (!_selectionUpdateFromDesigner && _currentDesign != null)
                        {
                            _currentDesign.SelectedZones.Clear();
                        }

                        if (!_selectionUpdateFromTimelines)
                        {
                            SelectedTimelines.AddRange(from z in _selectedZones.OfType<BaseZone>() select z.Timeline);
                        }
                        if (!_selectionUpdateFromDesigner && _currentDesign != null)
                        {
                            _currentDesign.SelectedZones.AddRange(_selectedZones.OfType<BaseZone>());
                        }
                        break;
                }
            }
            finally
            {
                _selectionUpdateFromMainList = false;
            }

            // Runs after the flag is cleared, so command states reflect the finished selection.
            CommandManager.InvalidateRequerySuggested();
            Commands.Invalidate();
        }

        private void VerifyCurrentDesign()
        {
            if (_currentDesign == null)
            {
                throw new InvalidOperationException("No designer has been selected.");
            }
        }


        /// <summary>
        /// Writes each stored snapshot as folder/name_key.png after a single overwrite prompt. If
        /// the directory cannot be created the method ends silently, and a No answer discards the
        /// snapshots without saving them.
        /// </summary>
        private void WriteSnapShotsToUserSelectedDestination(string filepath, string filename)
        {
            // Make sure the desination exists
            if (!Directory.Exists(filepath))
            {
                try
                {
                    Directory.CreateDirectory(filepath);
                }
                catch (Exception)
                {
                    // Unable to create the given destination directory
                    return;
                }
            }

            // Get the final filename for our thumbnails
            filename = Path.GetFileNameWithoutExtension(filename);

            Point dpi = VisualUtils.SystemDPI;
            // The design dimensions are truncated to whole numbers before GetQuickLinkThumnailSize
            // chooses the thumbnail size.
            Int32 width = (Int32)_currentDesign.RootContainer.Width;
            Int32 height = (Int32)_currentDesign.RootContainer.Height;

            // The counter is set before any save starts; SaveImageThreaded counts it down and
            // clears the snapshots when it reaches zero.
            _thumbnailSnapShotsToProcess = _thumbnailSnapShots.Count;

            
            try
            {
                List<string> destinations = new List<string>();
                foreach (KeyValuePair<string, BitmapSource> keyValuePair in _thumbnailSnapShots)
                {
                    if (keyValuePair.Value == null)
                    {
                        continue;
                    }

                    // With filepath "out", filename "board.xml" and key "large", the extension was
                    // stripped above, so this gives out\board_large.png. The write loop below
                    // rebuilds the same name with the same format.
                    String destination = String.Format("{0}_{1}.png", Path.Combine(filepath, filename), keyValuePair.Key);
                    destinations.Add(destination);
                }

                if (!OkToOverwrite(destinations))
                {
                    ClearThumbnailSnapShots();
                    return;
                }



                // Write each thumbnail to disk using the settings fro the current operating system                
                foreach (KeyValuePair<string, BitmapSource> keyValuePair in _thumbnailSnapShots)
                {
                    if (keyValuePair.Value == null)
                    {
                        continue;
                    }

                    
                    Size size = GetQuickLinkThumnailSize(width, height);
                    String destination = String.Format("{0}_{1}.png", Path.Combine(filepath, filename), keyValuePair.Key);

                    try
                    {
                        // Deletion failures are ignored here, because SaveImageThreaded deletes
                        // the file again and reports any error when it writes.
                        if (File.Exists(destination))
                        {
                            File.Delete(destination);
                        }
                    }
                    catch (Exception)
                    {                        
                    }
                    ;
                    SaveImage(keyValuePair.Key, keyValuePair.Value, destination, size);
                }
            }
            catch (Exception)
            {
                //Just ignore, it shouldn't fail but there's really nothing I can do
            }
        }
        #endregion


        #region Commands

        /// <summary>
        /// Deletes every column touched by the selected cell groups. It adjusts cell positions and
        /// spans, removes cells left with no columns, rescales the remaining widths, and only then
        /// removes the column definitions.
        /// </summary>
        public void DeleteColumns()
        {

            var columns = new System.Collections.Generic.List<int>();

            foreach (CellGrouping group in _TableZoneEditor.SelectedItems)
            {
                // A group at Column 2 with ColumnCount 2 contributes columns 2 and 3; a column
                // shared by several groups is listed once.
                for (int column = group.Column; column < group.Column + group.ColumnCount; column++)
                {
                    if (columns.Contains(column) == false) columns.Add(column);
                }
            }

            // Descending order lets RemoveAt below delete by pre-deletion index. For columns {1,
            // 3}, removing 3 first leaves column 1 where it was.
            columns.Sort(new Comparison<int>((a, b) => { return b - a; }));

            { 

            var deleteIds = new System.Collections.Generic.List<TableCell>();

            foreach (TableCell cell in _TableZoneEditor.Cells)
            {

                foreach (int column in columns)
                {

                    // row holds the last column the cell covers, so a cell at Column 2 with
                    // ColumnSpan 2 gives 3.
                    int row = cell.Column + cell.ColumnSpan - 1;

                    // A deleted column inside the cell's span shrinks it, and one left of the cell
                    // moves it left. One at its first column removes a single-column cell or
                    // shrinks a wider one. For that cell with columns [3, 1], 3 shrinks it to
                    // ColumnSpan 1 and then 1 moves it to Column 1.
                    if (column > cell.Column)
                    {
                        if (column <= row)
                        {
                            cell.ColumnSpan -= 1;
                        }
                    }
                    else if (column < cell.Column)
                    {
                        cell.Column -= 1;
                    }
                    else
                    {

                        if (cell.ColumnSpan == 1)
                        {
                            deleteIds.Add(cell);
                            // Once a cell is marked for deletion, its remaining columns are not
                            // checked.
                            break;
                        }
                        cell.ColumnSpan -= 1;
                    }
                }
            }


            // Removals wait until the scan is finished so Cells is not changed while it is being
            // enumerated.
            foreach (TableCell cell in deleteIds)
            {
                _TableZoneEditor.Cells.Remove(cell);
            }


            // resize the columns            
            double width = _TableZoneEditor.CurrentZone.RenderSize.Width;

            var widths = _TableZoneEditor.Columns.Select(c=>c.Width.Value);
            // The deleted indices, a zero entry for each, the rendered width and the current
            // widths go to CalculateColumnRowResize. Its results are read by index for every
            // existing column and become star widths before the deleted columns are removed.
            var results = Daltemex.Presentation.Zones.Resources.Table.CalculateColumnRowResize(columns.ToArray(), new double[columns.Count], width, widths.ToArray());


            
            for (int c = 0; c < _TableZoneEditor.Columns.Count; c++)
            {
                _TableZoneEditor.Columns[c].Width = new GridLength(results[c], GridUnitType.Star);
            }

            foreach (var c in columns)
            {
                _TableZoneEditor.Columns.RemoveAt(c);
            }
            }
        }

        /// <summary>
        /// Row counterpart of DeleteColumns, with the same span rules and descending order. It also
        /// reports the deleted rows and the rescaled heights to the editor.
        /// </summary>
        public void DeleteRows()
        {

            System.Collections.Generic.List<int> rows = new System.Collections.Generic.List<int>();

            foreach (CellGrouping group in _TableZoneEditor.SelectedItems)
            {
                for (int row = group.Row; row < group.Row + group.RowCount; row++)
                {
                    if (rows.Contains(row) == false) rows.Add(row);
                }
            }

            rows.Sort(new Comparison<int>((a, b) => { return b - a; }));

            {

                var deleteIds = new System.Collections.Generic.List<TableCell>();

                foreach (TableCell cell in _TableZoneEditor.Cells)
                {

                    foreach (int row in rows)
                    {

                        // requiredRow is the last row the cell covers; a cell at Row 1 with
                        // RowSpan 3 gives 3.
                        int requiredRow = cell.Row + cell.RowSpan - 1;

                        if (row > cell.Row)
                        {
                            if (row <= requiredRow)
                            {
                                cell.RowSpan -= 1;
                            }
                        }
                        else if (row < cell.Row)
                        {
                            cell.Row -= 1;
                        }
                        else
                        {

                            if (cell.RowSpan == 1)
                            {
                                deleteIds.Add(cell);
                                break;
                            }
                            cell.RowSpan -= 1;
                        }
                    }
                }


                foreach (TableCell cell in deleteIds)
                {
                    _TableZoneEditor.Cells.Remove(cell);
                }


                // resize the rows    
                double height = _TableZoneEditor.CurrentZone.RenderSize.Height;

                
                var heights = _TableZoneEditor.Rows.Select(r => r.Height.Value);
                var results = Daltemex.Presentation.Zones.Resources.Table.CalculateColumnRowResize(rows.ToArray(), new double[rows.Count], height, heights.ToArray());

                // oldHeights holds the star heights just computed for all rows, including those
                // about to be removed. It goes to NotifyRowsDeleted together with the descending
                // row list.
                GridLength[] oldHeights = new GridLength[_TableZoneEditor.Rows.Count];
                for (int c = 0; c < _TableZoneEditor.Rows.Count; c++)
                {
                    oldHeights[c] = new GridLength(results[c], GridUnitType.Star);
                    _TableZoneEditor.Rows[c].Height = oldHeights[c];
                } 

                foreach (var c in rows)
                {
                    _TableZoneEditor.Rows.RemoveAt(c);
                }

                _TableZoneEditor.NotifyRowsDeleted(rows, oldHeights);
            }
        }

        /// <summary>
        /// Inserts above the topmost selected group. With no selection the start value 0 inserts at
        /// the top; otherwise it starts at Rows.Count and each group's Row lowers it, so groups at
        /// rows 3 and 1 give 1.
        /// </summary>
        public void InsertRowAbove()
        {

            int row = _TableZoneEditor.SelectedItems.Count == 0 ? 0: _TableZoneEditor.Rows.Count;


            foreach (CellGrouping group in _TableZoneEditor.SelectedItems)
            {
                row = Math.Min(row, group.Row);
            }

            InsertNewRow(row);
        }

        /// <summary>
        /// Inserts below the lowest selected group. With no selection the start value Rows.Count
        /// appends at the end; otherwise it starts at 0 and each group's Row + RowCount raises it,
        /// so a group at row 2 spanning 2 rows gives 4.
        /// </summary>
        public void InsertRowBelow()
        {
            int row = _TableZoneEditor.SelectedItems.Count == 0 ? _TableZoneEditor.Rows.Count : 0;
            foreach (CellGrouping item in _TableZoneEditor.SelectedItems)
            {
                row = Math.Max(row, item.Row + item.RowCount);
            }

            InsertNewRow(row);
        }


        /// <summary>
        /// Same rule as InsertRowAbove, applied to columns: the leftmost selected column, or 0 with
        /// no selection.
        /// </summary>
        public void InsertColumnLeft()
        {

            int column = _TableZoneEditor.SelectedItems.Count == 0 ? 0 : _TableZoneEditor.Columns.Count;
            foreach (CellGrouping item in _TableZoneEditor.SelectedItems)
            {
                column = Math.Min(column, item.Column);
            }

            InsertNewColumn(column);
        }

        /// <summary>
        /// Same rule as InsertRowBelow, applied to columns: one past the rightmost selected column,
        /// or Columns.Count with no selection.
        /// </summary>
        public void InsertColumnRight()
        {

            int column = _TableZoneEditor.SelectedItems.Count == 0 ? _TableZoneEditor.Columns.Count : 0;
            foreach (CellGrouping item in _TableZoneEditor.SelectedItems)
            {
                column = Math.Max(column, item.Column + item.ColumnCount);
            }

            InsertNewColumn(column);
        }
        #endregion

        #region Commands

        /// <summary>
        /// While a table is being edited, only the editor's columns are distributed. Otherwise
        /// every selected TableZone is distributed, each with its own undo action registered before
        /// its widths change.
        /// </summary>
        public void DistributeColumns()
        {

            if (IsTableEditing)
            {
                AddDistributeTableZoneColumnRowUndoAction(ColumnRowType.Column, _TableZoneEditor.CurrentZone);
                ColumnCollectionHelper.DistributeColumns(_TableZoneEditor.Columns);
            }
            else
            {
                BeginUpdate();
                // Update the column width at the designer level so it's automatically update any tables that are in the editor and designer
                foreach (TableZone zone in _selectedZones.OfType<TableZone>())
                {

                    AddDistributeTableZoneColumnRowUndoAction(ColumnRowType.Column, zone);
                    ColumnCollectionHelper.DistributeColumns(zone.ColumnCollection);
                }
                EndUpdate();
            }
        }

        #endregion
    }
}
