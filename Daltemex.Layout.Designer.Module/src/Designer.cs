/*
 * Wraps one root ContainerZone for editing. It builds a DesignSurface hosted in a DockWindow, a
 * ZoneSnapManager that works on the surface's design layer, an undo manager and a timeline
 * adapter. Grid, guide, ruler and sort settings go to the surface and, when a PresentationFile is
 * attached, back into that file; most of these setters then resync the snap manager through
 * InitializeSnapManager. SelectedZones drives selection marks on the surface through its
 * CollectionChanged handler, and snap manager changes set IsModified, which marks the dock header
 * and stores serialized guides in the file. The file constructor chains to the container
 * constructor first, so the surface and snap manager exist before the file's settings are applied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevComponents.WpfDock;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Also serves as the IZoneNameResolver for its tree, turning dotted name paths into zones and
    /// back.
    /// </summary>
    public class Designer : IZoneNameResolver
    {
        public const double MaxZoomValue = 10.0;
        public const double MinZoomValue = 0.1;
        /// <summary>
        /// Added to both X and Y each time a computed paste position is already taken.
        /// </summary>
        private const double PasteOffset = 20.0;
        public static readonly TimeSpan DefaultZoneDuration = TimeSpan.FromSeconds(10.0);
        private readonly DesignSurface _DesignSurface;
        /// <summary>
        /// Positions handed out by UpdateZonesPositionOnPaste since the last scroll, so repeated
        /// pastes into the same view cascade instead of stacking.
        /// </summary>
        private readonly List<Point> _PastePositions = new List<Point>();
        private BackboneDataItem _DataItem;
        private bool _IsModified;
        private ListSortDirection _SortDirection;
        private ZoneSortOrder _SortOrder;
        /// <summary>
        /// Snapshot filled by SaveSelectedZones and restored by ReselectOldSelectedZones.
        /// </summary>
        private List<BaseZone> _oldSelectedZones;

        public Designer(PresentationFile file, ITimelineManager timelineManager, IDesignSurfaceZoneManager designManager)
            : this(file.Content as ContainerZone, timelineManager, designManager)
        {
            // PresentationFile is set before the settings below, so each setter writes its value
            // back into the same file and, where RootContainer is set, resyncs the snap manager.
            PresentationFile = file;
            GridColor = file.GridColor;
            GridTicks = file.GridTicks;
            GridShowMinors = file.GridShowMinors;
            GridVisible = file.GridVisible;
            SnapToGridEnabled = file.SnapToGridEnabled;
            RulersVisible = file.RulersVisible;
            //Guides
            GuidesColor = file.GuideColor;
            GuidesLocked = file.GuidesLocked;
            // Relies on SnapManager and the design layer created by the chained constructor.
            SetupUserGuideLines(file);
            GuidesVisible = file.GuidesVisible;
            // Fields are written directly here; the SortDirection and SortOrder setters would also
            // copy the values back into the file.
            _SortDirection = file.TimelineSortDirection;
            _SortOrder = file.TimelineSort;
        }

        /// <exception cref="ArgumentException">zoneContainer</exception>
        public Designer(ContainerZone zoneContainer, ITimelineManager timelineManager, IDesignSurfaceZoneManager designManager)
        {
            // ArgumentNullException derives from ArgumentException, which is what the doc comment
            // names.
            if (zoneContainer == null)
            {
                throw new ArgumentNullException("zoneContainer");
            }

           //Explicitly set the content clip to bounds (prevents the boundary bleeding)
            //this is required for proper alignment of source zones during design mode
            zoneContainer.ContentClipToBounds = false;

            TimelineZoom = 1.0;

            // These go through the setters while PresentationFile is still null, so nothing is
            // written to a file; the file constructor later overwrites the fields.
            SortDirection = System.ComponentModel.ListSortDirection.Descending;
            SortOrder = ZoneSortOrder.Start_End_Duration;

            UndoManager = new UndoManager();
            RootContainer = zoneContainer;
            RootTimeline = new TimelineAdapter(timelineManager, zoneContainer.Timeline);

            // The surface receives this designer and the root container it draws.
            _DesignSurface = new DesignSurface(this, designManager) {RootContainer = RootContainer};
            _DesignSurface.DesignSizeChanged += DesignSurfaceOnDesignSizeChanged;

           
            // Sized to the root container; guide lines it manages live in the design layer's
            // children.
            SnapManager = new ZoneSnapManager(_DesignSurface.DesignLayer.Children, RootContainer.Width, RootContainer.Height);
            // Any snap manager change (guides, grid) marks the designer as modified.
            SnapManager.IsModifiedChanged += SnapManagerOnIsModifiedChanged;
            
            _DesignSurface.ZoneSnapManager = SnapManager;
            _oldSelectedZones = new List<BaseZone>();
            SelectedZones = new ObservableCollectionEx<BaseZone>();
            // Keeps the surface's selection marks in step with the collection.
            SelectedZones.CollectionChanged += _SelectedZones_CollectionChanged;

            DisplayName = zoneContainer.Name;

            // The window header is later rewritten by OnModified to show the dirty marker.
            DockWindow = new DockWindow { Content = _DesignSurface };
// ReSharper disable once UseNullPropagation
            if (_DesignSurface != null)
            {
                // A null FocusVisualStyle stops WPF from drawing a focus rectangle around the
                // surface.
                _DesignSurface.FocusVisualStyle = null;
            }
            // Scrolling moves the view center, so paste history is reset on each scroll.
            _DesignSurface.ScrollChanged += _DesignSurface_ScrollChanged;
        }

        public event EventHandler IsModifiedChanged;

        public AlignState AlignState { get; set; }

        public TimeSpan BeginTime { get; set; }

        public Controls.ZoneEditor CurrentEditor { get; set; }

        public ElementFactory CurrentFactory { get; set; }

        public TimeSpan CurrentTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public BackboneDataItem DataItem
        {
            get { return _DataItem; }

            set
            {
                // Reassigning the same instance does nothing, so its ValueChanged handler is never
                // attached twice.
                if (!ReferenceEquals(_DataItem, value))
                {
                    var oldValue = _DataItem;
                    _DataItem = value;
                    OnDataItemChanged(value, oldValue);
                }
            }
        }

        public DesignSurfaceState DesignState
        {
            get { return _DesignSurface.DesignSurfaceState; }
            set { _DesignSurface.DesignSurfaceState = value; }
        }

        public string DisplayName { get; set; }

        public DockWindow DockWindow { get; private set; }

        public string FileName { get; set; }

        public Brush GridColor
        {
            // Falls back to LightGray when there is no surface.
            get { return _DesignSurface == null ? Brushes.LightGray : _DesignSurface.GridColor; }
            set
            {
                // Unlike the other grid and guide setters, this one does not resync the snap
                // manager.
                _DesignSurface.GridColor = value;
                if (PresentationFile != null)
                {
                    PresentationFile.GridColor = value;
                }
            }
        }

        public bool GridShowMinors
        {
            get { return (_DesignSurface != null) && _DesignSurface.GridShowMinors; }
            set
            {
                _DesignSurface.GridShowMinors = value;
// ReSharper disable once UseNullPropagation
                if (PresentationFile != null)
                {
                    PresentationFile.GridShowMinors = value;
                    // Here the resync sits inside the file check, so without a file a minor-tick
                    // change is not passed to the snap manager.
                    if (RootContainer != null)
                    {
                        InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                    }
                }
            }
        }

        public int GridTicks
        {
            // Falls back to 100 ticks when there is no surface.
            get { return _DesignSurface == null ? 100 : _DesignSurface.GridTicks; }
            set
            {
                _DesignSurface.GridTicks = value;
// ReSharper disable once UseNullPropagation
                if (PresentationFile != null)
                {
                    PresentationFile.GridTicks = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        public bool GridVisible
        {
            get { return (_DesignSurface != null) && _DesignSurface.GridVisible; }

            set
            {
                _DesignSurface.GridVisible = value;
                if (PresentationFile != null)
                {
                    PresentationFile.GridVisible = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        public Brush GuidesColor
        {
            get { return _DesignSurface == null ? Brushes.LightGreen : _DesignSurface.GuidesColor; }
            set
            {
                _DesignSurface.GuidesColor = value;

                if (PresentationFile != null)
                {
                    PresentationFile.GuideColor = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        public bool GuidesLocked
        {
            get { return (_DesignSurface != null) && _DesignSurface.GuidesLocked; }

            set
            {
                _DesignSurface.GuidesLocked = value;
                if (PresentationFile != null)
                {
                    PresentationFile.GuidesLocked = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        public bool GuidesVisible
        {
            get { return (_DesignSurface != null) && _DesignSurface.GuidesVisible; }

            set
            {
                _DesignSurface.GuidesVisible = value;
                if (PresentationFile != null)
                {
                    PresentationFile.GuidesVisible = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        public bool IgnoreModifications { get; set; }

        public bool IsActivated { get; private set; }

        public bool IsClosed { get; private set; }

        public bool IsModified
        {
            get { return _IsModified; }

            set
            {
                // While IgnoreModifications is true, neither the flag nor the event changes.
                if (!IgnoreModifications)
                {
                    if (_IsModified != value)
                    {
                        _IsModified = value;
                        OnModified(value);
                        // Guides are serialized into the file each time the flag flips, in either
                        // direction.
                        if ((PresentationFile != null) && (SnapManager != null))
                        {
                            PresentationFile.GuidesData = SnapManager.GuidesAsString();
                        }
                    }
                    // Raised on every non-ignored set, even when the value did not change, so
                    // repeated snap manager changes each notify listeners.
                    OnIsModifiedChanged();
                }
            }
        }

        public PresentationFile PresentationFile { get; private set; }

        public ContainerZone RootContainer { get; private set; }

        public TimelineAdapter RootTimeline { get; set; }

        public bool RulersVisible
        {
            get { return _DesignSurface.RulersVisible; }

            set
            {
                _DesignSurface.RulersVisible = value;
                if (PresentationFile != null)
                {
                    PresentationFile.RulersVisible = value;
                }
            }
        }

        public ObservableCollectionEx<BaseZone> SelectedZones { get; private set; }

        public ZoneSnapManager SnapManager { get; private set; }

        public bool SnapToGridEnabled
        {
            get { return _DesignSurface.GridLineSnapEnabled; }

            set
            {
                _DesignSurface.GridLineSnapEnabled = value;
                if (PresentationFile != null)
                {
                    PresentationFile.SnapToGridEnabled = value;
                }

                if (RootContainer != null)
                {
                    InitializeSnapManager(RootContainer.Width, RootContainer.Height);
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Designers zone timeline sort direction.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return _SortDirection; }
            set
            {
                _SortDirection = value;
                if (PresentationFile != null)
                {
                    PresentationFile.TimelineSortDirection = value;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Designers zone timeline sort order.
        /// </summary>
        public ZoneSortOrder SortOrder
        {
            get { return _SortOrder; }
            set
            {
                _SortOrder = value;
                if (PresentationFile != null)
                {
                    PresentationFile.TimelineSort = value;
                }
            }
        }

        public double TimelineZoom { get; set; }

        public IUndoManager UndoManager { get; private set; }

        public bool WebZoneCheckCompleted { get; set; }
        
        public double Zoom
        {
            get { return _DesignSurface.Zoom; }
            set { _DesignSurface.Zoom = value; }
        }

        internal DesignSurface DesignSurface
        {
            get { return _DesignSurface; }
        }
            

        public void Close()
        {
            // Guide lines are taken off the design layer and unhooked before the surface itself is
            // closed.
            CleanupAndDestroyGuidelines();
            _oldSelectedZones.Clear();
            SelectedZones.Clear();

            // FindAllZones yields children before their parent and the root last, so every zone in
            // the tree is unregistered.
            foreach (var zone in FindAllZones(RootContainer))
            {
                _DesignSurface.UnregisterZone(zone);
            }
            if (_DesignSurface!=null)
                _DesignSurface.DesignSizeChanged -= DesignSurfaceOnDesignSizeChanged;
            if (SelectedZones != null)
                SelectedZones.CollectionChanged -= _SelectedZones_CollectionChanged;
            if (_DesignSurface != null)
                _DesignSurface.ScrollChanged -= _DesignSurface_ScrollChanged;
            // Handlers are removed above before the surface closes.
            _DesignSurface.Close();

            // Going through the setter detaches LayoutItemValueChanged from the current data item.
            DataItem = null;
// ReSharper disable once UseNullPropagation
            if (PresentationFile != null)
            {
                PresentationFile.Close();
            }

            IsClosed = true;
        }

        /// <summary>
        /// Reverses SetupUserGuideLines: removes each guide from the design layer and drops its
        /// GuideSelected hookup to the surface. Vertical lines are handled only when the horizontal
        /// list is non-null.
        /// </summary>
        private void CleanupAndDestroyGuidelines()
        {
            if (SnapManager != null && SnapManager.HorizontalGuideLines != null)
            {
                foreach (var guideLine in SnapManager.HorizontalGuideLines)
                {
                    _DesignSurface.DesignLayer.Children.Remove(guideLine);
                    guideLine.GuideSelected -= _DesignSurface.SelectGuideline;
                }

                if (SnapManager.VerticalGuideLines != null)
                {
                    foreach (var guideLine in SnapManager.VerticalGuideLines)
                    {
                        _DesignSurface.DesignLayer.Children.Remove(guideLine);
                        guideLine.GuideSelected -= _DesignSurface.SelectGuideline;
                    }
                }
            }
        }

        /// <summary>
        /// The first path segment is skipped as the root's own name; each later segment is looked
        /// up by Name among the current container's children. For "Root.Header.Logo", Header is
        /// found under the root and Logo under Header.
        /// </summary>
        BaseZone IZoneNameResolver.FindZone(string zonePath)
        {
            var zoneNames = zonePath.Split('.');

            var zone = RootContainer as BaseZone;

            for (var i = 1; i < zoneNames.Length; i++)
            {
                var container = zone as ContainerZone;
                // A non-container, or null from a failed lookup, skips the remaining segments. So
                // "Root.Missing.Logo" returns null, while "Root.Text.Extra" returns Text when Text
                // is not a container.
                if (container == null)
                {
                    continue;
                }
                // With duplicate names, the first matching child wins.
                zone = container.Children.FirstOrDefault(z => z.Name == zoneNames[i]);
            }

            return zone;
        }

        /// <summary>
        /// Prepends each ancestor's name and a dot while walking Parent up to null. Logo under
        /// Header under Root gives "Root.Header.Logo", which FindZone resolves back to the same
        /// zone.
        /// </summary>
        string IZoneNameResolver.GetPath(BaseZone zone)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            var zonePath = new System.Text.StringBuilder(zone.Name);
            var parent = zone.Parent;
            while (parent != null)
            {
                zonePath.Insert(0, ".");
                zonePath.Insert(0, parent.Name);
                parent = parent.Parent;
            }

            return zonePath.ToString();
        }

        /// <summary>
        /// Uses the same guide serialization as the IsModified setter, so guides reach the file
        /// even when the flag has not flipped.
        /// </summary>
        public void PrepareLayoutForSave()
        {
            if ((PresentationFile != null) && (SnapManager != null))
            {
                PresentationFile.GuidesData = SnapManager.GuidesAsString();
            }
        }

        /// <summary>
        /// Copies the current selection into the snapshot before clearing the live collection, so
        /// the snapshot survives the clear.
        /// </summary>
        public void SaveSelectedZones()
        {
            _oldSelectedZones.Clear();
            _oldSelectedZones.AddRange(SelectedZones);
            SelectedZones.Clear();
        }

        public void ClearOldSelectedZones()
        {
            _oldSelectedZones.Clear();
        }

        public void ReselectOldSelectedZones()
        {
            // Replaces the live selection with the snapshot; the snapshot itself is kept.
            if (SelectedZones != null && _oldSelectedZones != null)
            {
                SelectedZones.Clear();
                SelectedZones.AddRange(_oldSelectedZones);
            }
        }

        /// <summary>
        /// Paste a zone directly in the center of the current view
        /// </summary>
        /// <param name="newZone"></param>
        public void UpdateZonesPositionOnPaste(BaseZone newZone)
        {
            // The view center goes through screen coordinates into the root container's space,
            // which takes the surface's zoom and scroll into account. If the center maps to
            // (400,300) and the zone is 200x100, the first paste lands at (300,250).
            Point pastePosition = new Point();

            //Get the center point of the viewable area
            Point viewableAreaCenterPoint = DesignSurface.PointToScreen(new Point(DesignSurface.ActualWidth / 2,
                DesignSurface.ActualHeight / 2));

            //Convert the screen point to root container point
            Point newPositionInRoot = RootContainer.PointFromScreen(viewableAreaCenterPoint);

            //Adjust paste position so the zone's center is at the center of the root container
            pastePosition = new Point(newPositionInRoot.X - (newZone.Width / 2),
                newPositionInRoot.Y - (newZone.Height / 2));

            //The position of the source zone corresponds to the position in the editor so if we paste
            //several zones at the same spot the positions of the zones will stack up so here we offset the position by an amout if that's 
            //the case.
            while (_PastePositions.Any(p => p == pastePosition))
            {
                // A second paste with the same center moves to (320,270), a third to (340,290),
                // until an unused spot is found.
                pastePosition.Offset(PasteOffset, PasteOffset);
            }

            //Move the zone
            newZone.Left = pastePosition.X;
            newZone.Top = pastePosition.Y;

            // Recorded so the next paste before a scroll steps past this spot.
            _PastePositions.Add(pastePosition);
        }

        /// <summary>
        /// A size change on the surface resyncs the snap manager with the root container's current
        /// width and height.
        /// </summary>
        private void DesignSurfaceOnDesignSizeChanged(object sender, EventArgs eventArgs)
        {
// ReSharper disable once UseNullPropagation
            if (RootContainer != null)
            {
                InitializeSnapManager(RootContainer.Width, RootContainer.Height);
            }
        }

        /// <summary>
        /// Recursive iterator that yields descendants depth-first and each container after its
        /// children; a non-container yields only itself.
        /// </summary>
        private IEnumerable<BaseZone> FindAllZones(BaseZone rootZone)
        {
            var rootContainer = rootZone as ContainerZone;
            if (rootContainer != null)
            {
                foreach (var childZone in rootContainer.Children)
                {
                    foreach (var zone in FindAllZones(childZone))
                    {
                        yield return zone;
                    }
                }
            }

            yield return rootZone;
        }

        /// <summary>
        /// Creates the snap manager if it is missing, then copies each grid and guide setting, plus
        /// the given bounds, from the designer's properties. A value is assigned only when it
        /// differs from the one already held.
        /// </summary>
        private void InitializeSnapManager(double width, double height)
        {
            if (SnapManager == null)
            {
                SnapManager = new ZoneSnapManager(_DesignSurface.DesignLayer.Children, width, height);
            }

// ReSharper disable once UseNullPropagation
            if (SnapManager != null)
            {
                if (SnapManager.GridVisible != GridVisible)
                {
                    SnapManager.GridVisible = GridVisible;
                }

                if (SnapManager.GridSize != GridTicks)
                {
                    SnapManager.GridSize = GridTicks;
                }

                if (SnapManager.MinorTicks != GridShowMinors)
                {
                    SnapManager.MinorTicks = GridShowMinors;
                }

                if (SnapManager.SnapToGrid != SnapToGridEnabled)
                {
                    SnapManager.SnapToGrid = SnapToGridEnabled;
                }

                // The bounds come from the caller, which passes the root container's size.
                if (SnapManager.MaxHeight != height)
                {
                    SnapManager.MaxHeight = height;
                }

                if (SnapManager.MaxWidth != width)
                {
                    SnapManager.MaxWidth = width;
                }

                if (SnapManager.GuidesVisible != GuidesVisible)
                {
                    SnapManager.GuidesVisible = GuidesVisible;
                }

                if (SnapManager.GuidesLocked != GuidesLocked)
                {
                    SnapManager.GuidesLocked = GuidesLocked;
                }

                if (SnapManager.GuidesColor != GuidesColor)
                {
                    SnapManager.GuidesColor = GuidesColor;
                }
            }
        }

        private void LayoutItemValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Moves the ValueChanged subscription from the old data item to the new one; null on
        /// either side is skipped.
        /// </summary>
        private void OnDataItemChanged(BackboneDataItem newValue, BackboneDataItem oldValue)
        {
            if (oldValue != null)
            {
                oldValue.ValueChanged -= LayoutItemValueChanged;
            }

            if (newValue != null)
            {
                newValue.ValueChanged += LayoutItemValueChanged;
            }
        }

        private void OnIsModifiedChanged()
        {
            if (IsModifiedChanged != null)
            {
                IsModifiedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// With DisplayName "Layout1", a modified designer shows "Layout1*" and a saved one shows
        /// "Layout1".
        /// </summary>
        private void OnModified(bool value)
        {
            if (value)
            {
                DockWindow.Header = string.Format("{0}*", DisplayName);
            }
            else
            {
                DockWindow.Header = DisplayName;
            }
        }

        /// <summary>
        /// The guides stored in the file are parsed by GuidesFromString. Only when that returns
        /// true are the resulting lines added to the design layer and their GuideSelected events
        /// routed to the surface. A null file stops the check before parsing.
        /// </summary>
        private void SetupUserGuideLines(PresentationFile file)
        {
            if ((file != null) && (SnapManager.GuidesFromString(file.GuidesData)) && (_DesignSurface != null) &&
                (_DesignSurface.DesignLayer != null))
            {
                if (SnapManager.HorizontalGuideLines != null)
                {
                    foreach (var guideLine in SnapManager.HorizontalGuideLines)
                    {
                        _DesignSurface.DesignLayer.Children.Add(guideLine);
                        guideLine.GuideSelected += _DesignSurface.SelectGuideline;
                    }
                }

                if (SnapManager.VerticalGuideLines != null)
                {
                    foreach (var guideLine in SnapManager.VerticalGuideLines)
                    {
                        _DesignSurface.DesignLayer.Children.Add(guideLine);
                        guideLine.GuideSelected += _DesignSurface.SelectGuideline;
                    }
                }
            }
        }

        private void SnapManagerOnIsModifiedChanged(object sender, EventArgs eventArgs)
        {
            // Any snap manager change sets the flag, subject to IgnoreModifications.
            IsModified = true;
        }

        private void _DesignSurface_ScrollChanged(object sender, EventArgs e)
        {
            _PastePositions.Clear();
        }

        /// <summary>
        /// Mirrors collection changes onto the surface. Add and Remove handle just the affected
        /// zones, and Replace removes the old ones before adding the new. A Move action falls
        /// through with no effect.
        /// </summary>
        private void _SelectedZones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (BaseZone zone in e.NewItems)
                    {
                        _DesignSurface.AddZoneSelection(zone);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (BaseZone zone in e.OldItems)
                    {
                        _DesignSurface.RemoveZoneSelection(zone);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (BaseZone zone in e.OldItems)
                    {
                        _DesignSurface.RemoveZoneSelection(zone);
                    }
                    foreach (BaseZone zone in e.NewItems)
                    {
                        _DesignSurface.AddZoneSelection(zone);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no OldItems, so the surface clears all of its selection marks
                    // at once.
                    _DesignSurface.ClearZoneSelections();
                    break;
            }
        }
    }
}
