/*
 * Holds a playback position for a timeline in the read-only CurrentTime dependency property and
 * passes each new position to a TimeManager. Assigning Timeline shuts down any existing
 * TimeManager. A new one is created only when the timeline is a ZoneTimeline, and it is then
 * seeked to the position already stored. PositionClock clamps the requested position to the
 * timeline's fixed duration, stores it and seeks the manager if there is one.
 */
using System;
using Daltemex.Presentation.Transitions;
using Annotations;
using Timeline = System.Windows.Media.Animation.Timeline;
using DependencyObject = System.Windows.DependencyObject;
using DependencyProperty = System.Windows.DependencyProperty;
using DependencyPropertyChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;
using DependencyPropertyKey = System.Windows.DependencyPropertyKey;
using PropertyMetadata = System.Windows.PropertyMetadata;
using TimeSpan = System.TimeSpan;
using UIPropertyMetadata = System.Windows.UIPropertyMetadata;

namespace Daltemex.Presentation.Design
{
    public class ClockController : DependencyObject
    {
        /// <summary>
        /// The underlying Timeline to which this clock is attached.
        /// </summary>
        [NotNull]
        private Timeline _Timeline;
        /// <summary>
        /// Assigning the instance already held does nothing; a different instance rebuilds the
        /// TimeManager.
        /// </summary>
        internal Timeline Timeline
        {
            get
            {
                return _Timeline;
            }
            set
            {
                if (_Timeline != value)
                {
                    _Timeline = value;
                    OnTimelineChanged();
                }
            }
        }

        private void OnTimelineChanged()
        {
            // The previous manager is shut down and dropped first. A null or non-ZoneTimeline
            // timeline therefore leaves no manager, and PositionClock then only updates
            // CurrentTime.
            if (_TimeManager != null)
            {
                _TimeManager.Shutdown();
                _TimeManager = null;
            }

            var zoneTimeline = _Timeline as ZoneTimeline;
            if (zoneTimeline != null)
            {
                _TimeManager = new TimeManager(zoneTimeline);
                // The new manager starts at the current CurrentTime, so swapping timelines keeps
                // the clock position.
                RecreateClock();
            }
        }

        /// <summary>
        /// CurrentTime Read-Only Property
        /// </summary>
        [NotNull]
        public static readonly DependencyProperty CurrentTimeProperty;
        /// <summary>
        /// Only this class holds the key, so outside code can read CurrentTime but cannot set it.
        /// </summary>
        [NotNull]
        private static readonly DependencyPropertyKey CurrentTimePropertyKey;
        public TimeSpan CurrentTime
        {
            get
            {
                return (TimeSpan)GetValue(CurrentTimeProperty);
            }
            private set
            {
                SetValue(CurrentTimePropertyKey, value);
            }
        }

        [CanBeNull]
        private TimeManager _TimeManager;

        static ClockController()
        {
            CurrentTimePropertyKey = DependencyProperty.RegisterReadOnly(
                "CurrentTime",
                typeof(TimeSpan),
                typeof(ClockController),
                new UIPropertyMetadata(TimeSpan.Zero));

            CurrentTimeProperty = CurrentTimePropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Requires a ZoneTimeline to have been assigned; with no manager, _TimeManager is null and
        /// this call throws NullReferenceException.
        /// </summary>
        public void RecreateClock()
        {
            _TimeManager.Seek(CurrentTime);
        }

        public void PositionClock(TimeSpan clockPosition)
        {
            // Only the upper bound is applied, and only when the duration is a concrete TimeSpan
            // (not Automatic or Forever). For example, a 10 s duration and a 12 s request give a
            // position of 10 s.
            if (_Timeline != null && _Timeline.Duration.HasTimeSpan)
            {
                if (clockPosition > _Timeline.Duration.TimeSpan)
                {
                    clockPosition = _Timeline.Duration.TimeSpan;
                }
            }

            CurrentTime = clockPosition;

            if (_TimeManager != null)
            {
                _TimeManager.Seek(clockPosition);
            }
        }

    }
}
