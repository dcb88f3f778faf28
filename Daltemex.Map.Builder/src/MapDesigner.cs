/*
 * Hosts one map document in a WPF dock window and relays edits between a DrawingCanvas and a
 * MapContainer that holds areas, points and links. Canvas requests (create point, connect points)
 * are turned into container calls that carry request args, and the container's completion events
 * use those args to add or remove visuals, set IsModified and record undo. Each MapArea is paired
 * with a DataItemFileProvider in _ImageFilesDic so that image changes redraw the background of the
 * current area. A path preview keeps start and end points across calls and uses a
 * MapPathCalculator that is built once and reloaded after it has been marked stale. Close detaches
 * every handler and nulls the surface and container, and most members dereference DrawingSurface,
 * so they are meant to run only before Close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevComponents.WpfDock;
using Daltemex.MapBuilder.Controls;
using Daltemex.MapBuilder.Properties;
using Daltemex.Presentation.Wayfinding;
using Daltemex.Presentation.Wayfinding.Data;
using Daltemex.Undo;
using Daltemex.Presentation.Data;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Data;

namespace Daltemex.MapBuilder
{
    public class MapDesigner : IMapDesigner, IPointReferenceResolver, IMapPointHandler, INotifyPropertyChanged
    {
        /// <summary>
        /// Start point of the path preview. It is kept between DoStartPreview calls until a path is
        /// tried or the area changes.
        /// </summary>
        private MapPoint _StartTest;

        /// <summary>
        /// End point of the path preview. It is filled from the second selected thumb once
        /// _StartTest is set.
        /// </summary>
        private MapPoint _EndTest;

        /// <summary>
        /// Created lazily by the first DoStartPreview and reused after that. It is only reloaded
        /// when IsUpTODateMapCalculator is false.
        /// </summary>
        private MapPathCalculator _MapPathCalculator;

        /// <summary>
        /// Cleared by DoStopPreview and by an area switch in test mode, so the next preview calls
        /// Reload before it searches.
        /// </summary>
        private bool IsUpTODateMapCalculator;

        /// <summary>
        /// Edge filter for the path search. It accepts only MapLinks whose two endpoints share a
        /// MapAreaIndex, so a preview never routes through another area.
        /// </summary>
        private Predicate<IGraphEdge<MapPoint>> _OneMapAreaRestriction;

        private UndoManager _UndoManager;

        private MapArea _CurrentMapArea;

        private MapContainer _MapContainer;

        private bool _IsModified;

        internal IServiceProvider Services { get; set; }

        public string DisplayName { get; set; }

        public string FilePath { get; set; }

        public IUndoManager UndoManager
        {
            get { return this._UndoManager; }
        }

        public MapArea CurrentMapArea
        {
            get { return this._CurrentMapArea; }
            private set
            {
                this._CurrentMapArea = value;
                this.OnNotifyPropertyChanged("CurrentMapArea");
            }
        }

        public ObservableCollection<MapArea> MapAreaList
        {
            get
            {
                // After Close the container is null, so callers get null here instead of a list.
                if (this._MapContainer == null) return null;

                return this._MapContainer.AreaList;
            }
        }

        public MapContainer MapContainer
        {
            get { return this._MapContainer; }
        }

        public DockWindow DisplayDockWindow { get; private set; }

        public DrawingCanvas DrawingSurface { get; private set; }

        /// <summary>
        /// Holds one image provider per wired area. Entries are added by WireMapArea and removed by
        /// RemoveMapArea and Close, and the indexer lookups elsewhere need the area to be present.
        /// </summary>
        private Dictionary<MapArea, DataItemFileProvider> _ImageFilesDic = new Dictionary<MapArea, DataItemFileProvider>();

        public bool IsModified
        {
            get
            {
                return _IsModified;
            }
            set
            {
                // The header is only rewritten when the flag really changes, so setting true
                // repeatedly costs nothing.
                if (this._IsModified != value)
                {
                    this._IsModified = value;
                    this.UpdateModifiedStatus(value);
                }
            }
        }

        public bool IsClosed
        {
            get; private set;

        }

        public bool HasObjectsSelected
        {
            get
            {
                if (this.DrawingSurface == null)
                    return false;

                return this.DrawingSurface.SelectedItems.Count > 0;
            }
        }

        public bool HasPointsSelected
        {
            get
            {
                if (this.DrawingSurface == null)
                    return false;

                // The selection can mix thumbs, connections and groups, so this looks for at least
                // one MapThumb.
                return this.DrawingSurface.SelectedItems.FirstOrDefault((s) => s is MapThumb) != null;

            }
        }

        /// <summary>
        /// Returns true when the parameter is a MapPointType and at least one selected thumb has a
        /// different type. Example: two Path points selected with Interest requested gives true;
        /// with Path requested it gives false. Any other parameter type gives false.
        /// </summary>
        public bool CanConvertToPoint(object paramerter)
        {
            var result = false;
            if(paramerter is MapPointType)
            {
                var type = (MapPointType)paramerter;
                var mt = this.DrawingSurface.SelectedItems.OfType<MapThumb>().FirstOrDefault(mt1 => mt1.MapPointData.Type != type);
                result = mt != null;
            }

            return result;
        }

        /// <summary>
        /// Takes "True" or "False" as a string and returns true when some selected thumb's lock
        /// state differs from it, so the command only enables when it would change something. A
        /// non-string or unparseable parameter gives false.
        /// </summary>
        public bool CanLockPoint(object paramerter)
        {
            var result = false;
            var isLocked = false;

            if (Boolean.TryParse(paramerter as string, out isLocked))
            {
                var mt = this.DrawingSurface.SelectedItems.OfType<MapThumb>().FirstOrDefault(mt1 => mt1.MapPointData.IsLocked != isLocked);
                result = mt != null;
            }

            return result;
        }

        public bool CanAlignPointSelection()
        {
            bool canPerform = false;
            // The Count check on all selected items is only a quick filter. Thumbs are counted
            // again below because connections and groups may fill the selection.
            if(this.DrawingSurface != null && this.DrawingSurface.SelectedItems != null && this.DrawingSurface.SelectedItems.Count > 1)
            {
               var selection = this.DrawingSurface.SelectedItems.OfType<MapThumb>().ToArray();
               if (selection.Count() > 1)
               {
                   // One locked point in the selection is enough to disable alignment.
                   var lockedPoint = selection.FirstOrDefault((mt) => mt.MapPointData.IsLocked);
                   canPerform = lockedPoint == null;
               }
            }

            return canPerform;
        }

        public bool HasConnectionsSelected
        {
            get
            {
                if (this.DrawingSurface == null)
                    return false;

                return this.DrawingSurface.SelectedItems.FirstOrDefault((s) => s is ConnectionVisual) != null;
            }
        }

        public double Scale
        {
            get
            {
                // With no surface, for example after Close, the scale is reported as 1.
                if (this.DrawingSurface == null)
                    return 1;

                return this.DrawingSurface.Scale;
            }
        }

        private string _DesignerStatusBar = Resources.StateSelectionMode;

        public string DesignerStatusBar 
        { 
            get { return this._DesignerStatusBar; }
            set
            {
                if (value != this._DesignerStatusBar)
                {
                    this._DesignerStatusBar = value;
                    this.OnNotifyPropertyChanged("DesignerStatusBar");              
                }
            }
        }

        private DesignerState _State = DesignerState.SelectMode;

        public DesignerState State
        {
            get { return this._State; }
        }

      



        public bool ShowNamesForDestinationPoints
        {
            get
            {
                // Reads the surface directly and has no null guard.
                return this.DrawingSurface.ShowNamesForDestinationPoints;
            }
        }

        /// <summary>
        /// Builds the container and the canvas, subscribes to their events and places the canvas
        /// inside a new DockWindow. Close removes each of these subscriptions.
        /// </summary>
        internal MapDesigner()
        {
            this._MapContainer = new MapContainer();
            this._MapContainer.PointActionCompleted += new EventHandler<MapPointEventArgs>(_MapContainer_PointActionCompleted);
            this._MapContainer.MapLinkActionCompleted += new EventHandler<MapLinkEventArgs>(_MapContainer_MapLinkActionCompleted);
          
            var win = new DockWindow();
            this.DrawingSurface = new DrawingCanvas();
            this.DrawingSurface.SetDesignController(this);
            this.DrawingSurface.RequestCreatePoint += new EventHandler<RequestActionMapPointArgs>(DrawingSurface_RequestCreatePoint);
            this.DrawingSurface.RequestConnectPoints += new EventHandler<RequestActionConnectionArgs>(DrawingSurface_RequestConnectPoints);
            this.DisplayDockWindow = win;
            this.DisplayDockWindow.Content = this.DrawingSurface;
            // A null FocusVisualStyle hides WPF's dashed focus rectangle when the canvas takes
            // keyboard focus.
            this.DrawingSurface.FocusVisualStyle = null;
        }

        public void DoZoom(double scaleValue)
        {
            if (this.DrawingSurface != null)
            {
                this.DrawingSurface.SetZoom(scaleValue);
            }
        }

        #region Test Path
        /// <summary>
        /// Works in steps across calls. A call with no start point takes the first selected thumb
        /// as start and returns at once, or warns and resets if that thumb has no arches. A later
        /// call takes the second selected item as end. Once both are set it searches within one
        /// area, then draws the path or warns, and resets both points and the selection.
        /// </summary>
        public void DoStartPreview()
        {
            if (this.DrawingSurface == null)
                return;

            // Full opacity marks preview mode. DoStopPreview sets it back to 0.5.
            this.DrawingSurface.ChangeBackgroundOpacity(1.0);
            if (this._MapPathCalculator == null)
            {
                this._MapPathCalculator = new MapPathCalculator(this._MapContainer);
                this._OneMapAreaRestriction = (link) =>
                {
                    var ml = link as MapLink;

                    if (ml == null || ml.StartPoint == null || ml.EndPoint == null)
                        return false;

                    return ml.StartPoint.MapAreaIndex == ml.EndPoint.MapAreaIndex;
                };
                // A new calculator counts as current, so the Reload below is skipped on the first
                // call.
                this.IsUpTODateMapCalculator = true;
            }

            if (this._MapPathCalculator != null && !IsUpTODateMapCalculator)
            {
                this._MapPathCalculator.Reload();
            }

            // mt1 and mt2 are the first two selected items when they are thumbs. Connections or
            // groups in those slots give null.
            var mt1 = this.DrawingSurface.SelectedItems.FirstOrDefault() as MapThumb;
            var mt2 = this.DrawingSurface.SelectedItems.Skip(1).FirstOrDefault() as MapThumb;
            if (this._StartTest == null && mt1 != null)
            {
                this._StartTest = mt1.MapPointData;
                if (mt1.Arches.Count == 0)
                {
                    DialogManager.ShowMsgBoxWarning(Resources.ThisPointCantBeReached);
                    this._StartTest = null;
                    this.DrawingSurface.UnSelectAll();
                }

                // The call returns after choosing a start, so start and end are never taken from
                // the same call.
                return;
            }
            if (this._EndTest == null && mt2 != null)
            {
                this._EndTest = mt2.MapPointData;
            }

            if (this._StartTest != null && this._EndTest == null)
            {
                this.DrawingSurface.HidePath();
            }

            if (this._StartTest != null && this._EndTest != null)
            {
                this.DrawingSurface.HidePath();

                List<Point> path = null;
                // The shortest path is read from the calculator's Path only when GetShortestPath
                // reports success. The points' Coordinates become the polyline drawn on the
                // canvas.
                if (this._MapPathCalculator.GetShortestPath(this._StartTest, this._EndTest, this._OneMapAreaRestriction))
                {
                    path = this._MapPathCalculator.Path.Select(mp => mp.Coordinates).ToList();
                }
                
                // Both a failed search and an empty path show the same warning, which names the
                // start point's PID.
                if (path == null || path.Count == 0)
                {
                    var msg = String.Format(Resources.ThisPointCantBeReachedFrom, this._StartTest.PID);
                    DialogManager.ShowMsgBoxWarning(msg);
                }
                else
                {
                    this.DrawingSurface.DrawPath(path);
                }

                this._StartTest = null;
                this._EndTest = null;
                this.DrawingSurface.UnSelectAll();
            }

        }

        public void DoStopPreview()
        {
            if (this.DrawingSurface != null)
            {
                this.DrawingSurface.ChangeBackgroundOpacity(0.5);
                this.DrawingSurface.HidePath();
            }

            // Marks the calculator stale so that edits made outside preview are picked up by
            // Reload next time.
            this.IsUpTODateMapCalculator = false;
        }

        /// <summary>
        /// Returns true only when exactly three thumbs are selected, the origin point is unlinked,
        /// and every other selected point is linked. Example: origin U unlinked with A and B linked
        /// gives true. If the origin is not among the three, all three must be linked and U itself
        /// is not checked again.
        /// </summary>
        internal bool CanConnect3Points(object param)
        {
            var originOfConnection = param as MapPoint;
            if (originOfConnection == null) return false;
            if (originOfConnection.IsLinked) return false;

            var selectedPoints = this.DrawingSurface.SelectedItems.OfType<MapThumb>().Select(mt => mt.MapPointData);

            int count = selectedPoints.Count();

            //at least 2 are Linked
            bool allButOne = selectedPoints.Except(new MapPoint[] { originOfConnection }).All(p => p.IsLinked);

            if (count == 3)
                return allButOne;
            else
                return false;
        }

        internal void Connect3Points()
        {
            // Roles are chosen by link state: the first unlinked thumb is the point to insert, the
            // first linked thumb is connected1, and the one left over is connected2.
            var selectedMthumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().Take(3).ToArray();

            var unconnectedPoint = selectedMthumbs.FirstOrDefault(p => !p.MapPointData.IsLinked);
            var connected1 = selectedMthumbs.FirstOrDefault(p => p.MapPointData.IsLinked);
            var connected2 = selectedMthumbs.FirstOrDefault(p => p != connected1 && p != unconnectedPoint);

            if (connected1 != null && connected2 != null && unconnectedPoint != null)
            {
                //break the 1-2 
                var info_0_1 = new RequestActionConnectionArgs(connected1, unconnectedPoint)
                {
                    Action = RequestedAction.RequestCreate,
                };
                
                var info_0_2 = new RequestActionConnectionArgs(unconnectedPoint, connected2)
                {
                    Action = RequestedAction.RequestCreate,
                };

                // Both new links are added before the old arch is looked up. The lookup searches
                // by the far point, so it finds only the original connected1 to connected2 arch.
                this.AddConnection(info_0_1);
                this.AddConnection(info_0_2);

                ConnectionVisual foundArch = null;
                if (connected1.Arches.TryGetValue(connected2.MapPointData, out foundArch))
                {
                    // The old link is removed with needsUndo false, while the two new links were
                    // requested with undo.
                    this.RemoveConnection(foundArch.DirectLink, foundArch, false);
                }

                // The arch dictionaries are checked from both ends because the old link may be
                // stored on either thumb.
                if (connected2.Arches.TryGetValue(connected1.MapPointData, out foundArch))
                {
                    this.RemoveConnection(foundArch.DirectLink, foundArch, false);
                }
            }
        }

        internal void SetLockStatus(bool newStatus)
        {
            if(HasPointsSelected)
            {
                // Only the IsLocked flag of each point is changed. IsModified is not set here.
                foreach (var p in this.DrawingSurface.SelectedPointItems)
                {
                    p.IsLocked = newStatus;
                }
            }
        }

        internal void DoGroup()
        {
        }

        internal void DoUngroup()
        {
            var selectedThumbs = this.DrawingSurface.SelectedItems.OfType<PointGroupVisual>();
            foreach (var pgv in selectedThumbs)
            {
                // Each group is deselected before Ungroup and removal so that the selection no
                // longer holds a visual that has left the canvas.
                pgv.IsSelected = false;
                pgv.Ungroup();
                this.DrawingSurface.RemoveGroupVisual(pgv);

                
            }
            this.IsModified = true;
        }

        internal void DoSendBackward()
        {
            var selectedThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().ToList();
            selectedThumbs.ForEach(s =>
                                     {
                                         int currentZIndex = Panel.GetZIndex(s);
                                         // The guard stops at 0, so repeated sends never produce a
                                         // negative ZIndex.
                                         if(currentZIndex > 0)
                                            Panel.SetZIndex(s, currentZIndex - 1);
                                     });
        }

        internal void DoSendBack()
        {
            var selectedThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().ToList();
            // Every selected thumb goes to 0, so they tie with one another and with any other
            // thumb already at 0.
            selectedThumbs.ForEach(s => Panel.SetZIndex(s, 0));
        }

        internal void DoBringForward()
        {
            var selectedThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().ToList();
            // There is no upper bound, so each call adds 1 again.
            selectedThumbs.ForEach(s =>Panel.SetZIndex(s, Panel.GetZIndex(s) + 1));
        }

        internal void DoBringToFront()
        {
            // The maximum is taken over every thumb on the canvas. Selected thumbs are set equal
            // to it, not above it, so they tie with the current top thumb.
            var maxZIndex = this.DrawingSurface.PointsHostCanvas.Children.OfType<MapThumb>().Max(s => Panel.GetZIndex(s));
            var selectedThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().ToList();
            selectedThumbs.ForEach(s => Panel.SetZIndex(s, maxZIndex));
        }

        /// <summary>
        /// The first and last selected points stay fixed as the ends of the line and only the
        /// middle ones move. Example: with four points, mids holds points 1 and 2, and
        /// modifiedPoints[0] and [1] go to thumbs 1 and 2 through the i - 1 offset. At least three
        /// points are required.
        /// </summary>
        internal void DoAlignToLine()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
            var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToArray();
            var length = points.Count();
            if (points != null && points.Count() > 2)
            {
                var origin = points.First();
                var final = points.Last();
                var mids =  points.Skip(1).Take(length - 2).ToList();
                var modifiedPoints = AlignPointList.AlignToLine(origin, final, mids);
                for (int i = 1; i < selectedMapThumbs.Count() - 1; i++)
                {
                    selectedMapThumbs.ElementAt(i).AdjustPosition(modifiedPoints[i - 1].X, modifiedPoints[i - 1].Y, this.Scale);
                            
                }
                this.IsModified = true;
            }
        }

        internal void DoAlignLeft()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
            var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {
              
                // Every selected thumb gets the leftmost X. The 0 fills the Y argument of
                // AdjustPosition.
                var left = AlignPointList.GetLeftX(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(left, 0, this.Scale);
                }
               
                this.IsModified = true;
            }
        }

        internal void DoAlignHorzCenter()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
            var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {

                // All thumbs get the horizontal centre value computed from their coordinates, with
                // 0 passed for Y.
                var center = AlignPointList.GetCenterHoriz(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(center, 0, this.Scale);
                }

                this.IsModified = true;
            }
        }

        internal void DoAlignRight()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
            var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {

                // All thumbs get the rightmost X, with 0 passed for Y.
                var right = AlignPointList.GetRightX(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(right, 0, this.Scale);
                }

                this.IsModified = true;
            }
        }

        internal void DoAlignTop()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
             var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {

                // All thumbs get the top Y. Here X is the argument passed as 0.
                var top = AlignPointList.GetTopY(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(0, top, this.Scale);
                }

                this.IsModified = true;
            }
        }

        internal void DoAlignVertCenter()
        {
             var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
             var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {

                // All thumbs get the vertical centre value, with 0 passed for X.
                var center = AlignPointList.GetCenterVert(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(0, center, this.Scale);
                }

                this.IsModified = true;
            }   
        }

        internal void DoAlignBottom()
        {
            var selectedMapThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>();
             var points = selectedMapThumbs.Select(s => s.MapPointData.Coordinates).ToList();
            var length = points.Count();
            if (points != null && length > 1)
            {

                // All thumbs get the bottom Y, with 0 passed for X.
                var bottom = AlignPointList.GetBottomY(points);
                foreach (var s in selectedMapThumbs)
                {
                    s.AdjustPosition(0, bottom, this.Scale);
                }

                this.IsModified = true;
            }
        }

        #endregion Test Path

        #region IMapDesigner Interface

        public IEnumerable<DependencyObject> GetSelectedMapObjects()
        {
            // Points come from the selected thumbs and links from the selected connection visuals.
            // Both are cast to DependencyObject and joined with Union, which drops duplicates and
            // runs only when the caller enumerates the result.
            var selectedMapObjects = this.DrawingSurface.SelectedItems.OfType<MapThumb>()
            .Select<MapThumb, MapPoint>((mt) => mt.MapPointData).Cast<DependencyObject>().Union(this.DrawingSurface.SelectedItems.OfType<ConnectionVisual>()
            .Select((cv) => cv.DirectLink).Cast<DependencyObject>());
            return selectedMapObjects;
        }
        #endregion Public Interface

        #region Toolbar Commands
        public void Close()
        {
            // Each area and its provider are unsubscribed and closed first, so no image change can
            // reach a designer that is half torn down.
            foreach (var imageFileKV in this._ImageFilesDic)
            {
                var area = imageFileKV.Key;
                if (area != null)
                {
                    area.PropertyChanged -= this.area_PropertyChanged;
                    area.Close();
                }

                var provider = imageFileKV.Value;
                if(provider != null)
                {
                    provider.Close();
                    provider.PropertyChanged -= dp_PropertyChanged;
                }
            }

            this._ImageFilesDic.Clear();

            if (this._MapContainer != null)
            {
                this._MapContainer.PointActionCompleted -= _MapContainer_PointActionCompleted;
                this._MapContainer.MapLinkActionCompleted -= _MapContainer_MapLinkActionCompleted;
                this._MapContainer.Close();
            }

            // The canvas is closed before its request events are unsubscribed. After that the
            // surface, container and window are dropped and IsClosed is set.
            this.DrawingSurface.Close();

            this.DrawingSurface.RequestCreatePoint -= DrawingSurface_RequestCreatePoint;
              this.DrawingSurface.RequestConnectPoints -= DrawingSurface_RequestConnectPoints;
            if (this.DisplayDockWindow != null)
            {
                this.DisplayDockWindow.Content = null;
                this.DisplayDockWindow = null;
            }

            // This goes through the property setter, so listeners get a CurrentMapArea change to
            // null.
            this.CurrentMapArea = null;
            this._MapContainer = null;
            this.DrawingSurface = null;
            this.IsClosed = true;
        }

        public void DeleteSelectedItems()
        {
            if (this.DrawingSurface != null)
            {
                // In test mode nothing is deleted, but the selection is still cleared below.
                if (this.State != DesignerState.TestMode)
                {
                    // Points are removed with undo, one request per point. The selected connection
                    // visuals are then removed with undo, and each carries its visual so the
                    // completion handler can detach arches and delete it.
                    var selectedPointThumbs = this.DrawingSurface.SelectedItems.OfType<MapThumb>().Select(s => s.MapPointData).ToArray();
                    //send to container
                    RemovePointsFromMapArea(selectedPointThumbs, this._CurrentMapArea);

                    var selectedConnections = this.DrawingSurface.SelectedItems.OfType<ConnectionVisual>().ToArray();
                    this.RemoveConnections(selectedConnections, true);

                    this.DrawingSurface.PointsHostCanvas.InvalidateVisual();
                }

                this.DrawingSurface.UnSelectAll();
            }
        }
        
        /// <summary>
        /// The area must have been wired, because the dictionary indexer throws for an unknown key.
        /// Its position is read before the container removes it, and if it was current a neighbour
        /// is chosen. Example: removing B from [A,B,C] (index 1) selects A; removing A (index 0)
        /// selects B, which is now at index 0.
        /// </summary>
        public void RemoveMapArea(MapArea mapArea)
        {
            if (mapArea == null)
                return ;

            var provider = this._ImageFilesDic[mapArea];

            this.IsModified = true;

            mapArea.PropertyChanged -= area_PropertyChanged;
            provider.PropertyChanged -= dp_PropertyChanged;

            provider.Close();
            this._ImageFilesDic.Remove(mapArea);

            int index = this.MapAreaList.IndexOf(mapArea);

            this._MapContainer.RemoveMapArea(mapArea);

            var count = this.MapAreaList.Count;

            if (this._CurrentMapArea.Equals(mapArea))
            {
                if (count == 0)
                {
                    this._CurrentMapArea = null;
                    // SetCurrentMapArea with null resets the canvas and clears the background
                    // image.
                    this.SetCurrentMapArea((MapArea)null);
                    return;
                }

                if (index == 0)
                {
                    this.SetCurrentMapArea(this.MapAreaList[index]);
                    return;
                }

                index--;
                this.SetCurrentMapArea(this.MapAreaList[index]);
            }
        }

        public void ToggleNameVisisbilityForDestinationPoints(object param)
        {
            if (this.DrawingSurface != null && param != null)
            {
                bool isVisible = false;
                // An unparseable parameter leaves isVisible false, so names are hidden.
                Boolean.TryParse(param.ToString(), out isVisible);
                this.DrawingSurface.ToggleNameVisisbilityForDestinationPoints(isVisible);
            }
        }

        public void UpdateState(DesignerState newState)
        {
            // CreatePathPoints and LinkExistingPoints keep the current status text. Any state not
            // listed sets it to null.
            switch (newState)
            {
                case DesignerState.CreateInterestPoints:
                    this.DesignerStatusBar = Resources.StateInsertInterestPointMode;
                    break;
                case DesignerState.AddPathPointsAndLink:
                    this.DesignerStatusBar = Resources.StatePointsAndPaths;
                    break;
                case DesignerState.SelectMode:
                    this.DesignerStatusBar = Resources.StateSelectionMode;
                    break;
                case DesignerState.TestMode:
                    this.DesignerStatusBar = Resources.StateTestMode;
                    break;
                case DesignerState.CreatePathPoints:
                    break;
                case DesignerState.LinkExistingPoints:
                    break;
                default:
                    this.DesignerStatusBar = null;
                    break;
            }

            // The selection is cleared only when test mode is newly entered, so preview starts
            // with no start point picked by accident.
            if (newState == DesignerState.TestMode && newState != this._State)
            {
                this.DrawingSurface.UnSelectAll();
            }

            this._State = newState;
            this.DrawingSurface.UpdateDrawingState(null);
        }

        public void BeginTestMode()
        {
            this.UpdateState(DesignerState.TestMode);
        }

        #endregion Toolbar Commands

        #region Visual Elements

        public void CreatePointVisuals(MapArea mapArea)
        {
            if (mapArea == null)
                throw new ArgumentNullException("mapArea");

            // Thumbs are created for all of the area's points first, because the connection
            // visuals are built from the list of those thumbs.
            List<MapThumb> list = this.DrawingSurface.CreateManyPointsVisuals(mapArea.Points);
            this.DrawingSurface.AddVisualsToConnectionLayer(this.CreateConnectionVisuals(list, mapArea));
        }

        /// <summary>
        /// For each thumb, only links that start at its point are taken, so each link is visited
        /// once. The end thumb is found by matching EndId in the same list. A link whose end point
        /// has no thumb here gets no visual.
        /// </summary>
        public IEnumerable<ConnectionVisual> CreateConnectionVisuals(List<MapThumb> mapThumbs, MapArea mapArea)
        {
            if (mapThumbs == null)
                throw new ArgumentNullException("mapThumbs");

            if (mapArea == null)
                throw new ArgumentNullException("mapArea");


            List<ConnectionVisual> list = new List<ConnectionVisual>();
            foreach (var originThumb in mapThumbs)
            {
                //AREA
                foreach (var directLink in mapArea.GetMapLinks(originThumb.MapPointData).Where(c => c.StartId == originThumb.MapPointData.Id))
                {
                    ConnectionVisual conn = null;
                    var p = mapThumbs.Where(p1 => p1.MapPointData.Id.Equals(directLink.EndId)).FirstOrDefault();
                    if(p != null)
                    {
                        conn = ConnectionVisual.CreateConnectionVisual(originThumb, p, directLink);
                        if (conn != null)
                        {
                            list.Add(conn);
                        }
                    }
                    
                }
            }

            return list;
        }

        #endregion Visual Elements

        #region Map Area
        /// <summary>
        /// Nothing happens when no area has this index or when it is already current. The canvas is
        /// therefore not rebuilt for a repeated selection.
        /// </summary>
        internal void SetCurrentMapArea(int mapAreaIndex)
        {
            MapArea mapArea = this.MapAreaList.Where(s => s.MapAreaIndex == mapAreaIndex).FirstOrDefault();
            if(mapArea != null && !mapArea.Equals(this._CurrentMapArea))
            {
                this.SetCurrentMapArea(mapArea);
            }
        }

        internal void SetCurrentMapArea(MapArea mapAreaDefinition)
        {
            // The canvas is reset before anything else, so old thumbs and connections never stay
            // behind when the area changes or is cleared.
            this.DrawingSurface.ResetCanvas();

            if (this.MapAreaList.Count == 0 || mapAreaDefinition == null)
            {
                this._CurrentMapArea = null;
                this.DrawingSurface.SetMapImage(null, default(Size));

                return;
            }

            // Switching areas during test mode drops the pending start and end and marks the
            // calculator stale.
            if (this.State == DesignerState.TestMode)
            {
                this.IsUpTODateMapCalculator = false;
                this._StartTest = null;
                this._EndTest = null;
                this.DrawingSurface.UnSelectAll();
            }

            this.CurrentMapArea = mapAreaDefinition;
            // Scale reads DrawingSurface.Scale, so this writes the surface's own value back
            // through its setter.
            this.DrawingSurface.Scale = this.Scale;
            this.SetMapImageOnDrawingSurface(this.CurrentMapArea);
            this.CreatePointVisuals(this.CurrentMapArea);

            Keyboard.Focus(this.DrawingSurface);
        }

        internal void BuildGroup(MapPointGroup g, List<MapThumb> l)
        {
        }
        #endregion Map Area

        #region IPointReferenceResolver

        /// <summary>
        /// Builds an area that is not yet added to the container, with the next free index and a
        /// name made from MapAreaDefaultPrefix and that index, for example the prefix followed by "
        /// 3". AddNewMapArea is the step that adds it.
        /// </summary>
        internal MapArea GetTempMapArea()
        {
            MapArea area = new MapArea();
            area.MapAreaIndex = this._MapContainer.GetNextMapAreaIndex();
            area.Name = String.Format("{0} {1}", MapArea.MapAreaDefaultPrefix, area.MapAreaIndex);
            return area;
        }

        internal void AddNewMapArea(MapArea mapArea)
        {
            // The area is added and shown before WireMapArea pairs it with an image provider.
            this._MapContainer.AddMapArea(mapArea);
            this.SetCurrentMapArea(mapArea);
            this.WireMapArea(mapArea);
            this.IsModified = true;
        }

        internal void AddNewMapArea(IDataReference imageSource)
        {
            MapArea mapArea = null;
            // The container reports through its return value whether it created an area from the
            // image reference. On false nothing is shown, wired or marked modified.
            if(this._MapContainer.AddMapArea(imageSource, out mapArea))
            {
                this.SetCurrentMapArea(mapArea);
                this.WireMapArea(mapArea);
                this.IsModified = true;
            }
        }

        /// <summary>
        /// Wires every loaded area and then shows the first one. WireMapArea uses Dictionary.Add,
        /// so an area wired twice throws; this is meant to run once per loaded map.
        /// </summary>
        internal void BeginResolveReferences()
        {
            foreach (var mapArea in this.MapAreaList)
            {
               this.WireMapArea(mapArea);
            }


            if (this.MapAreaList.Count > 0)
            {
                this.SetCurrentMapArea(this.MapAreaList[0]);
            }
        }

        /// <summary>
        /// Creates the provider that follows this area's image reference and stores it under the
        /// area. RemoveMapArea and Close undo both subscriptions.
        /// </summary>
        private void WireMapArea(MapArea area)
        {
            area.PropertyChanged += area_PropertyChanged;

            var provider = new DataItemFileProvider();
            provider.PropertyChanged += dp_PropertyChanged;

            provider.SetDataReference(area.ImageSource);

            this._ImageFilesDic.Add(area, provider);       
        }

        private void dp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var provider = sender as DataItemFileProvider;
            if (e.PropertyName == "DataItemValueURI")
            {
                // The area is found from the provider by scanning the dictionary, because the map
                // is keyed by area and not by provider.
                MapArea mapArea = (from s in this._ImageFilesDic
                     where s.Value.Equals(provider)
                     select s.Key).FirstOrDefault();
                
                // Only the current area is redrawn. Changes to other areas are seen when they are
                // next shown.
                if (mapArea != null && this._CurrentMapArea == mapArea)
                {
                    this.SetMapImageOnDrawingSurface(this._CurrentMapArea);
                }
            }
        }

        /// <summary>
        /// When an area's ImageSource changes, its provider is pointed at the new reference. A
        /// later DataItemValueURI change from that provider leads dp_PropertyChanged to redraw.
        /// </summary>
        private void area_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImageSource")
            {
                var mapArea = sender as MapArea;
                var provider = this._ImageFilesDic[mapArea];
                provider.SetDataReference(mapArea.ImageSource);
            }
        }

        #endregion IPointReferenceResolver

        #region Edit Points

        private void AddPointOnMapArea(RequestActionMapPointArgs args, MapArea mapArea)
        {
            // New points are Path points in CreatePathPoints and AddInterestPointsAndLink states
            // and Interest points in any other state.
            MapPointType type = MapPointType.Interest;

            if (this.State == DesignerState.CreatePathPoints || this.State == DesignerState.AddInterestPointsAndLink)
            {
                type = MapPointType.Path;
            }

            var mapPoint = new MapPoint(args.Position, type);

            // The surface's own args go to the container as the request. The completion handler
            // casts UserState back to RequestActionMapPointArgs to set IsModified and select the
            // new point.
            args.NeedsUndo = true;

            this.MapContainer.AddPoint(mapPoint, mapArea, args);
        }

        /// <summary>
        /// Used by callers that pass a point they already built. A null area throws, which includes
        /// an unknown index coming from the overload below.
        /// </summary>
        internal void AddPointOnMapArea(MapPoint mappoint, MapArea mapArea, bool recordForUndo)
        {
            if (mappoint == null)
                throw new ArgumentNullException("mappoint");

            if (mapArea == null)
                throw new ArgumentNullException("mapArea");

            var args = new RequestActionMapPointArgs()
            {
                NeedsUndo = recordForUndo,
                Action = RequestedAction.RequestCreate,
            };


            this.MapContainer.AddPoint(mappoint, mapArea, args);
        }

        internal void AddPointOnMapArea(MapPoint mp, int mapAreaIndex, bool recordForUndo)
        {
            // No area with this index gives null, and the overload above then throws
            // ArgumentNullException.
            var mapArea = this.MapAreaList.FirstOrDefault(f => f.MapAreaIndex == mapAreaIndex);
            AddPointOnMapArea(mp, mapArea, recordForUndo );
        }

        private void RemovePointsFromMapArea(IEnumerable<MapPoint> pointList, MapArea mapArea)
        {
            foreach (MapPoint mapPoint in pointList)
            {
                RemovePointFromMapArea(mapPoint, mapArea, true);
            }
        }

        internal void RemovePointFromMapArea(MapPoint mpoint, MapArea mapArea, bool recordForUndo)
        {
            if (mpoint == null)
                throw new ArgumentNullException("mpoint");

            // With no area given, the first area whose Points contain this point is used. If none
            // does, null is passed on to the container.
            if (mapArea == null)
                mapArea = this.MapAreaList.FirstOrDefault(f => f.Points.Contains(mpoint));

            var args = new RequestActionMapPointArgs()
            {
                NeedsUndo = recordForUndo,
                Action = RequestedAction.RequestDelete,
            };

            this._MapContainer.RemovePoint(mpoint, mapArea, args);
        }

        /// <summary>
        /// Searches every area for the id. It returns the point that was found, or null when there
        /// is none, in which case nothing is removed.
        /// </summary>
        internal MapPoint RemovePointFromMapArea(Guid id, MapArea mapArea, bool recordForUndo)
        {
            var mp = this.FindMapPoint(id);
            if(mp != null)
            {
                this.RemovePointFromMapArea(mp, mapArea, recordForUndo);
            }

            return mp;
        }

        void _MapContainer_PointActionCompleted(object sender, MapPointEventArgs e)
        {
            MapPoint changedPoint = e.MapPoint;
            var info = e.UserState as RequestActionMapPointArgs;
            bool recordForUndo = false;
            bool selectNewCreatedPoint = false;

            // Only requests that carry args from this class mark the document modified and choose
            // whether the new point is selected.
            if (info != null)
            {
                this.IsModified = true;
                selectNewCreatedPoint = info.SetAsLastSelected;
                recordForUndo = info.NeedsUndo;
                
            }

            if (e.Action == MapContainerAction.Added)
            {
                // The new thumb then becomes the only selected item and takes focus, so follow-up
                // commands act on it.
                var newVisual = this.DrawingSurface.CreatePointVisual(changedPoint, selectNewCreatedPoint);
                this.DrawingSurface.UnSelectAll();
                newVisual.Focus();
                this.DrawingSurface.SelectedItems.Add(newVisual);

            }

            if(e.Action == MapContainerAction.Removed)
            {
                // Removal deletes the thumb by id. When the point is not on the current area's
                // canvas, the lookup has nothing to delete.
                this.DrawingSurface.DeleteThumb(e.MapPoint.Id);
            }
        }

        #endregion Edit Pointss

        #region Edit Links

        private void AddLinkInternal(XElement value)
        {
            // The link is rebuilt from XML and its endpoints are resolved by id across all areas.
            // A missing id leaves that endpoint null.
            var link = MapLink.LoadFromXML(value);

            link.StartPoint = this.FindMapPoint(link.StartId);
            link.EndPoint = this.FindMapPoint(link.EndId);

            this._MapContainer.AddMapLink(link);
        }

        private void AddConnection(RequestActionConnectionArgs args)
        {
            // A request where either thumb is missing is dropped without a call to the container.
            if (args.Origin == null || args.Head == null)
                return;

            MapPoint origin = args.Origin.MapPointData;
            MapPoint head = args.Head.MapPointData;
            
            args.NeedsUndo = true;
            // Links made on the canvas are always bidirectional. The args carry the Origin and
            // Head thumbs that the completion handler uses to build the visual.
            this._MapContainer.AddMapLink(origin, head, RouteDirection.Both, args);
        }

        #region Remove

        /// <summary>
        /// The visual travels in args.Visual so that the completion handler can detach both arch
        /// entries and delete it. A null link sends nothing to the container.
        /// </summary>
        private void RemoveConnection(MapLink conn, ConnectionVisual cv, bool needsUndo)
        {
            var args = new RequestActionConnectionArgs();
            args.NeedsUndo = needsUndo;
            args.Action = RequestedAction.RequestDelete;
            args.Visual = cv;

            if (conn != null)
            {
                this._MapContainer.RemoveMapLink(conn, args);
            }
        }

        private void RemoveConnections(IEnumerable<MapLink> connList, bool needsUndo)
        {
            foreach (MapLink c in connList)
            {
                // Removing by MapLink passes no visual, so any existing ConnectionVisual is not
                // deleted by the completion handler.
                RemoveConnection(c, null, needsUndo);
            }
        }

        private void RemoveConnections(IEnumerable<ConnectionVisual> visualList, bool needsUndo)
        {
            foreach (var conn in visualList)
            {
                RemoveConnection(conn.DirectLink, conn, needsUndo);
            }
        }

        private void RemoveLinkInternal(Guid Id, XElement value)
        {
            var origin = this.FindMapPoint(Id);
            if(origin != null)
            {
                // The XML supplies only the end id. The origin comes from the id parameter.
                var link = MapLink.LoadFromXML(value);

                var head = this.FindMapPoint(link.EndId);

                var originVisual = this.DrawingSurface.GetObjectWithId(origin.Id);
                ConnectionVisual conV = null;
                // If the head is null, the origin is not shown on the current area, or it has no
                // arch to the head, conV stays null and only the model link is removed. Null
                // request args also mean the completion handler does not touch visuals.
                if (originVisual != null && head != null)
                    originVisual.Arches.TryGetValue(head, out conV);

                this._MapContainer.RemoveMapLink(origin, head, null);
                // IsModified is set here because the null request args keep the completion handler
                // from setting it.
                this.IsModified = true;
                if(conV != null)
                {
                    this.DrawingSurface.DeleteConnectionVisual(conV);
                }
               
            }
        }

        void _MapContainer_MapLinkActionCompleted(object sender, MapLinkEventArgs e)
        {
            //when a map link is added or removed, we must update the UI
            var requestArgs = e.UserState as RequestActionConnectionArgs;
            bool needsUndo = false;

            if(requestArgs != null)
            {
                needsUndo = requestArgs.NeedsUndo;
                this.IsModified = true;
            }
            
            if (e.Action == MapContainerAction.Added )
            {
                // A visual is built only for requested links whose two ends lie in the current
                // area. Cross-area links and links added without args get no visual.
                if (requestArgs != null && e.MapLink.StartPoint.MapAreaIndex == e.MapLink.EndPoint.MapAreaIndex && 
                    e.MapLink.StartPoint.MapAreaIndex == this._CurrentMapArea.MapAreaIndex) //only interested in links in the current map area
                {
                    var conn = ConnectionVisual.CreateConnectionVisual(requestArgs.Origin, requestArgs.Head, e.MapLink);
                    if (conn != null)
                    {
                        this.DrawingSurface.AddVisualToConnectionLayer(conn);
                    }
                }
            }
            if (e.Action == MapContainerAction.Removed)
            {
                if (requestArgs != null && requestArgs.Visual != null)
                {
                    var conn = requestArgs.Visual as ConnectionVisual;
                    if (conn != null)
                    {
                        // Arches are removed from both thumbs first, so the arch lookups in
                        // Connect3Points and RemoveLinkInternal no longer find a deleted
                        // connection.
                        conn.Origin.Arches.Remove(conn.Head.MapPointData);
                        conn.Head.Arches.Remove(conn.Origin.MapPointData);
                        this.DrawingSurface.DeleteConnectionVisual(conn);
                    }
                }
            }
        }

        #endregion Remove

        #endregion

        #region callbacks

        /// <summary>
        /// Points clicked on the canvas always go to the current area.
        /// </summary>
        void DrawingSurface_RequestCreatePoint(object sender, RequestActionMapPointArgs e)
        {
            this.AddPointOnMapArea(e, this._CurrentMapArea);
        }

        void DrawingSurface_RequestConnectPoints(object sender, RequestActionConnectionArgs e)
        {
            this.AddConnection(e);
        }

        #endregion callbacks

        #region Find
        /// <summary>
        /// Search the MapPoint object given a graph id from any Map Area
        /// </summary>
        /// <param name="id">The unique identifier of the map graph point</param>
        /// <returns></returns>
        public MapPoint FindMapPoint(Guid id)
        {
            // Areas are searched in list order and the search stops at the first area with a
            // match. Because LINQ is lazy, later areas are not scanned.
            var mapPoint = this.MapAreaList.Select((s) => s.Points.FirstOrDefault((p) => p.Id == id)).FirstOrDefault((m) => m != null);
            return mapPoint;
        }

        /// <summary>
        /// Searches the map visual object given the graph point id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MapThumb FindPointVisual(Guid id)
        {
            // Only thumbs on the canvas are searched, so points of areas that are not shown give
            // null.
            MapThumb visual = this.DrawingSurface.PointsHostCanvas.Children.OfType<MapThumb>().FirstOrDefault(p => p.MapPointData.Id == id);
            return visual;
        }

        /// <summary>
        /// Searches a point on the current map area
        /// </summary>
        /// <param name="id">The unique identifier of the map graph point</param>
        public MapPoint FindMapPointOnCurrentMapArea(Guid id)
        {
            if (this.CurrentMapArea == null)
                return null;

            var mapPoint = (from s in this.CurrentMapArea.Points
                            where s.Id == id
                            select s).FirstOrDefault();
            return mapPoint;
        }

        /// <summary>
        /// Searches a point on a specified map area
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mapAreaIndex"></param>
        /// <returns></returns>
        public MapPoint FindMapPointOnMapArea(Guid id, int mapAreaIndex)
        {
            var mapArea = this.MapAreaList.Where(f => f.MapAreaIndex == mapAreaIndex).FirstOrDefault();
            if(mapArea == null)
                return null;

            var mapPoint = (from s in mapArea.Points
                            where s.Id == id
                            select s).FirstOrDefault();
            return mapPoint;
        }
        #endregion Find
        #region IMapPointHandler

        /// <summary>
        /// adds a point to a map area
        /// </summary>
        /// <param name="mp">the point compatible with other patform</param>
        /// <param name="mapAreaIndex">the index of the map area </param>
        public void AddMapPoint(MapPoint mp, int mapAreaIndex)
        {
            // Changes through this handler are not recorded for undo, and an unknown area index
            // throws from AddPointOnMapArea.
            this.AddPointOnMapArea(mp, mapAreaIndex, false);
        }

        /// <summary>
        /// removes a point from a map area
        /// </summary>
        /// <param name="id">the id of the point</param>
        /// <returns></returns>
        public MapPoint RemoveMapPoint(Guid id)
        {
            // A null area makes the removal look up the area that contains the point.
            return this.RemovePointFromMapArea(id, null, false);
        }

        /// <summary>
        /// removes the point from a map area
        /// </summary>
        /// <param name="mp">the point with its map area index info</param>
        public void RemoveMapPoint(MapPoint mp)
        {
            this.RemovePointFromMapArea(mp, null, false);
        }

        public void UpdateMapPoint(MapPoint mp)
        {
        }

        /// <summary>
        /// adds a link to a map area
        /// </summary>
        /// <param name="value"></param>
        public void AddLink(XElement value)
        {
            this.AddLinkInternal(value);
        }

        /// <summary>
        /// removes a link from a map area
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="value"></param>
        public void RemoveLink(Guid id, XElement value)
        {
            this.RemoveLinkInternal(id, value);
        }
        #endregion IMapPointHandler
        #region Notification

        internal void EnforcePointsCoordOnAreaSizeChange(MapArea area, double oldwidth, double oldHeight)
        {
            //map area size has changed: maybe we should update the points
            var isCurrent = this._CurrentMapArea == area;
            // The loop below runs only when both width and height grew. Any other size change
            // leaves the points untouched.
            bool isBigger = oldwidth < area.Width && oldHeight < area.Height;
            if (isBigger)
            {
                var mapPoints = this._MapContainer.GetAreaPoints(area);
                foreach (var point in mapPoints)
                {
                    // Coordinates is a value type, so the clamped copy has to be assigned back to
                    // the point for the change to take effect.
                    var coord = point.Coordinates;

                    if(coord.X > area.Width)
                    {
                        coord.X = area.Width - 1;
                    }
                    if(point.Coordinates.Y  > area.Height)
                    {
                        coord.Y = area.Height - 1;
                    }

                    point.Coordinates = coord;

                    if (isCurrent)
                    {
                        // Only the current area has thumbs on the canvas. Each one gets a
                        // zero-offset Move at the current scale.
                        var thumb = this.DrawingSurface.GetObjectWithId(point.Id);
                        thumb.Move(0, 0, this.Scale);
                    }
                }
             }

            //re-draw image
            if (isCurrent)
            {
                this.SetMapImageOnDrawingSurface(this._CurrentMapArea);
            }
        }
            
        /// <summary>
        /// Subscriptions are forwarded to the private event so that OnNotifyPropertyChanged can
        /// raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged += value;
            }
            remove
            {
                this._PropertyChanged -= value;
            }
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        private void OnNotifyPropertyChanged(String propertyName)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion Notification

        private void UpdateModifiedStatus(bool value)
        {
            if (this.DisplayDockWindow != null)
            {
                if (value)
                {
                    // A modified document shows an asterisk after its name, for example "Plan"
                    // becomes "Plan*".
                    this.DisplayDockWindow.Header = String.Format(CultureInfo.InvariantCulture, "{0}*", this.DisplayName);
                }
                else
                {
                    this.DisplayDockWindow.Header = this.DisplayName;
                }
            }
        }

        private void SetMapImageOnDrawingSurface(MapArea mapAreaDefinition)
        {
            if(mapAreaDefinition == null)
            {
               DialogManager.ShowMsgBoxWarning(Resources.CouldNotOpenImageMapAreaIsNull);
               return;
            }

            Uri uri = null;
            if (mapAreaDefinition.ImageDataItem != null)
            {
                // Only a Uri value is used. Any other value leaves uri null, and the map is drawn
                // without an image.
                uri = mapAreaDefinition.ImageDataItem.Value as Uri;
            }

            var mapSize = new Size(mapAreaDefinition.Width, mapAreaDefinition.Height);

            BitmapImage image = null;

            if (IsValid(uri))
            {
                try
                {
                    image = new BitmapImage(uri);
                   // An area with zero width or height takes its size from the image, so a new
                   // area fits its picture. A stored nonzero size wins over the image size.
                   if(mapAreaDefinition.Height == 0 || mapAreaDefinition.Width == 0)
                   {
                       mapAreaDefinition.Height = image.Height;
                       mapAreaDefinition.Width = image.Width;
                   }
                    mapSize = new Size(mapAreaDefinition.Width, mapAreaDefinition.Height);
                }
                catch (Exception ex)
                {
                    // A failed load shows the exception text and leaves image null. SetMapImage
                    // still runs with the area's stored size.
                    string msg = String.Format(CultureInfo.InvariantCulture, Resources.CouldNotOpenSourceImage, ex.Message);
                    DialogManager.ShowMsgBoxWarning(msg);
                }
            }

            this.DrawingSurface.SetMapImage(image, mapSize);
        }


        private bool IsValid(Uri uri)
        {
            if (uri == null)
                return false;

            // Only absolute URIs whose LocalPath names an existing file pass. A relative URI is
            // rejected without touching the disk.
            if (uri.IsAbsoluteUri && File.Exists(uri.LocalPath))
                return true;

            return false;
        }
    }
}
