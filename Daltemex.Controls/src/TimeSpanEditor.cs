/*
 * Lets a TimeSpan be edited in the date-time editor by showing it as the DateTime Value equal to a
 * base date plus the span. User edits raise ValueChanged, whose handler, attached on Loaded, sets
 * TimeValue to Value minus the base date while a flag stops the property callback from rebuilding
 * Value. A TimeValue set from outside is coerced to at least MinimumTotalSeconds, then the
 * callback moves the base date to today and rebuilds Value. A zero span is shown faded unless the
 * editor has keyboard focus.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// Edits a TimeSpan through the date-time editor as the distance of its DateTime Value from
    /// the date that Value was built on.
    /// </summary>
    public class TimeSpanEditor : DateTimeEditor
    {
        /// <summary>
        /// Bindings and styles set the dependency property directly, so the two change
        /// notifications here are raised only when code uses this setter.
        /// </summary>
        public TimeSpan TimeValue
        {
            get { return (TimeSpan)GetValue(TimeValueProperty); }
            set
            {
                SetValue(TimeValueProperty, value);
                OnPropertyChanged("Value");
                OnPropertyChanged(TimeValueProperty.Name);
            }
        }

        public int MinimumTotalSeconds
        {
            get { return (int)GetValue(MinimumTotalSecondsProperty); }
            set
            {
                SetValue(MinimumTotalSecondsProperty, value);
                OnPropertyChanged(TimeValueProperty.Name);
            }
        }
        /// <summary>
        /// Defaults to one hour, one minute and one second; every new value is passed through
        /// CoerceTimeValue before TimeValuePropertyChanged runs.
        /// </summary>
        public static readonly DependencyProperty TimeValueProperty =
            DependencyProperty.Register("TimeValue", typeof(TimeSpan), typeof(TimeSpanEditor),
            new UIPropertyMetadata(new TimeSpan(1, 1, 1), TimeValuePropertyChanged, CoerceTimeValue));

        public static readonly DependencyProperty MinimumTotalSecondsProperty =
            DependencyProperty.Register("MinimumTotalSeconds", typeof(int), typeof(TimeSpanEditor),
            new FrameworkPropertyMetadata(0, OnMinimumTotalSecondsChanged));

        /// <summary>
        /// Write-only: true switches the layout to minutes and seconds, false to hours, minutes and
        /// seconds.
        /// </summary>
        public bool ShowMinutesSeconds
        {
            set
            {
                if (value)
                {
                    DateTimeType = DateTimeEditTypeEnum.TimeMMSS;
                }
                else
                {
                    DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                }
            }
        }

        private static readonly double _ZeroOpacityFade = 0.7;
        /// <summary>
        /// Static, so one flag is shared by every editor; it is set and cleared within
        /// DateTimeEditorBase_ValueChanged.
        /// </summary>
        private static bool _InternalUpdate = false;
        /// <summary>
        /// Date that Value was last built on; TimeValue is Value less this date.
        /// </summary>
        private DateTime _BaseDate;

        public TimeSpanEditor()
        {
            DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
            IsCalendarVisible = false;
            IsUpDownVisible = true;
            
            this.Loaded += _Editor_Loaded;
            this.MouseLeftButtonDown += TimeSpanEditor_MouseLeftButtonDown;
            this.LostKeyboardFocus += TimeSpanEditor_LostKeyboardFocus;
            this.GotKeyboardFocus += TimeSpanEditor_GotKeyboardFocus;

            // The ValueChanged handler is not attached yet, so this first Value leaves TimeValue
            // at its default.
            DateTime startYear = new DateTime(2001, 1, 1, 0, 0, 0);
            _BaseDate = startYear;
            Value = startYear;
        }

        void TimeSpanEditor_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TimeValue == TimeSpan.Zero)
            {
                Opacity = 1.0;
            }
        }

        void TimeSpanEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TimeValue == TimeSpan.Zero)
            {
                Opacity = _ZeroOpacityFade;
            }
        }

        void TimeSpanEditor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A click puts focus on the seconds field in the hour-based layouts and on the minute
            // field otherwise.
            if (DateTimeType == DateTimeEditTypeEnum.TimeHHMMSS || DateTimeType == DateTimeEditTypeEnum.TimeDDHHMMSS)
            {
                _Seconds.Focus();
            }
            else
            {
                _Minute.Focus();
            }

        }

        void _Editor_Loaded(object sender, RoutedEventArgs e)
        {
            ValueChanged += DateTimeEditorBase_ValueChanged;
        }

        void DateTimeEditorBase_ValueChanged(object sender, EventArgs e)
        {
            var editField = sender as DateTimeEditor;
            if (editField != null)
            {
                // Marks the update as coming from Value, so TimeValuePropertyChanged does not
                // rebuild Value from the span just taken from it.
                _InternalUpdate = true;

                // The span is measured from the date Value was built on, so whole days are kept.
                TimeValue = editField.Value - _BaseDate;

                if (TimeValue == TimeSpan.Zero)
                {
                    editField.Opacity = _ZeroOpacityFade;
                }
                else
                {
                    editField.Opacity = 1.0;
                }

                _InternalUpdate = false;
            }
        }

        private static void TimeValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!_InternalUpdate)
            {
                var editor = d as TimeSpanEditor;

                var time = (TimeSpan)e.NewValue;
                // Opacity is updated only when the span is above the minimum, but Value is rebuilt
                // in every case.
                if (time.TotalSeconds > editor.MinimumTotalSeconds)
                {
                    if (time == TimeSpan.Zero)
                    {
                        editor.Opacity = _ZeroOpacityFade;
                    }
                    else
                    {
                        editor.Opacity = 1.0;
                    }
                    
                }
                editor.DoValueChanged();
            }
        }

        private static void OnMinimumTotalSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TimeSpanEditor) d;
            // CoerceTimeValue raises TimeValue to at least the new minimum.
            edit.CoerceValue(TimeValueProperty);
        }

        private static object CoerceTimeValue(DependencyObject d, object baseValue)
        {
            var editor = d as TimeSpanEditor;
            var time = (TimeSpan)baseValue;
            // With a minimum of 30, a span of 10 seconds becomes 30 seconds and a span of 45
            // seconds is kept.
            return time.TotalSeconds < editor.MinimumTotalSeconds ? TimeSpan.FromSeconds(editor.MinimumTotalSeconds) : time;
        }

        private void DoValueChanged()
        {
            // The base moves to today's midnight, so a span of 1:30:00 makes Value today at 01:30;
            // the ValueChanged handler subtracts the same base, which gives the span back.
            _BaseDate = DateTime.Now.Date;
            Value = _BaseDate + TimeValue;
        }
    }
}
