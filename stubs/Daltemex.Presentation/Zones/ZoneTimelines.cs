// Stand-in for the layout engine's zone timelines (Daltemex.Presentation.ZoneTimeline, Daltemex.Presentation.
// TimeManager): each zone's place in the layout's time, as a WPF timeline whose begin time and duration follow the
// zone's (a container's timeline holds its children's), the change notices the designer's timeline listens to, and the
// clock the designer seeks to preview a moment of the layout. The renderer's animation is not rebuilt: seeking only
// records the moment.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Zones
{
    public abstract partial class BaseZone : INotifyPropertyChanged
    {
        ZoneTimeline _Timeline;

        /// <summary>Raised with the name of each of the zone's properties that changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The zone's timeline, kept in step with its begin time, duration and children.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ZoneTimeline Timeline
        {
            get
            {
                if (_Timeline == null)
                {
                    _Timeline = new ZoneTimeline(this);
                    var container = this as ContainerZone;
                    if (container != null)
                    {
                        foreach (var child in container.Children)
                            _Timeline.Children.Add(child.Timeline);
                        container.Children.CollectionChanged += (sender, e) => OnChildrenChanged();
                    }
                    Root.RefreshTimes();
                }
                return _Timeline;
            }
        }

        BaseZone Root
        {
            get
            {
                BaseZone root = this;
                while (root.Parent != null)
                    root = root.Parent;
                return root;
            }
        }

        partial void OnZonePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == BeginTimeProperty || e.Property == DurationProperty)
                Root.RefreshTimes();
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(e.Property.Name));
        }

        /// <summary>Tells the listeners that a property changed (one that is no dependency property, or the z-order).</summary>
        protected internal void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the timelines of this zone and the zones below it: a set duration is kept; an automatic one lasts, for a
        /// container, until its last child ends and, for another zone, until its container ends.
        /// </summary>
        internal void RefreshTimes()
        {
            RefreshTimes(null);
        }

        void RefreshTimes(TimeSpan? parentSpan)
        {
            var container = this as ContainerZone;
            TimeSpan span;
            if (Duration.HasTimeSpan)
                span = Duration.TimeSpan;
            else if (container != null)
                span = container.Children.Select(c => c.BeginTime + (c.Duration.HasTimeSpan ? c.Duration.TimeSpan : TimeSpan.Zero))
                    .DefaultIfEmpty(TimeSpan.Zero).Max();
            else
                span = parentSpan.HasValue && parentSpan.Value > BeginTime ? parentSpan.Value - BeginTime : TimeSpan.Zero;
            if (_Timeline != null)
            {
                _Timeline.BeginTime = BeginTime;
                _Timeline.Duration = new Duration(span);
            }
            if (container != null)
                foreach (var child in container.Children)
                    child.RefreshTimes(span);
        }

        /// <summary>A container's timeline gains and loses its children's timelines as they are added and removed.</summary>
        void OnChildrenChanged()
        {
            var container = this as ContainerZone;
            if (_Timeline != null && container != null)
            {
                _Timeline.Children.Clear();
                foreach (var child in container.Children)
                    _Timeline.Children.Add(child.Timeline);
            }
            Root.RefreshTimes();
        }
    }
}

namespace Daltemex.Presentation
{
    /// <summary>A zone's timeline: it begins when the zone begins and lasts as long (a container's holds its children's).</summary>
    public class ZoneTimeline : ParallelTimeline
    {
        public ZoneTimeline(BaseZone zone)
        {
            if (zone == null)
                throw new ArgumentNullException("zone");
            Zone = zone;
        }

        public BaseZone Zone { get; private set; }

        protected override Freezable CreateInstanceCore()
        {
            return new ZoneTimeline(Zone);
        }
    }
}
