/*
 * Wraps a WPF Timeline and its nested TimelineGroup children in a tree of dependency-object
 * adapters that the timeline editor binds to. Each adapter mirrors begin time, duration, name,
 * lock and visibility, pushes user edits to the model through ITimelineManager, and listens to its
 * zone for model changes. Three flags keep the two directions from feeding back: _IgnoreUpdate
 * stops values read from the model being written back, _IgnoreDown stops a parent rescaling its
 * children while it fits itself to them, and _IgnoreUp stops children asking the parent to refit
 * while the parent is moving them. Close detaches the zone handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// One node of the timeline tree; the parent link is set and cleared by the parent's children
    /// collection, not by the constructor.
    /// </summary>
    public class TimelineAdapter : DependencyObject
    {
        #region Dependents

        /// <summary>
        /// The change callback writes the new duration to the manager, stretches unlocked children
        /// by the same ratio and asks the parent to refit.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
                    DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(TimelineAdapter), new PropertyMetadata(TimeSpan.Zero, DurationPropertyChanged));
        /// <summary>
        /// AddOwner reuses the identity of Timeline.BeginTimeProperty but gives this type its own
        /// default and change callback.
        /// </summary>
        public static readonly DependencyProperty BeginTimeProperty =
                    Timeline.BeginTimeProperty.AddOwner(typeof(TimelineAdapter), new PropertyMetadata(TimeSpan.Zero, BeginTimePropertyChanged));
        /// <summary>
        /// The change callback forwards user changes to the manager's SetLocked, and only for zone
        /// timelines.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
                    DependencyProperty.Register("IsLocked", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(false, IsLockedPropertyChanged));
        public static readonly DependencyProperty NameProperty =
                    DependencyProperty.Register("Name", typeof(string), typeof(TimelineAdapter), new UIPropertyMetadata(string.Empty));


        internal static readonly DependencyProperty IsExpandedProperty =
                    DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsSelectedProperty =
                DependencyProperty.Register("IsSelected", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(false));

        internal static readonly DependencyProperty TimelineTypeProperty =
                        DependencyProperty.Register("TimelineType", typeof(TimelineType), typeof(TimelineAdapter), new UIPropertyMetadata(TimelineType.Animation));
        /// <summary>
        /// The change callback forwards user changes to the manager's SetVisible, and only for zone
        /// timelines.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
                        DependencyProperty.Register("Visible", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(true, VisiblePropertyChanged));
        public static readonly DependencyProperty IsCanvasProperty =
                        DependencyProperty.Register("IsCanvas", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(false));
        public static readonly DependencyProperty InEditModeProperty =
                        DependencyProperty.Register("InEditMode", typeof(bool), typeof(TimelineAdapter), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ErrorMessageProperty =
                        DependencyProperty.Register("ErrorMessage", typeof(string), typeof(TimelineAdapter), new UIPropertyMetadata(null));
        
        #endregion

        #region Events

        /// <summary>
        /// Raised only by the root adapter, because SortingPropHasChanged hands the notification up
        /// to the top of the tree.
        /// </summary>
        private event PropertyChangedEventHandler _SortingPropertyHasChanged;
        public event PropertyChangedEventHandler SortingPropertyHasChanged
        {
            add { _SortingPropertyHasChanged += value; }
            remove { _SortingPropertyHasChanged -= value; }
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Is TimelineAdapter of Canvas element.
        /// </summary>
        public bool IsCanvas
        {
            get { return (bool)GetValue(IsCanvasProperty); }
            set { SetValue(IsCanvasProperty, value); }
        }

        /// <summary>
        /// Gets possibility minimum duration of the element.
        /// </summary>
        public TimeSpan MinDuration
        {
            // Computed on every read by walking the whole subtree.
            get { return CalculateMinDuration(); }
        }

        /// <summary>
        /// Gets possibility maximum duration of the element.
        /// </summary>
        public TimeSpan MaxDuration
        {
            // Computed on every read by walking up the ancestors.
            get { return CalculateMaxParentDuration(); }
        }
        
        /// <summary>
        /// Element of descendants.
        /// </summary>
        public ObservableCollection<TimelineAdapter> Children
        {
            get { return _Children; }
        }

        /// <summary>
        /// The visibility of adapter.
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Select flag.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Flag of expanded for element.
        /// </summary>
        internal bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        
        /// <summary>
        /// Duration is elements.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        
        /// <summary>
        /// Begin time for element.
        /// </summary>
        public TimeSpan BeginTime
        {
            get { return (TimeSpan)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }
        
        /// <summary>
        /// Flag of locked for element.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// Name for element.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public bool InEditMode
        {
            get { return (bool)GetValue(InEditModeProperty); }
            set { SetValue(InEditModeProperty, value); }
        }

        /// <summary>
        /// The collection-changed handler keeps each child's parent link current and refits this
        /// adapter on every change.
        /// </summary>
        private ObservableCollection<TimelineAdapter> _Children = new ObservableCollection<TimelineAdapter>();
        public TimelineAdapter Parent
        {
            get { return _Parent; }
        }
        
        public Timeline Timeline
        {
            get { return _Timeline; }
        }
        
        internal TimelineType TimelineType
        {
            get { return (TimelineType)GetValue(TimelineTypeProperty); }
            set { SetValue(TimelineTypeProperty, value); }
        }

        internal ITimelineManager Manager { get; private set; }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        #endregion

        #region Constructed

        /// <summary>
        /// Build a adapter.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="timeline"></param>
        internal TimelineAdapter(ITimelineManager manager, Timeline timeline)
        {
            // While set, the property callbacks below neither write the model's own values back to
            // the manager nor trigger any parent refit.
            _IgnoreUpdate = true;
            Manager = manager;
            // Subscribed before any children are added, so that each Add links the child and calls
            // UpdateTime. During construction this adapter has no parent yet, so UpdateTime does
            // not shift children; it only resizes Duration to the children's latest end.
            _Children.CollectionChanged += _Children_CollectionChanged;
            _Timeline = timeline;
            // A null BeginTime becomes zero.
            BeginTime = timeline.BeginTime.GetValueOrDefault();
            // Duration.TimeSpan throws when the duration is Automatic or Forever, so the timeline
            // must carry an explicit span.
            Duration = timeline.Duration.TimeSpan;

            if (timeline is ZoneTimeline)
            {
                var zt = timeline as ZoneTimeline;
                Name = zt.Zone.Name;
                IsLocked = zt.Zone.IsLocked;
                Visible = zt.Zone.Visible;
                var shapeZone = zt.Zone as ShapeZone;
                // The starting shape is kept so that the first Shape change can record its old
                // value for undo.
                if (shapeZone != null) _LastShape = shapeZone.Shape;

                // Close removes this subscription.
                zt.Zone.PropertyChanged += Zone_PropertyChanged;

                var group = zt.Zone as ContainerZone;

                if (group != null)
                {
                    TimelineType = TimelineType.Group;
                    // A container zone with no parent zone is the canvas root; it is shown under
                    // the resource name instead of the zone's name.
                    IsCanvas = group.Parent == null;
                    if (IsCanvas)
                    {
                        Name = Design.Properties.Resources.Canvas;
                    }
                }
                else
                {
                    TimelineType = TimelineType.Zone;
                }
            }
            else
            {
                // animation
                Name = timeline.Name;
            }

            // Null for timelines that are not groups, and UpdateTimelineTree then has nothing to
            // reconcile.
            _TimelineGroup = timeline as TimelineGroup;

            if (_TimelineGroup != null)
            {
                foreach (Timeline child in _TimelineGroup.Children)
                {
                    // Recursive: each child adapter builds its own subtree before it is linked
                    // here.
                    _Children.Add(new TimelineAdapter(Manager, child));
                }
            }
            _IgnoreUpdate = false;
        }
        
        /// <summary>
        /// Copies zone changes into the adapter under _IgnoreUpdate, so they are not sent back to
        /// the manager. Because the property callbacks then do nothing, the parent refit has to be
        /// called by hand for time changes.
        /// </summary>
        private void Zone_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var z = sender as BaseZone;
            switch(e.PropertyName)
            {
                case "Name":
                    // The canvas keeps its resource name and never asks for re-sorting.
                    if (IsCanvas) return;
                    _IgnoreUpdate = true;
                    Name = z.Name;
                    // Bubbles up to the root, which raises SortingPropertyHasChanged so the view
                    // can re-sort.
                    SortingPropHasChanged(e.PropertyName);
                    _IgnoreUpdate = false;
                    break;
                case "ZIndex":
                    if (IsCanvas) return;
                    SortingPropHasChanged(e.PropertyName);
                    break;
                case "BeginTime":
                    _IgnoreUpdate = true;
                    BeginTime = z.BeginTime;
                    _IgnoreUpdate = false;

                    if (_Parent != null)
                    {
                        var zoneTimeline = Timeline as ZoneTimeline;
                        // A zone with no parent zone does not refit the parent adapter.
                        if (zoneTimeline != null && z.Parent == null) return;

                        _Parent.UpdateTime();
                    }
                    break;
                case "Duration":
                    _IgnoreUpdate = true;
                    Duration = z.Duration.TimeSpan;
                    _IgnoreUpdate = false;
                    if (_Parent != null)
                        _Parent.UpdateTime();
                    break;
                case "IsLocked":
                    _IgnoreUpdate = true;
                    IsLocked = z.IsLocked;
                    _IgnoreUpdate = false;
                    break;
                case "Visible":
                    _IgnoreUpdate = true;
                    Visible = z.Visible;
                    _IgnoreUpdate = false;
                    break;
                case "Shape":

                    var designer = Manager as LayoutDesigner;
                    var zone = sender as ShapeZone;

                    // The previous shape is the one last seen on the zone; it is kept current
                    // even while undoing or redoing.
                    ShapeType? originalValue = _LastShape;
                    if (zone != null) _LastShape = zone.Shape;

                    // No undo entry is added while undo or redo replays the change, so replaying
                    // does not record it again, and none is added unless the manager is a
                    // LayoutDesigner.
                    if (designer == null || zone == null || designer.UndoManager.IsUndoing || designer.UndoManager.IsRedoing)
                        break;

                    // Captures the zone, the shape property and both shape values so the change
                    // can be undone.
                    var pa = designer.GetPropertyChangedUndoAction(zone, ShapeZone.ShapeTypeProperty, originalValue, zone.Shape);
                    Manager.CurrentDesign.UndoManager.Add(pa);
                    break;
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Only Add and Remove touch the parent links; Reset, Replace and Move leave them as they
        /// are but still refit this adapter.
        /// </summary>
        void _Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (TimelineAdapter ta in e.NewItems)
                {
                    ta._Parent = this;
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (TimelineAdapter ta in e.OldItems)
                {
                    ta._Parent = null;
                }
            }
            UpdateTime();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calculates possibility minimum duration of the element.
        /// </summary>
        /// <returns></returns>
        private TimeSpan CalculateMinDuration()
        {
            if (_Children.Count > 0)
            {
                // Takes the largest of the children's own minimums, which recurses down the tree.
                TimeSpan min = _Children.Max(t => t.MinDuration);
                var locked = _Children.Where(t => t.IsLocked);

                if (locked.Any())
                {
                    // A locked child keeps its span, so this element must last at least until the
                    // latest locked child ends.
                    var _duration = locked.Max(t => t.BeginTime + t.Duration);
                    if (_duration > min) return _duration;
                }

                return min;
            }

            return new TimeSpan(0);
        }

        /// <summary>
        /// Calculates maximum duration of the parent element if isn't locked and shares itself if locked.
        /// </summary>
        /// <returns></returns>
        private TimeSpan CalculateMaxParentDuration()
        {
            if (_Parent != null)
            {
                if (_Parent.IsLocked)
                    return _Parent.Duration;

                return _Parent.MaxDuration;
            }
            return TimeSpan.MaxValue;
        }
        
        /// <summary>
        /// Gets natural lifetime of the element.
        /// </summary>
        /// <param name="timeline"></param>
        /// <returns></returns>
        private static TimeSpan GetNaturalDuration(Timeline timeline)
        {
            var maxDuration = new TimeSpan(0);

            if (timeline.Duration.HasTimeSpan)
            {
                return timeline.Duration.TimeSpan;
            }

            if (timeline.Duration == System.Windows.Duration.Automatic)
            {
                if (timeline is TimelineGroup)
                {
                    foreach (Timeline child in (timeline as TimelineGroup).Children)
                    {
                        TimeSpan span = GetNaturalDuration(child);
                        span += child.BeginTime.GetValueOrDefault();
                        if (span > maxDuration)
                        {
                            maxDuration = span;
                        }
                    }
                }
            }
            return maxDuration;
        }
        
        /// <summary>
        /// Does nothing while values come from the model.
        /// </summary>
        private static void IsLockedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineAdapter ta = d as TimelineAdapter;
            if (!ta._IgnoreUpdate)
            {
                bool value = (bool)e.NewValue;
                ZoneTimeline zt = ta.Timeline as ZoneTimeline;
                if (zt != null)
                    ta.Manager.SetLocked(zt.Zone, value);
            }
        }
        
        private static void DurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineAdapter ta = d as TimelineAdapter;

            TimeSpan newValue = (TimeSpan)e.NewValue;
            TimeSpan oldValue = (TimeSpan)e.OldValue;

            ta.OnDurationChanged(newValue, oldValue);
        }

        /// <summary>
        /// Only user-driven changes get here with _IgnoreUpdate clear. The manager may refuse to
        /// take the new duration, but the children are still rescaled and the parent is still
        /// refitted.
        /// </summary>
        private void OnDurationChanged(TimeSpan newDuration, TimeSpan oldDuration)
        {
            if (!_IgnoreUpdate)
            {
                if (Manager.CanSetTimelineDuration(_Timeline))
                {
                    Manager.SetTimelineDuration(_Timeline, new Duration(newDuration));
                }

                if (!_IgnoreDown)
                {
                    // For example, going from 4s to 6s gives a ratio of 1.5, so an unlocked child
                    // at 2s lasting 1s moves to 3s and lasts 1.5s. If the old duration was zero,
                    // the ratio is infinity and no child is changed.
                    double ratio = newDuration.TotalSeconds / oldDuration.TotalSeconds;
                    foreach (TimelineAdapter child in Children)
                    {
                        if (!child.IsLocked && ratio != double.PositiveInfinity)
                        {
                            // Stops the child's setters from refitting this adapter in the middle
                            // of the loop. The child still writes its new values to the manager
                            // and rescales its own children in turn.
                            child._IgnoreUp = true;
                            child.BeginTime = TimeSpan.FromSeconds(child.BeginTime.TotalSeconds * ratio);
                            child.Duration = TimeSpan.FromSeconds(child.Duration.TotalSeconds * ratio);
                            child._IgnoreUp = false;
                        }
                    }
                }

                // Skipped when the parent itself set this duration, as in the parent's rescaling
                // loop or in UpdateTime.
                if (!_IgnoreUp)
                {
                    if (_Parent != null)
                    {
                        _Parent.UpdateTime();
                    }
                }
            }
        }
        
        /// <summary>
        /// Fits this adapter to the extent of its children. For example, children at 2s and 3s
        /// lasting 1s and 4s give minBegin 2s and maxEnd 7s; a nested adapter moves them to 0s and
        /// 1s, adds 2s to its BeginTime and sets Duration to 5s. The root sets Duration to 7s and
        /// leaves its children where they are.
        /// </summary>
        private void UpdateTime()
        {
            TimeSpan minBegin = TimeSpan.MaxValue;
            TimeSpan maxEnd = TimeSpan.MinValue;
            TimeSpan possibleEnd;
            foreach (TimelineAdapter child in _Children)
            {
                if (child.BeginTime < minBegin)
                {
                    minBegin = child.BeginTime;
                }
                possibleEnd = child.Duration + child.BeginTime;
                if (possibleEnd > maxEnd)
                {
                    maxEnd = possibleEnd;
                }
            }

            // The root never moves its children; its time axis starts at zero.
            if (_Parent == null)
                minBegin = new TimeSpan(0);
            else
            {
                TimeSpan span;
                foreach (TimelineAdapter child in _Children)
                {
                    // Shifting a child must not call back into this method through the child's
                    // BeginTime callback.
                    child._IgnoreUp = true;
                    span = child.BeginTime - minBegin;
                    if (span.TotalMilliseconds < 0)
                        span = new TimeSpan(0);
                    child.BeginTime = span;
                    child._IgnoreUp = false;
                }
            }

            // With no children, the span falls to the 1 ms floor below.
            if (_Children.Count == 0) maxEnd = minBegin = new TimeSpan(0);

            // Keeps each child's absolute time the same after the shift. When the value changes,
            // the BeginTime callback may refit the parent in turn, so a change can travel up to
            // the root.
            BeginTime = BeginTime + minBegin;

            // Fitting this adapter to its children must not stretch those same children again in
            // OnDurationChanged.
            _IgnoreDown = true;
            TimeSpan _span = maxEnd - minBegin;
            // Spans that truncate to 0 ms become 1 ms, so the duration is never zero.
            if ((int)_span.TotalMilliseconds == 0)
                _span = TimeSpan.FromMilliseconds(1);
            Duration = _span;
            _IgnoreDown = false;
        }

        /// <summary>
        /// Writes user-driven begin times to the manager when it allows it, then refits the parent
        /// unless the parent is the one moving this child.
        /// </summary>
        private static void BeginTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineAdapter ta = d as TimelineAdapter;
            
            TimeSpan newValue = (TimeSpan)e.NewValue;

            if (!ta._IgnoreUpdate)
            {
                if (ta.Manager.CanSetTimelineBeginTime(ta._Timeline))
                {
                    ta.Manager.SetTimelineBeginTime(ta._Timeline, newValue);
                }
                
                if (!ta._IgnoreUp)
                {
                    if (ta._Parent != null)
                    {
                        ta._Parent.UpdateTime();
                    }
                }
            }
        }

        private static void VisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineAdapter ta = d as TimelineAdapter;
            if (!ta._IgnoreUpdate)
            {
                bool value = (bool)e.NewValue;
                ZoneTimeline zt = ta.Timeline as ZoneTimeline;
                if (zt != null)
                    ta.Manager.SetVisible(zt.Zone, value);
            }
        }
        
        /// <summary>
        /// Notifications climb to the root, so handlers attached to a non-root adapter never fire.
        /// </summary>
        protected void SortingPropHasChanged(string propname)
        {
            if(_Parent != null)
            {
                _Parent.SortingPropHasChanged(propname);
                return;
            }
            if (_SortingPropertyHasChanged != null)
                _SortingPropertyHasChanged.Invoke(this, new PropertyChangedEventArgs(propname));
        }

        /// <summary>
        /// Checks the ZoneName for validity and other Zone commitments.
        /// </summary>
        public bool CommitName(bool accept)
        {
            var z = Timeline as ZoneTimeline;
            if (!accept)
            {
                if (z != null)
                    Name = z.Zone.Name;
                else
                    Name = Timeline.Name;

                return true;
            }
            else
            {
                if (z != null && !IsCanvas)
                {
                    if (Manager.CanSetProperty(z.Zone, BaseZone.NameProperty))
                    {
                        try
                        {
                            Manager.SetProperty(z.Zone, BaseZone.NameProperty, Name);
                            // The error message is cleared only after a successful commit.
                            ErrorMessage = null;

                            return true;
                        }
                        catch (ZoneNameConflictException)
                        {
                            ErrorMessage = Daltemex.Presentation.Design.Resources.Timeline.Error_Msg_UniqueZoneName;
                        }
                        catch (InvalidOperationException)
                        {
                            ErrorMessage = Daltemex.Presentation.Design.Resources.Timeline.Error_Msg_UniqueZoneName;
                        }
                    }
                    else
                    {
                        ErrorMessage = Daltemex.Presentation.Design.Resources.Timeline.Error_Msg_ZoneLocked;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Same object as _Timeline when it is a group, and null otherwise.
        /// </summary>
        TimelineGroup _TimelineGroup;
        TimelineAdapter _Parent;
        Timeline _Timeline;
        bool _IgnoreUp;
        bool _IgnoreDown;
        bool _IgnoreUpdate;
        /// <summary>
        /// Last shape seen on the zone; it supplies the old value for undo.
        /// </summary>
        ShapeType? _LastShape;

        /// <summary>
        /// Brings the direct children in line with the group's current children without rebuilding
        /// the children that stay. Each removal or addition calls UpdateTime while _IgnoreUpdate is
        /// clear, so fitted values can reach the manager; the final reload then resets this
        /// adapter's own begin time and duration from the model.
        /// </summary>
        public void UpdateTimelineTree()
        {
            if (_TimelineGroup != null)
            {
                for (int i = 0; i < _Children.Count; ++i)
                {
                    var child = _Children[i];
                    if (!_TimelineGroup.Children.Contains(child._Timeline))
                    {
                        // Stepping i back stops the element that slides into this slot after
                        // RemoveAt from being skipped.
                        _Children.RemoveAt(i);
                        --i;
                        // Detaches the removed adapter's zone handler; that adapter's descendants
                        // are not closed.
                        child.Close();
                    }
                }
                foreach (Timeline timeline in _TimelineGroup.Children)
                {
                    var child = _Children.FirstOrDefault(t => t._Timeline == timeline);
                    if (child == null)
                    {
                        // New adapters are added at the end, whatever their position in the group.
                        _Children.Add(new TimelineAdapter(Manager, timeline));
                    }
                }
            }
            _IgnoreUpdate = true;
            BeginTime = Timeline.BeginTime.GetValueOrDefault();
            Duration = Timeline.Duration.TimeSpan;
            _IgnoreUpdate = false;
        }

        /// <summary>
        /// Only this adapter's own zone handler is removed; children have to be closed on their
        /// own.
        /// </summary>
        public void Close()
        {
            var ztime = _Timeline as ZoneTimeline;
            if (ztime != null)
            {
                ztime.Zone.PropertyChanged -= Zone_PropertyChanged;
            }
        }
        
        #endregion
    }
}
