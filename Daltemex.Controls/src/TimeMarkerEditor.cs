using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Controls
{
	//This extends Editor_DateTimePickers DateTimeEditor to be a 
    //Time Marker displayer only (HH:MM:SS)
    public class TimeMarkerEditor : DateTimeEditor
    {
        #region Variables

        // For fading effect, if the totalvalue of the marker is zero
        private static readonly double _ZeroOpacityFade = 0.7;

        //Determines if a text changed is a internal change or by the user
        private static bool _InternalUpdate = false;

        #endregion

        #region Dependency Properties

        // Show TimeSpan field 
        public static readonly DependencyProperty TimeValueProperty = DependencyProperty.Register(nameof(TimeValue), typeof(TimeSpan),
            typeof(TimeMarkerEditor), new UIPropertyMetadata(new TimeSpan(1, 1, 1), TimeValuePropertyChanged, CoerceTimeValue));

        /// <summary>
        /// Setting this from code also raises PropertyChanged for Value, but bindings and styles go
        /// straight to SetValue and only reach TimeValuePropertyChanged.
        /// </summary>
        public TimeSpan TimeValue
        {
            get { return (TimeSpan)GetValue(TimeValueProperty); }
            set
            {
                SetValue(TimeValueProperty, value);
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(TimeValue));
            }
        }

        //Determines the Maximum number the TimeSpan can go to.
        public static readonly DependencyProperty MaxTimeValueProperty = DependencyProperty.Register(nameof(MaxTimeValue), typeof(TimeSpan), typeof(TimeMarkerEditor),
          new UIPropertyMetadata(new TimeSpan(1, 1, 1), MaxTimeValuePropertyChanged));

        /// <summary>
        /// Cap for the shown time; DoValueChanged shows this value whenever TimeValue's total
        /// seconds exceed it.
        /// </summary>
        public TimeSpan MaxTimeValue
        {
            get { return (TimeSpan)GetValue(MaxTimeValueProperty); }
            set
            {
                SetValue(MaxTimeValueProperty, value);
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(MaxTimeValue));
            }
        }

        public static readonly DependencyProperty MinimumTotalSecondsProperty = DependencyProperty.Register(nameof(MinimumTotalSeconds), typeof(int), typeof(TimeMarkerEditor),
          new FrameworkPropertyMetadata(0, OnMinimumTotalSecondsChanged)
        );

        /// <summary>
        /// Changing this coerces TimeValue, which CoerceTimeValue raises to at least this many
        /// seconds.
        /// </summary>
        public int MinimumTotalSeconds
        {
            get { return (int)GetValue(MinimumTotalSecondsProperty); }
            set
            {
                SetValue(MinimumTotalSecondsProperty, value);
                OnPropertyChanged(nameof(TimeValue));
            }
        }

        #endregion

        #region Properties

        /// Show HH:MM:SS when the total is zero, otherwise MM:SS.
        private void UpdateType(int total) 
            => DateTimeType = total == 0 ? DateTimeEditTypeEnum.TimeHHMMSS : DateTimeEditTypeEnum.TimeMMSS;

        /// Default: Show HH:MM:SS
        public bool ShowMinutesSeconds
        {
            set {
                if (value)
                {
                    DateTimeType = DateTimeEditTypeEnum.TimeMMSS;
                } else
                {
                    DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                }
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Starts in HH:MM:SS with the calendar hidden and the up/down buttons shown, since only a
        /// time of day is edited.
        /// </summary>
        public TimeMarkerEditor()
        {
            DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
            IsCalendarVisible = false;
            IsUpDownVisible = true;

            // ValueChanged is hooked on Loaded, not here, so changes made while the control is
            // built do not write back into TimeValue.
            Loaded += _Editor_Loaded;
            MouseLeftButtonDown += TimeMarkerEditor_MouseLeftButtonDown;
            LostKeyboardFocus += TimeMarkerEditor_LostKeyboardFocus;
            GotKeyboardFocus += TimeMarkerEditor_GotKeyboardFocus;
        }

        /// Restore full opacity when focus is gained and the total value is 0.
        private void TimeMarkerEditor_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TimeValue == TimeSpan.Zero)
            {
                this.Opacity = 1;
            }
        }

        /// Once we lose focus, if the total value is 0 we want to fade the control so it doesn't take away from the others.
        private void TimeMarkerEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TimeValue == TimeSpan.Zero)
            {
                this.Opacity = _ZeroOpacityFade;
            }
        }

        /// Default MouseDown event for click, for the right timespan, so we can do value changes with the increment/decrement. 
        private void TimeMarkerEditor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click focuses the smallest shown field, so the up/down buttons step seconds in
            // HH:MM:SS and minutes otherwise.
            if (DateTimeType == DateTimeEditTypeEnum.DateTime || DateTimeType == DateTimeEditTypeEnum.TimeHHMMSS)
            {
                _Seconds.Focus();
            }
            else
            {
                _Minute.Focus();
            }
        }

        /// subscribed to value changed, so we can update the TimeValue.
        private void _Editor_Loaded(object sender, RoutedEventArgs e)
        {
            ValueChanged += DateTimeEditorBase_ValueChanged;
        }

        /// Update the TimeValue when value changed occurs.
        private void DateTimeEditorBase_ValueChanged(object sender, EventArgs e)
        {
            // The flag is static, so it is shared by every TimeMarkerEditor instance on the UI
            // thread.
            var _Base = sender as DateTimeEditor;
            if (_Base != null)
            {
                _InternalUpdate = true;

                // Only the time of day is kept; the date part of Value is dropped, so TimeValue
                // stays below 24 hours here.
                TimeValue = _Base.Value.TimeOfDay;
                // Fade is applied to the sender, matching the focus handlers that fade this
                // control at zero.
                if (TimeValue == TimeSpan.Zero)
                {
                    _Base.Opacity = _ZeroOpacityFade;
                }
                else
                {
                    _Base.Opacity = 1;
                }

                _InternalUpdate = false;
            }
        }
        #endregion

        #region Dependency Property Changed External and Internal

        /// <summary>
        /// Every TimeValue change, from code or a binding, pushes a new DateTime into Value; this
        /// may raise ValueChanged and write TimeValue back.
        /// </summary>
        private static void TimeValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _Editor = d as TimeMarkerEditor;
            var _Value = (TimeSpan)e.NewValue;

            _Editor.DoValueChanged();
        }

        private static void MaxTimeValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _Value = (TimeSpan)e.NewValue;
            (d as TimeMarkerEditor)?.DoValueChanged();
        }

        private static void OnMinimumTotalSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _Editor = d as TimeMarkerEditor;
            _Editor?.CoerceValue(TimeValueProperty);
        }

        private static object CoerceTimeValue(DependencyObject d, object baseValue)
        {
            var _Editor = d as TimeMarkerEditor;
            var _Value = (TimeSpan)baseValue;
            return _Value.TotalSeconds < _Editor.MinimumTotalSeconds ? TimeSpan.FromSeconds(_Editor.MinimumTotalSeconds) : _Value;
        }

        #endregion

        #region Property Changed TimeValue

        /// Update the Value for the TimeMarker datetimeeditor.
        private void DoValueChanged()
        {
            // Today's date only carries the time; the DateTime constructor throws if TimeValue or
            // MaxTimeValue has negative parts.
            var _Now = DateTime.Now;


            // Example: TimeValue 2:00:00 with MaxTimeValue 1:01:01 shows 01:01:01. Days are
            // ignored, so a 1-day span shows as 00:00:00.
            if (TimeValue.TotalSeconds <= MaxTimeValue.TotalSeconds)
            {

      
                Value = new DateTime(_Now.Year, _Now.Month, _Now.Day, TimeValue.Hours, TimeValue.Minutes, TimeValue.Seconds);
            }
            else
            {
                Value = new DateTime(_Now.Year, _Now.Month, _Now.Day, MaxTimeValue.Hours, MaxTimeValue.Minutes, MaxTimeValue.Seconds);
            }

            
        }

        #endregion

    }
}
