/*
 * A WPF user control that edits one DateTime through six numeric fields (year, month, day, hour,
 * minute, seconds), with an optional calendar popup and an optional up/down button. The Value
 * dependency property is the source of truth. DoValueChanged copies it into the fields while
 * _InternalUpdate is set, so that EditorValueChanged, which each field raises, does not rebuild
 * Value from half-copied fields. A user edit goes the other way: all six fields are rebuilt into
 * Value. DateTimeType decides which panels are shown and the minimum width. The calendar popup is
 * created lazily, and a timer waits until its Calendar has loaded before letting a click outside
 * close it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using DevComponents.WpfEditors.Primitives;

namespace Daltemex.Controls
{ 
    /// <summary>
    /// Interaction logic for DateTimeEditcs
    /// </summary>
    public partial class DateTimeEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// InitializeComponent must run first because it creates the named parts (_Year,
        /// _CalendarButton and so on) that every later line touches. The Set* calls apply the
        /// default property values explicitly, because WPF runs property-changed callbacks only
        /// when a value changes, never for the registered default.
        /// </summary>
        public DateTimeEditor()
        {
            InitializeComponent();
            // The GotFocus handler removes itself on its first run, and the LostFocus handler
            // clamps the day. LostFocus is a bubbling routed event, so it also fires when focus
            // merely moves between the inner fields.
            GotFocus += DateTimeEdit_GotFocus;
            LostFocus += DateTimeEdit_LostFocus;

            Background = Brushes.White;
            // SetCalendarVisibility reads DateTimeType. With the defaults (DateTime, calendar off,
            // up/down on), the calendar button is collapsed and the up/down button is shown.
            SetCalendarVisibility(IsCalendarVisible);
            SetControlType(DateTimeType);
            SetUpDownVisibility(IsUpDownVisible);

            // Add event handlers for detecting the Editor value change
            _Year.ValueChanged += EditorValueChanged;
            _Month.ValueChanged += EditorValueChanged;
            _Day.ValueChanged += EditorValueChanged;
            _Hour.ValueChanged += EditorValueChanged;
            _Minute.ValueChanged += EditorValueChanged;
            _Seconds.ValueChanged += EditorValueChanged;
        }

        #region Dependency properties
        /// <summary>
        /// The wrapper raises PropertyChanged as well. Bindings and SetValue bypass this setter,
        /// but DateTimeTypePropertyChanged writes the new value back through it, so the
        /// notification still fires for those changes.
        /// </summary>
        public DateTimeEditTypeEnum DateTimeType
        {
            get { return (DateTimeEditTypeEnum)this.GetValue(DateTimeTypeProperty); }
            set
            {
                this.SetValue(DateTimeTypeProperty, value);
                OnPropertyChanged("DateTimeType");
            }
        }

        /// <summary>
        /// Defaults to DateTime, which shows the date panel, the time grid and the seconds grid.
        /// </summary>
        public static readonly DependencyProperty DateTimeTypeProperty = DependencyProperty.Register(
            "DateTimeType", typeof(DateTimeEditTypeEnum), typeof(DateTimeEditor),
            new UIPropertyMetadata(DateTimeEditTypeEnum.DateTime, DateTimeTypePropertyChanged));

        static void DateTimeTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DateTimeEditor;
            // Writing the same value back does not re-enter this callback, since WPF skips
            // callbacks when the value is unchanged; the write only triggers the wrapper's
            // PropertyChanged.
            control.DateTimeType = (DateTimeEditTypeEnum)e.NewValue;
            // The calendar button and the minimum width both depend on the type, so all of the
            // layout is reapplied, not just the panels.
            control.SetControlType(control.DateTimeType);
            control.SetCalendarVisibility(control.IsCalendarVisible);
            control.SetUpDownVisibility(control.IsUpDownVisible);
            control.SetMinimumSize();
        }

        /// <summary>
        /// Takes effect only for the Date and DateTime types; SetCalendarVisibility keeps the
        /// button collapsed for time-only types even when this is true.
        /// </summary>
        public bool IsCalendarVisible
        {
            get { return (bool)this.GetValue(IsCalendarVisibleProperty); }
            set { this.SetValue(IsCalendarVisibleProperty, value); }
        }
      
        public static readonly DependencyProperty IsCalendarVisibleProperty = DependencyProperty.Register(
            "IsCalendarVisible", typeof(bool), typeof(DateTimeEditor),
            new UIPropertyMetadata(false, IsCalendarVisiblePropertyChanged));

        static void IsCalendarVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DateTimeEditor;
            // Written back through the wrapper like DateTimeType; this setter raises no
            // PropertyChanged, so the write has no further effect.
            control.IsCalendarVisible = (bool)e.NewValue;
            control.SetCalendarVisibility(control.IsCalendarVisible);
            control.SetMinimumSize();
        }


        /// <summary>
        /// Defaults to true, so a new editor shows the up/down button.
        /// </summary>
        public bool IsUpDownVisible
        {
            get { return (bool)this.GetValue(IsUpDownVisibleProperty); }
            set { this.SetValue(IsUpDownVisibleProperty, value); }
        }     

        public static readonly DependencyProperty IsUpDownVisibleProperty = DependencyProperty.Register(
            "IsUpDownVisible", typeof(bool), typeof(DateTimeEditor),
            new UIPropertyMetadata(true, IsUpDownVisiblePropertyChanged));

        static void IsUpDownVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DateTimeEditor;
            control.IsUpDownVisible = (bool)e.NewValue;
            control.SetUpDownVisibility(control.IsUpDownVisible);
            control.SetMinimumSize();
        }


        /// <summary>
        /// The setter raises change notifications under two names, Value and TimeValue. As with
        /// DateTimeType, a binding or a direct SetValue does not pass through here.
        /// </summary>
        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set
            {
                this.SetValue(ValueProperty, value);
                OnPropertyChanged("Value");
                OnPropertyChanged("TimeValue");
            }
        }
        
        /// <summary>
        /// DateTime.Now is evaluated once, when this static metadata is created. Every editor that
        /// never sets Value starts at that same moment, not at its own creation time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime), typeof(DateTimeEditor), new UIPropertyMetadata(DateTime.Now,
                new PropertyChangedCallback(ValuePropertyChanged)));

        /// <summary>
        /// Runs only when the new Value differs from the old one. DoValueChanged then pushes the
        /// new value into all six fields and raises ValueChanged.
        /// </summary>
        static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DateTimeEditor;
            var oldValue = (DateTime)e.OldValue;
            if (control.Value != oldValue)
            {
                control.DoValueChanged();
            }
        }


        /// <summary>
        /// Shares its name with the inherited Control member and hides it. Code typed as
        /// DateTimeEditor reaches this enum-based property, while code typed as Control reaches the
        /// base one.
        /// </summary>
        public DateTimeContentAlignmentEnum HorizontalContentAlignment
        {
            get { return (DateTimeContentAlignmentEnum)GetValue(HorizonatlContentAlignmentProperty); }
            set { SetValue(HorizonatlContentAlignmentProperty, value); }
        }

        public static readonly DependencyProperty HorizonatlContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment", typeof(DateTimeContentAlignmentEnum),
            typeof(DateTimeEditor), new UIPropertyMetadata(DateTimeContentAlignmentEnum.Right,
            HorizontalContentAlignmentPropertyChanged));
  
        /// <summary>
        /// Left maps to a left-aligned _AlignPanel. Every other enum value, including the default
        /// Right, maps to right alignment.
        /// </summary>
        static void HorizontalContentAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DateTimeEditor;
            var contentAlignment = (DateTimeContentAlignmentEnum)e.NewValue;
            switch (contentAlignment)
            {
                case DateTimeContentAlignmentEnum.Left:
                    control._AlignPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                default:
                    control._AlignPanel.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Adding a handler immediately calls DoValueChanged. The fields are refreshed from Value,
        /// and every current subscriber, the new one included, is notified at once. Removing a
        /// handler only detaches it.
        /// </summary>
        public event System.EventHandler ValueChanged
        {
            add 
            {
                _ValueChanged += value;
                DoValueChanged();
            }
            remove { _ValueChanged -= value; }
        }
        /// <summary>
        /// Backing event for ValueChanged; it is raised only from DoValueChanged.
        /// </summary>
        private event System.EventHandler _ValueChanged;

        #region Private Methods
        #region Popup management
        /// <summary>
        /// Called by PopupTimer_Tick once the Calendar is loaded. Until then StaysOpen stays true
        /// as set in OpenCalendarPopUp; switching it to false lets a click outside the popup close
        /// it.
        /// </summary>
        private void CalendarPopupReady()
        {
            if (_CalendarPopup != null)
            {
                _CalendarPopup.StaysOpen = false;
            }
        }

        /// <summary>
        /// Dropping the reference makes the next OpenCalendarPopUp build a fresh Popup and Calendar
        /// instead of reopening this one.
        /// </summary>
        void CalendarPopup_Closed(object sender, System.EventArgs e)
        {
            _CalendarPopup = null;
        }

        /// <summary>
        /// Any key at all closes the popup; Escape handling for the calendar itself goes through
        /// PopUpPreviewKeyDown.
        /// </summary>
        void CalendarPopup_KeyDown(object sender, KeyEventArgs e)
        {
            ShutDownCalendarPopup();
        }

        void CalendarPopup_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Copies the picked date into the year, month and day fields. Each assignment fires
        /// EditorValueChanged, which rebuilds Value. Example: the fields hold 2024-01-31 and
        /// 2024-02-15 is picked. The year stays the same; month 2 gives new DateTime(2024, 2, 31),
        /// which throws and is swallowed, so Value stays unchanged; day 15 then yields 2024-02-15.
        /// </summary>
        void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            Calendar calendar = sender as Calendar;
            if (calendar != null)
            {
                try
                {
                    // SelectedDate is nullable; when the selection is cleared, .Value throws, and
                    // the catch skips the field updates, but the popup still closes below.
                    DateTime selectedDate = calendar.SelectedDate.Value;
                    this._Year.Value = selectedDate.Year;
                    this._Month.Value = selectedDate.Month;
                    this._Day.Value = selectedDate.Day;
                }
                catch (Exception) { }

                // The popup is closed before focus moves to the day field, so further typing goes
                // to the editor and not to the calendar.
                ShutDownCalendarPopup();
                this._Day.Focus();
            }
        }

        /// <summary>
        /// Uses reflection to read the DatePicker's private "_textBox" field, blank its non-public
        /// Watermark property and shrink the text box to zero width. If either member is not found
        /// by name, the picker is left as it is.
        /// </summary>
        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            var dpr = sender as DatePicker;
            var type = dpr.GetType();
            var textboxField = type.GetField("_textBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (textboxField != null)
            {
                // The field's value is cast directly; a value of any other type would throw here
                // rather than be skipped.
                DatePickerTextBox textbox = (DatePickerTextBox)textboxField.GetValue(dpr);
                if (textbox!=null)
                {
                    var textboxType = textbox.GetType();
                    var textboxPropertyInfo = textboxType.GetProperty("Watermark", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (textboxPropertyInfo != null)
                    {
                        textboxPropertyInfo.SetValue(textbox, "", null);
                        textbox.Width = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fixes an explicit Width equal to the laid-out width on the first focus. The handler is
        /// removed before the check, so if ActualWidth is still 0 at that point, no later focus
        /// retries the pin.
        /// </summary>
        void DateTimeEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocus -= DateTimeEdit_GotFocus;
            // An auto-sized control has Width NaN, which never equals ActualWidth. Example: Width
            // NaN and ActualWidth 150 gives Width 150.
            if (Width != ActualWidth && ActualWidth != 0)
            {
                Width = ActualWidth;
            }
        }

        /// <summary>
        /// Only date types clamp the day, because the date fields are hidden for time-only types.
        /// For example, day 31 with month 4 becomes 30. Empty fields are skipped. DaysInMonth throws
        /// if the year or month field is out of range.
        /// </summary>
        void DateTimeEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((DateTimeType == DateTimeEditTypeEnum.Date || DateTimeType == DateTimeEditTypeEnum.DateTime)
                && _Year.Value.HasValue && _Month.Value.HasValue && _Day.Value.HasValue)
            {
                // DaysInMonth also accounts for leap years, so day 30 with month 2 becomes 29 in
                // 2024 and 28 in 2023.
                int daysInMonth = DateTime.DaysInMonth(_Year.Value.Value, this._Month.Value.Value);
                if (_Day.Value.Value > daysInMonth)
                {
                    // This assignment fires EditorValueChanged, which rebuilds Value from the
                    // clamped fields when all of them hold values.
                    _Day.Value = daysInMonth;
                }
            }
            // Runs on every bubbled LostFocus, clamped or not. It rewrites all fields from Value,
            // which discards any field combination that never formed a valid DateTime, and it
            // raises ValueChanged.
            DoValueChanged();
        }

        /// <summary>
        /// Sets the time fields first and then year, month and day. While _InternalUpdate is true,
        /// the field changes do not feed back into Value.
        /// </summary>
        void DoValueChanged()
        {

            _InternalUpdate = true;
            try
            {
                this._Hour.Value = Value.Hour;
                this._Minute.Value = Value.Minute;
                this._Seconds.Value = Value.Second;
                this._Year.Value = Value.Year;
                this._Month.Value = Value.Month;
                this._Day.Value = Value.Day;
            }
            finally
            {
                // In finally, so ValueChanged is raised and the flag is cleared even when setting
                // a field throws; the exception then continues to the caller.
                if (_ValueChanged!=null)
                {
                    _ValueChanged(this, new EventArgs());
                }
                _InternalUpdate = false;
            }

        }

        /// <summary>
        /// True only while DoValueChanged is writing the fields from Value.
        /// </summary>
        private bool _InternalUpdate = false;
        /// <summary>
        /// Rebuilds Value from all six fields after a user edit. If any field is empty (.Value on a
        /// null int throws) or the combination is not a valid date, the catch leaves Value
        /// unchanged. A successful set runs ValuePropertyChanged, which writes the fields back
        /// under the flag.
        /// </summary>
        void EditorValueChanged(object sender, RoutedEventArgs e)
        {
            if (!_InternalUpdate)
            {
                try
                {
                    // Update the TimeValue because it is a TimeSpanEditor
                    if (this is TimeSpanEditor)
                    {
                        var tse = this as TimeSpanEditor;
                        if (tse!=null)
                        {
                            // For a TimeSpanEditor, TimeValue is set from the three time fields
                            // before the DateTime is built, so it updates even when the date part
                            // is invalid.
                            tse.TimeValue = new TimeSpan(_Hour.Value.Value, _Minute.Value.Value, _Seconds.Value.Value);
                        }
                    }

                    // Update the DateTime value
                    Value = new DateTime(
                        _Year.Value.Value, 
                        _Month.Value.Value, 
                        _Day.Value.Value, 
                        _Hour.Value.Value, 
                        _Minute.Value.Value, 
                        _Seconds.Value.Value);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Null while no popup exists; cleared by ShutDownCalendarPopup and by the Closed handler.
        /// </summary>
        private Popup _CalendarPopup;
        /// <summary>
        /// The sender is focused, and it is used as the placement target only when it is an Image;
        /// otherwise PlacementTarget is null. An existing popup is reused, and only a closed one
        /// gets opened again.
        /// </summary>
        private void OpenCalendarPopUp(object sender)
        {
            (sender as FrameworkElement).Focus();

            if (this._CalendarPopup == null)
            {
                _CalendarPopup = new Popup();
                _CalendarPopup.PreviewKeyDown += new KeyEventHandler(PopUpPreviewKeyDown);
                _CalendarPopup.Closed += new EventHandler(CalendarPopup_Closed);
                _CalendarPopup.LostFocus += new RoutedEventHandler(CalendarPopup_LostFocus);
                _CalendarPopup.Focus();
                Calendar c = new Calendar();
                c.PreviewKeyDown += new KeyEventHandler(PopUpPreviewKeyDown);
                c.Margin = new Thickness(0,-3,0,-3);
                _CalendarPopup.Child = c;
                _CalendarPopup.Placement = PlacementMode.Bottom;
                _CalendarPopup.PlacementTarget = (sender as Image);
              
                c.IsTodayHighlighted = true;
                // The date fields must all hold values here, because .Value on an empty one
                // throws. The preselection is set before SelectedDatesChanged is subscribed, so it
                // does not trigger Calendar_SelectedDatesChanged, which would close the popup at
                // once.
                c.SelectedDate = new DateTime(
                _Year.Value.Value, 
                _Month.Value.Value, 
                _Day.Value.Value);
                c.SelectionMode = CalendarSelectionMode.SingleDate;
                c.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(Calendar_SelectedDatesChanged);
            }
            if (!this._CalendarPopup.IsOpen)
            {
                // The popup opens with StaysOpen true; CalendarPopupReady switches it to false
                // after the Calendar has loaded.
                _CalendarPopup.StaysOpen = true;
                _CalendarPopup.IsOpen = true;
                // One timer is created and kept for the editor's lifetime, ticking every 250 ms. A
                // Tick handler is added on each open, and PopupTimer_Tick removes it once it
                // succeeds.
                if (_PopupTimer == null)
                {
                    _PopupTimer = new DispatcherTimer();
                    _PopupTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
                }
                _PopupTimer.Tick += new EventHandler(PopupTimer_Tick);
                _PopupTimer.Start();
            }
        }

        /// <summary>
        /// Attached to both the Popup and its Calendar, so Escape closes the popup from either one.
        /// </summary>
        void PopUpPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ShutDownCalendarPopup();
            }
        }

        private DispatcherTimer _PopupTimer = null;
        /// <summary>
        /// Polls until the popup's Calendar reports IsLoaded, then stops the timer, detaches itself
        /// and lets outside clicks close the popup. While _CalendarPopup is null it just keeps
        /// ticking.
        /// </summary>
        void PopupTimer_Tick(object sender, EventArgs e)
        {
            if (_CalendarPopup != null && (_CalendarPopup.Child as Calendar).IsLoaded)
            {
                (sender as DispatcherTimer).Stop();
                (sender as DispatcherTimer).Tick -= PopupTimer_Tick;
                CalendarPopupReady();
            }
        }

        /// <summary>
        /// The button is visible only when value is true and the type is Date or DateTime; in every
        /// other case it is collapsed.
        /// </summary>
        private void SetCalendarVisibility(bool value)
        {
            if (value)
            {
                if (DateTimeType == DateTimeEditTypeEnum.DateTime || DateTimeType == DateTimeEditTypeEnum.Date)
                {
                    _CalendarButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _CalendarButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                _CalendarButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each case sets only the parts it names; the others keep whatever visibility they already
        /// had. TimeMMSS collapses the hour grid and the date panel.
        /// </summary>
        private void SetControlType(DateTimeEditTypeEnum value)
        {
            switch (value)
            {
                case DateTimeEditTypeEnum.DateTime:
                    this._DatePanel.Visibility = Visibility.Visible;
                    this._TimeGrid.Visibility = Visibility.Visible;
                    this._SecondsGrid.Visibility = Visibility.Visible;
                    break;
                case DateTimeEditTypeEnum.Date:
                    this._DatePanel.Visibility = Visibility.Visible;
                    this._TimeGrid.Visibility = Visibility.Collapsed;
                    break;
                case DateTimeEditTypeEnum.TimeMMSS:
                    this._HourGrid.Visibility = Visibility.Collapsed;
                    this._DatePanel.Visibility = Visibility.Collapsed;
                    break;
                case DateTimeEditTypeEnum.TimeHHMM:
                    this._SecondsGrid.Visibility = Visibility.Collapsed;
                    this._DatePanel.Visibility = Visibility.Collapsed;
                    break;
                case DateTimeEditTypeEnum.TimeHHMMSS:
                    this._TimeGrid.Visibility = Visibility.Visible;
                    this._SecondsGrid.Visibility = Visibility.Visible;
                    this._DatePanel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// The width depends on the type and on which buttons are shown. Types without a case, such
        /// as TimeMMSS, keep their previous MinWidth. The constructor does not call this, so
        /// MinWidth stays as it is until a property callback runs.
        /// </summary>
        private void SetMinimumSize()
        {
            switch (DateTimeType)
            {
                case DateTimeEditTypeEnum.DateTime:
                    if (IsUpDownVisible && IsCalendarVisible)
                    {
                        MinWidth = 180;
                    }
                    else if (IsCalendarVisible || IsUpDownVisible)
                    {
                        MinWidth = 160;
                    }
                    else
                    {
                        MinWidth = 140;
                    }
                    break;
                case DateTimeEditTypeEnum.Date:
                    if (IsUpDownVisible && IsCalendarVisible)
                    {
                        MinWidth = 117;
                    }
                    else if (IsCalendarVisible || IsUpDownVisible)
                    {
                        MinWidth = 100;
                    }
                    else
                    {
                        MinWidth = 78;
                    }
                    break;
                case DateTimeEditTypeEnum.TimeHHMM:
                    if (IsUpDownVisible)
                    {
                        MinWidth = 40;
                    }
                    else
                    {
                        MinWidth = 63;
                    }
                    break;
                case DateTimeEditTypeEnum.TimeHHMMSS:
                    if (IsUpDownVisible)
                    {
                        MinWidth = 83;
                    }
                    else
                    {
                        MinWidth = 60;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows or collapses the up/down button; the callers update the minimum width afterwards.
        /// </summary>
        private void SetUpDownVisibility(bool value)
        {
            if (value)
            {
                _UpDownButton.Visibility = Visibility.Visible;
            }
            else
            {
                _UpDownButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only Space opens the calendar, and only when no popup exists. While one exists, any key
        /// closes it.
        /// </summary>
        void ShowCalendar(object sender, KeyEventArgs e)
        {
            if (_CalendarPopup == null)
            {
                if (e.Key == Key.Space)
                {
                    OpenCalendarPopUp(sender);
                }
            }
            else
            {
                ShutDownCalendarPopup();
            }
        }

        /// <summary>
        /// A mouse press always calls OpenCalendarPopUp, which reuses an existing popup and opens
        /// it if it is closed.
        /// </summary>
        void ShowCalendar(object sender, MouseButtonEventArgs e)
        {
            OpenCalendarPopUp(sender);
        }

        /// <summary>
        /// Clears the reference even when no popup exists. Closing also fires the Closed handler,
        /// which clears it too.
        /// </summary>
        void ShutDownCalendarPopup()
        {
            if (this._CalendarPopup != null)
            {
                this._CalendarPopup.IsOpen = false;
            }
            this._CalendarPopup = null;
        }

        /// <summary>
        /// Moves focus between fields. Left or Shift+Tab moves back; Right or Tab moves forward.
        /// The Shift state is read through the Windows Forms ModifierKeys API.
        /// </summary>
        private void TimeKeyPressed(object sender, KeyEventArgs e)
        {
            if (_CalendarPopup != null)
            {
                ShutDownCalendarPopup();
            }
            bool shiftTab = ((e.Key == Key.Left || (e.Key == Key.Tab && (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)));
            // Shift+Tab matches both tests, so isTab is reset to give backward movement priority.
            bool isTab = (e.Key == Key.Right || e.Key == Key.Tab);
            if (shiftTab)
            {
                isTab = false;
            }

            // Oem1 and the Tab keys step through the time fields: hour, minute, seconds. Backward
            // from hour goes to day, but only for DateTime.
            if (e.Key == Key.Oem1 || isTab || shiftTab)
            {
                if (_Hour.IsFocused || _Minute.IsFocused || _Seconds.IsFocused)
                {
                    if (_Hour.IsFocused)
                    {
                        if (!shiftTab)
                        {
                            _Minute.Focus();
                        }
                        else if (shiftTab && DateTimeType == DateTimeEditTypeEnum.DateTime)
                        {
                            _Day.Focus();
                        }
                        else
                        {
                            // The UnFocus branches return without setting Handled, so the key
                            // keeps its default handling; Tab, for example, can leave the control.
                            UnFocus();
                            return;
                        }
                    }
                    else if (_Minute.IsFocused)
                    {
                        if (!shiftTab)
                        {
                            if (DateTimeType == DateTimeEditTypeEnum.DateTime || DateTimeType == DateTimeEditTypeEnum.TimeHHMMSS)
                            {
                                _Seconds.Focus();
                            }
                            else
                            {
                                UnFocus();
                                return;
                            }
                        }
                        else
                        {
                            _Hour.Focus();
                        }
                    }
                    else if (_Seconds.IsFocused)
                    {
                        if (shiftTab)
                        {
                            _Minute.Focus();
                        }
                        else
                        {
                            UnFocus();
                            return;
                        }
                    }

                    // A move within the time fields marks the key handled, so Tab does not also
                    // move focus out of the control.
                    e.Handled = true;
                    return;
                }
            }
            // Oem2, OemMinus, OemPeriod and the Tab keys step through year, month and day. Forward
            // from the day field goes to hour, but only for DateTime.
            if (e.Key == Key.Oem2 || e.Key == Key.OemMinus || e.Key == Key.OemPeriod || isTab || shiftTab)
            {
                if (_Year.IsFocused)
                {
                    if (!shiftTab)
                    {
                        this._Month.Focus();
                    }
                    else
                    {
                        UnFocus();
                        return;
                    }
                }
                else if (_Month.IsFocused)
                {
                    if (!shiftTab)
                    {
                        _Day.Focus();
                    }
                    else
                    {
                        _Year.Focus();
                    }
                }
                else if (_Day.IsFocused)
                {
                    if (isTab)
                    {
                        if (DateTimeType == DateTimeEditTypeEnum.DateTime)
                        {
                            _Hour.Focus();
                        }
                        else
                        {
                            UnFocus();
                            return;
                        }
                    }
                    else if (shiftTab)
                    {
                        _Month.Focus();
                    }
                }
                // Reached whenever one of these keys matches, even when no date field is focused
                // or nothing moved. A separator key on the day field, for example, is only
                // swallowed.
                e.Handled = true;
            }
        }

        private void UnFocus()
        {
        }

        /// <summary>
        /// Steps the focused field down by one. When no field has focus, it focuses the smallest
        /// unit shown for the type and applies the step there. TimeMMSS has no case and leaves the
        /// value alone.
        /// </summary>
        private void UpDownDecreaseValue(object sender, RoutedEventArgs e)
        {
            if (!UpdateFocused(-1))
            {
                switch (DateTimeType)
                {
                    case DateTimeEditTypeEnum.DateTime:
                        _Seconds.Focus();
                        UpdateFocused(-1);
                        break;
                    case DateTimeEditTypeEnum.Date:
                        _Day.Focus();
                        UpdateFocused(-1);
                        break;
                    case DateTimeEditTypeEnum.TimeHHMM:
                        _Minute.Focus();
                        UpdateFocused(-1);
                        break;
                    case DateTimeEditTypeEnum.TimeHHMMSS:
                        _Seconds.Focus();
                        UpdateFocused(-1);
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors UpDownDecreaseValue with +1; the fallback field per type is the same.
        /// </summary>
        private void UpDownIncreaseValue(object sender, RoutedEventArgs e)
        {
            if (!UpdateFocused(1))
            {
                switch (DateTimeType)
                {
                    case DateTimeEditTypeEnum.DateTime:
                        _Seconds.Focus();
                        UpdateFocused(1);
                        break;
                    case DateTimeEditTypeEnum.Date:
                        _Day.Focus();
                        UpdateFocused(1);
                        break;
                    case DateTimeEditTypeEnum.TimeHHMM:
                        _Minute.Focus();
                        UpdateFocused(1);
                        break;
                    case DateTimeEditTypeEnum.TimeHHMMSS:
                        _Seconds.Focus();
                        UpdateFocused(1);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the value passed in to the focused date section NumericInput
        /// </summary>
        private bool UpdateFocused(int value)
        {
            // Checks time fields before date fields, and at most one field changes. The addition
            // is on int?, so an empty field stays empty. Nothing is wrapped or clamped here: month
            // 12 + 1 is written as 13, and if the field keeps 13, EditorValueChanged fails to
            // build a date and Value stays unchanged.
            if (_Hour.IsFocused)
            {
                _Hour.Value = _Hour.Value + value;
                return true;
            }
            else if (_Minute.IsFocused)
            {
                _Minute.Value = _Minute.Value + value;
                return true;
            }
            else if (_Seconds.IsFocused)
            {
                _Seconds.Value = _Seconds.Value + value;
                return true;
            }
            else if (_Year.IsFocused)
            {
                _Year.Value = _Year.Value + value;
                return true;
            }
            else if (_Month.IsFocused)
            {
                _Month.Value = _Month.Value + value;
                return true;
            }
            else if (_Day.IsFocused)
            {
                _Day.Value = _Day.Value + value;
                return true;
            }
            // False tells the up/down handlers to pick a fallback field.
            return false;
        }
        #endregion

        private void _DateSplit1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// These mouse handlers move focus straight to the named field.
        /// </summary>
        private void GoToMonth(object sender, MouseButtonEventArgs e)
        {
            _Month.Focus();
        }

        private void GoToDay(object sender, MouseButtonEventArgs e)
        {
            _Day.Focus();
        }

        private void GoToMinute(object sender, MouseButtonEventArgs e)
        {
            _Minute.Focus();
        }
        private void GoToSeconds(object sender, MouseButtonEventArgs e)
        {
            _Seconds.Focus();
        }

        /// <summary>
        /// Public, so other code can raise PropertyChanged with any name; without subscribers it
        /// does nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// For a TimeSpanEditor with all three time fields filled, a total below
        /// MinimumTotalSeconds is raised to that minimum. Example: with a minimum of 3725, hour =
        /// 3725 / 3600 = 1, minute = (3725 - 3600) / 60 = 2 and seconds = 3725 - 3600 - 120 = 5,
        /// giving 01:02:05.
        /// </summary>
        private void DateTimeEditor_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (this is TimeSpanEditor && _Hour.Value.HasValue && _Minute.Value.HasValue && _Seconds.Value.HasValue)
            {
                var tse = this as TimeSpanEditor;
                var timeSpan = new TimeSpan(_Hour.Value.Value, _Minute.Value.Value, _Seconds.Value.Value);
                if (timeSpan.TotalSeconds < tse.MinimumTotalSeconds)
                {
                    int hour = tse.MinimumTotalSeconds / (3600);
                    int minute = (tse.MinimumTotalSeconds - (hour * 3600)) / (60);
                    int seconds = tse.MinimumTotalSeconds - (hour * 3600) - (minute * 60);
                    _Hour.Value = hour;
                    _Minute.Value = minute;
                    _Seconds.Value = seconds;
                    
                    // Each field assignment above already fires EditorValueChanged. This explicit
                    // rebuild still needs all three date fields filled, because .Value on an empty
                    // one throws here, and no catch surrounds it.
                    Value = new DateTime(
                       _Year.Value.Value,
                       _Month.Value.Value,
                       _Day.Value.Value,
                       _Hour.Value.Value,
                       _Minute.Value.Value,
                       _Seconds.Value.Value);
                }   // Set the value to the new minimum
            }
        }
    }
}
