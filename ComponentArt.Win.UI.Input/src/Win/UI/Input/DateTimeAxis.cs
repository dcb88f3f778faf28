/*
 * Maps DateTime values onto a linear pixel axis and back, and draws its tick marks and labels. A
 * value's position is its fraction of Minimum..Maximum times AxisLine.ActualSize. A pixel maps
 * back to a date snapped to a grid of SmallChange times SmallChangeMultiplier steps starting at
 * Minimum. GetAxisValue stepping adds a SmallChange or LargeChange amount, rounds to that unit and
 * refuses results outside the range. The static helpers do the calendar arithmetic, and
 * roundDateTime and addInterval are also used by DateChartAxis. When AnnotationFormat is empty, a
 * label format is chosen from TickMarkInterval and how far Minimum and Maximum differ.
 */
using System;
using System.Globalization;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    public class DateTimeAxis : BaseAxis
    {
        #region Constructor
        public DateTimeAxis()
        {
        }
        #endregion

        #region AnnotationFormat DP
        public static readonly DependencyProperty AnnotationFormatProperty = DependencyProperty.Register(
      "AnnotationFormat", typeof(string), typeof(DateTimeAxis), new PropertyMetadata(new PropertyChangedCallback(OnAnnotationFormatPropertyChanged)));

        private static void OnAnnotationFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnAnnotationFormatChanged();
        }

        /// <summary>
        /// An empty format is replaced by one derived from TickMarkInterval and the range.
        /// Assigning it re-enters this method through the property callback with a non-empty value,
        /// and that pass draws the axis, so the early return avoids drawing twice.
        /// </summary>
        private void OnAnnotationFormatChanged()
        {
            if (String.IsNullOrEmpty(this.AnnotationFormat))
            {

                // The short date format is the fallback whenever no case below picks something
                // finer.
                string dateFormat = "d";

                // DifferentMonth is cleared when DifferentYear is set, and DifferentHour,
                // DifferentMinute and DifferentSecond are each cleared when the flag just before
                // them is set; DifferentDay compares whole dates and is never cleared.
                bool DifferentYear = this.Maximum.Year != this.Minimum.Year;
                bool DifferentMonth = !DifferentYear && this.Maximum.Month != this.Minimum.Month;
                bool DifferentDay = this.Maximum.Date != this.Minimum.Date;
                bool DifferentHour = !DifferentDay && this.Maximum.Hour != this.Minimum.Hour;
                bool DifferentMinute = !DifferentHour && this.Maximum.Minute != this.Minimum.Minute;
                bool DifferentSecond = !DifferentMinute && this.Maximum.Second != this.Minimum.Second;
                    
                // Single letters are padded with spaces, as in " d ", " m " and " s ", so .NET
                // reads them as custom day, minute and second specifiers instead of the standard
                // short-date, month-day and sortable formats.
                switch (this.TickMarkInterval)
                {
                    case SliderAxisDateTimeIntervals.Millisecond:
                        // Example: millisecond ticks spanning different seconds are labelled like
                        // "5.250", while within one second only " 250 " appears.
                        if (DifferentSecond)
                            dateFormat = "s.fff";
                        else
                            dateFormat = " fff ";
                        break;
                    case SliderAxisDateTimeIntervals.Second:
                        if (!DifferentMinute)
                            dateFormat = " s ";
                        break;
                    case SliderAxisDateTimeIntervals.Minute:
                        if (DifferentHour)
                            dateFormat = "H:mm";
                        else
                            dateFormat = " m ";
                        break;
                    case SliderAxisDateTimeIntervals.Hour:
                        if (!DifferentDay)
                            dateFormat = "h tt";
                        break;
                    // Example: Minimum 3 Mar and Maximum 10 Mar of one year give " d " labels such
                    // as " 4 "; crossing into April gives the month-day pattern, and crossing a
                    // year gives the short date.
                    case SliderAxisDateTimeIntervals.Day:
                        if (DifferentYear)
                            dateFormat = "d";
                        else if (DifferentMonth)
                            dateFormat = "M";
                        else
                            dateFormat = " d ";
                        break;
                    case SliderAxisDateTimeIntervals.Month:
                        // "Y" is the standard year-month pattern; within one year only the
                        // abbreviated month name is shown.
                        if (DifferentYear)
                            dateFormat = "Y";
                        else
                            dateFormat = " MMM ";
                        break;
                    case SliderAxisDateTimeIntervals.Year:
                        dateFormat = " yyyy ";
                        break;
                }

                this.AnnotationFormat = dateFormat;
                return;
            }
            this.drawAxis();
        }

        public string AnnotationFormat
        {
            get { return (string)this.GetValue(AnnotationFormatProperty); }
            set { this.SetValue(AnnotationFormatProperty, value); }
        }
        #endregion

        //DateTime Range

        #region Minimum DP
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
      "Minimum", typeof(DateTime), typeof(DateTimeAxis), new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnMinimumPropertyChanged)));

        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnMinimumChanged();
        }
        /// <summary>
        /// A new bound moves every position, so the axis is redrawn and the change is raised.
        /// </summary>
        private void OnMinimumChanged()
        {
            this.drawAxis();
            this.fireAxisChangedEvent();
        }
        [System.ComponentModel.TypeConverter(typeof(Utils.DateTimeTypeConverter))]
        public DateTime Minimum
        {
            get { return (DateTime)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }
        #endregion

        #region Maximum DP
        /// <summary>
        /// Like Minimum's DateTime.Now default, this default is evaluated once when the static
        /// fields initialize, so an axis with neither bound set spans the seven days after that
        /// moment.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
      "Maximum", typeof(DateTime), typeof(DateTimeAxis), new PropertyMetadata(DateTime.Now.AddDays(7), new PropertyChangedCallback(OnMaximumPropertyChanged)));

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnMaximumChanged();
        }
        private void OnMaximumChanged()
        {
            this.drawAxis();
            this.fireAxisChangedEvent();
        }
        [System.ComponentModel.TypeConverter(typeof(Utils.DateTimeTypeConverter))]
        public DateTime Maximum
        {
            get { return (DateTime)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }
        #endregion

        #region TickMarkInterval DP
        public static readonly DependencyProperty TickMarkIntervalProperty = DependencyProperty.Register(
      "TickMarkInterval", typeof(SliderAxisDateTimeIntervals), typeof(DateTimeAxis), new PropertyMetadata(SliderAxisDateTimeIntervals.Day, new PropertyChangedCallback(OnTickMarkIntervalPropertyChanged)));

        private static void OnTickMarkIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnTickMarkIntervalChanged();
        }
        private void OnTickMarkIntervalChanged()
        {
            // Interval changes redraw just the tick marks, not the whole axis.
            this.drawTickMarks();
        }
        public SliderAxisDateTimeIntervals TickMarkInterval
        {
            get { return (SliderAxisDateTimeIntervals)this.GetValue(TickMarkIntervalProperty); }
            set { this.SetValue(TickMarkIntervalProperty, value); }
        }
        #endregion

        #region TickMarkIntervalMultiplier DP
        // Zero or negative multipliers are refused before they are stored; a zero step would
        // never advance the tick loop.
        public static readonly DependencyProperty TickMarkIntervalMultiplierProperty = DependencyProperty.Register(
      "TickMarkIntervalMultiplier", typeof(int), typeof(DateTimeAxis), new PropertyMetadata(1, new PropertyChangedCallback(OnTickMarkIntervalMultiplierPropertyChanged)), new ValidateValueCallback(v => (int)v >= 1));

        private static void OnTickMarkIntervalMultiplierPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnTickMarkIntervalMultiplierChanged();
        }
        private void OnTickMarkIntervalMultiplierChanged()
        {
            this.drawTickMarks();
        }
        public int TickMarkIntervalMultiplier
        {
            get { return (int)this.GetValue(TickMarkIntervalMultiplierProperty); }
            set { this.SetValue(TickMarkIntervalMultiplierProperty, value); }
        }

        #endregion

        #region LargeChange DP
        /// <summary>
        /// Calendar unit of a Large step in GetAxisValue stepping.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
      "LargeChange", typeof(SliderAxisDateTimeIntervals), typeof(DateTimeAxis), new PropertyMetadata(SliderAxisDateTimeIntervals.Day, new PropertyChangedCallback(OnMajorTickMarkFrequencyPropertyChanged)));

        private static void OnMajorTickMarkFrequencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnMajorTickMarkFrequencyChanged();
        }
        private void OnMajorTickMarkFrequencyChanged()
        {
            this.drawAxis();
        }
        public SliderAxisDateTimeIntervals LargeChange
        {
            get { return (SliderAxisDateTimeIntervals)this.GetValue(LargeChangeProperty); }
            set { this.SetValue(LargeChangeProperty, value); }
        }
        #endregion

        #region LargeChangeMultiplier DP
        public static readonly DependencyProperty LargeChangeMultiplierProperty = DependencyProperty.Register(
      "LargeChangeMultiplier", typeof(int), typeof(DateTimeAxis), new PropertyMetadata((int)1, new PropertyChangedCallback(OnLargeChangeMultiplierPropertyChanged)));

        private static void OnLargeChangeMultiplierPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
            {
                // Values below 1 are rejected by throwing from the change callback rather than
                // from a validate callback, so this check runs after the property system has
                // accepted the value.
                if ((int)e.NewValue < 1)
                    throw new System.ArgumentOutOfRangeException("LargeChangeMultiplier", "LargeChangeMultiplier cannot be less than 1.");

                ms.OnLargeChangeMultiplierChanged();
            }
        }
        private void OnLargeChangeMultiplierChanged()
        {
            this.drawAxis();
        }

        public int LargeChangeMultiplier
        {
            get { return (int)this.GetValue(LargeChangeMultiplierProperty); }
            set { this.SetValue(LargeChangeMultiplierProperty, value); }
        }

        #endregion

        #region SmallChangeMultiplier DP
        public static readonly DependencyProperty SmallChangeMultiplierProperty = DependencyProperty.Register(
      "SmallChangeMultiplier", typeof(int), typeof(DateTimeAxis), new PropertyMetadata((int)1, new PropertyChangedCallback(OnSmallChangeMultiplierPropertyChanged)));

        private static void OnSmallChangeMultiplierPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
            {
                // Same below-1 rejection as LargeChangeMultiplier, also run from the change
                // callback.
                if ((int)e.NewValue < 1)
                    throw new System.ArgumentOutOfRangeException("SmallChangeMultiplier", "SmallChangeMultiplier cannot be less than 1.");

                ms.OnSmallChangeMultiplierChanged();
            }
        }
        private void OnSmallChangeMultiplierChanged()
        {
            // Nothing is redrawn before the template supplies MainGrid; the multiplier also
            // changes pixel snapping, so the change is raised as well.
            if (this.MainGrid != null)
            {
                this.drawAxis();
                this.fireAxisChangedEvent();
            }
        }
        public int SmallChangeMultiplier
        {
            get { return (int)this.GetValue(SmallChangeMultiplierProperty); }
            set { this.SetValue(SmallChangeMultiplierProperty, value); }
        }

        #endregion

        #region SmallChange DP
        /// <summary>
        /// Calendar unit of a Small step, of the pixel-to-date snapping grid, and of the rounding
        /// applied to fromObj in GetAxisValue and in CompareAxisDataPoints.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
      "SmallChange", typeof(SliderAxisDateTimeIntervals), typeof(DateTimeAxis), new PropertyMetadata(SliderAxisDateTimeIntervals.Day, new PropertyChangedCallback(OnSmallChangePropertyChanged)));

        private static void OnSmallChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeAxis ms = d as DateTimeAxis;
            if (ms != null)
                ms.OnSmallChangeChanged();
        }
        private void OnSmallChangeChanged()
        {
            if (this.MainGrid != null)
            {
                this.drawAxis();
                this.fireAxisChangedEvent();
            }
        }
        public SliderAxisDateTimeIntervals SmallChange
        {
            get { return (SliderAxisDateTimeIntervals)this.GetValue(SmallChangeProperty); }
            set { this.SetValue(SmallChangeProperty, value); }
        }
        #endregion

        internal override void drawTickMarks()
        {
            // Skipped until the template and loading are complete; the base drawing runs first,
            // and when tick marks are hidden nothing is added after it.
            if (this.MainGrid == null || !this._loadingComplete)
                return;
            base.drawTickMarks();

            //if not displayed, exit
            if (this.TickMarkPosition == SliderAxisTickMarkPositions.None)
                return;

            // With ShowEndTickMarks, ticks start at Minimum and may include Maximum; without it
            // they start one interval in and stop before Maximum. The one-year-later bound always
            // exceeds Maximum, so in that case the Maximum check ends the loop. Example with Day
            // and multiplier 1 from 1 Mar to 4 Mar: 1, 2, 3 and 4 Mar with end marks, otherwise
            // only 2 and 3 Mar.
            DateTime initDateTime = this.ShowEndTickMarks ? this.Minimum : addInterval(this.Minimum, this.TickMarkInterval, this.TickMarkIntervalMultiplier);
            DateTime endDateTime = this.ShowEndTickMarks ? this.Maximum.AddYears(1) : this.Maximum;

            DateTime dateTime = initDateTime;

            while (dateTime.CompareTo(endDateTime) == -1 && dateTime.CompareTo(this.Maximum) < 1)
            {
                initDateTime = dateTime;

                string tickMarkLabel;
                // When Language is set locally with a non-empty IETF tag, labels are formatted in
                // that culture, falling back to the current culture if the result is empty;
                // otherwise the current culture is used.
                if (this.ReadLocalValue(FrameworkElement.LanguageProperty) is System.Windows.Markup.XmlLanguage && !string.IsNullOrEmpty((this.GetValue(FrameworkElement.LanguageProperty) as System.Windows.Markup.XmlLanguage).IetfLanguageTag))
                {
                    tickMarkLabel = initDateTime.ToString(this.AnnotationFormat, new CultureInfo((this.GetValue(FrameworkElement.LanguageProperty) as System.Windows.Markup.XmlLanguage).IetfLanguageTag));
                    if (string.IsNullOrEmpty(tickMarkLabel))
                        tickMarkLabel = initDateTime.ToString(this.AnnotationFormat);
                }
                else
                {
                    tickMarkLabel = initDateTime.ToString(this.AnnotationFormat);
                }


                // Each tick is placed at its date's fraction of the range, as computed by
                // GetPositionForAxisValue.
                this.drawSingleTickMark(initDateTime, this.GetPositionForAxisValue(initDateTime, SliderAxisValueRangeEdges.Center), tickMarkLabel);

                dateTime = addInterval(initDateTime, this.TickMarkInterval, this.TickMarkIntervalMultiplier);
            }
        }

        private double axisSize
        {
            get
            {
                // Axis length in pixels, taken from the rendered axis line.
                return this.AxisLine.ActualSize;
            }
        }

        private TimeSpan pixelTimeSpan
        {
            get
            {
                DateTime maxD = this.Maximum;
                // Time per pixel is the range's ticks integer-divided by the axis length truncated
                // to whole pixels. Example: a 7-day range on a 700 px axis gives 8,640,000,000
                // ticks, which is 14.4 minutes per pixel.
                return TimeSpan.FromTicks((maxD.Ticks - this.Minimum.Ticks) / (long)this.axisSize);
            }
        }

        private TimeSpan getPixelPositionSpan(double pixel)
        {
            return new TimeSpan(this.pixelTimeSpan.Ticks * (long)pixel);
        }

        public override object GetAxisValue(double pixel)
        {
            // Pixels are rounded first. A pixel on the axis maps linearly to a date, which is then
            // snapped to the SmallChange grid anchored at Minimum and capped at Maximum. A pixel
            // past the end gives Maximum, and a negative pixel gives null.
            pixel = Math.Round(pixel);
            if (pixel <= this.axisSize && pixel >= 0)
            {
                // Example: Minimum at midnight, 7 days over 700 px, SmallChange Day with
                // multiplier 1, pixel 350. 350 times 14.4 minutes is 3.5 days, which is noon of
                // day 3. roundDateTime keeps day 3 because hour 12 is not above 12, and
                // roundToInterval returns Minimum plus 3 days.
                DateTime dt = new DateTime(this.Minimum.Ticks + this.getPixelPositionSpan(pixel).Ticks);

                dt = roundToInterval(dt, this.Minimum, this.SmallChange, this.SmallChangeMultiplier);

                if (dt.CompareTo(this.Maximum) <= 0)
                    return dt;
                else
                    return this.Maximum;
            }
            else if (pixel > this.axisSize)
                return this.Maximum;
            else
                return null;
        }

        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
            // Null gives NaN. Otherwise the result is the value's fraction of Minimum..Maximum,
            // clamped to 0..1, times the axis length and rounded to a whole pixel; for example, 3
            // days into a 7-day range on 700 px gives 300.
            if (o == null)
                return double.NaN;

            double w;

            DateTime dtValue = getDateTime(o);

            // Both tick differences are divided by the same factor, so the ratio is unchanged.
            long conversionFactor = 1000000000;
            double normalizedValue = ((double)(dtValue.Ticks - Minimum.Ticks) / (double)conversionFactor) / ((double)(Maximum.Ticks - Minimum.Ticks) / (double)conversionFactor);

            if (normalizedValue > 1d)
                normalizedValue = 1d;

            if (normalizedValue < 0d)
                normalizedValue = 0d;

            w = this.axisSize * normalizedValue;

            if (w > this.axisSize+0.01)
                return double.NaN;
            if (w < 0)
                return double.NaN;

            return Math.Round(w);
        }

        public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            if (fromObj == null)
                return null;
            // fromObj is always rounded to SmallChange, even for a Large step. One step is then
            // added (negated for Previous), the result is rounded to that step's unit, and null is
            // returned if it leaves Minimum..Maximum. Example: from 3 Mar 10:00 with a Small Day
            // step of 1 and Next, the result is 4 Mar 00:00.
            DateTime fromDate = roundDateTime(getDateTime(fromObj), this.SmallChange);
            SliderAxisDateTimeIntervals interval = this.SmallChange;
            int multiplier = this.SmallChangeMultiplier;

            if (step == SliderTickMarkKind.Large)
            {
                interval = this.LargeChange;
                multiplier = this.LargeChangeMultiplier;
            }
            if (direction == SliderTickMarkTraversalDirection.Previous)
                multiplier = -multiplier;

            DateTime returnDate = addInterval(fromDate, interval, multiplier);

            returnDate = roundDateTime(returnDate, interval);

            if (returnDate.CompareTo(this.Minimum) == -1 || returnDate.CompareTo(this.Maximum) == 1)
                return null;
            else
                return returnDate;
        }


        public override object GetAxisMinimum()
        {
            return Minimum;
        }

        public override object GetAxisMaximum()
        {
            return Maximum;
        }

        private int CompareAxisDataPoints(object x, object y)
        {
            // Both values are rounded to SmallChange before comparing, so values that round to the
            // same unit compare equal.
            DateTime dt_x = roundDateTime(getDateTime(x), this.SmallChange);
            DateTime dt_y = roundDateTime(getDateTime(y), this.SmallChange);

            return dt_x.CompareTo(dt_y);

        }
        #region Helper Methods
        /// <summary>
        /// Rounds to the nearest whole interval by looking only at the next smaller field, with
        /// halves rounding down. A push up by one unit happens for milliseconds above 500, seconds
        /// above 30, minutes above 30, hours above 12, days above half the month (integer division)
        /// and months above 6. Kind is kept, and Millisecond or any other value only drops ticks
        /// below a millisecond.
        /// </summary>
        internal static DateTime roundDateTime(DateTime dt, SliderAxisDateTimeIntervals interval)
        {
            int hour = 0;
            if (interval == SliderAxisDateTimeIntervals.Second)
            {
                if (dt.Millisecond > 500)
                    dt = dt.AddSeconds(1);

                return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Kind);
            }
            else if (interval == SliderAxisDateTimeIntervals.Minute)
            {
                if (dt.Second > 30)
                    dt = dt.AddMinutes(1);

                return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 0, dt.Kind);
            }
            else if (interval == SliderAxisDateTimeIntervals.Hour)
            {
                if (dt.Minute > 30)
                    dt = dt.AddHours(1);

                return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0, 0, dt.Kind);
            }
            else if (interval == SliderAxisDateTimeIntervals.Day)
            {
                // Only the hour is inspected, so 12:59 rounds down to the same day while 13:00
                // rounds up to the next.
                if (dt.Hour > 12)
                    dt = dt.AddDays(1);

                return new DateTime(dt.Year, dt.Month, dt.Day, hour, 0, 0, 0, dt.Kind);
            }
            else if (interval == SliderAxisDateTimeIntervals.Month)
            {
                // Example: in a 31-day month the threshold is 15, so the 16th rounds to the next
                // month's 1st and the 15th down to this month's 1st; in a 28-day February the 15th
                // already rounds up.
                if (dt.Day > DateTime.DaysInMonth(dt.Year, dt.Month) / 2)
                    dt = dt.AddMonths(1);

                return new DateTime(dt.Year, dt.Month, 1, hour, 0, 0, 0, dt.Kind);

            }
            else if (interval == SliderAxisDateTimeIntervals.Year)
            {
                if (dt.Month > 6)
                    dt = dt.AddYears(1);

                return new DateTime(dt.Year, 1, 1, hour, 0, 0, 0, dt.Kind);

            }
            else
            {
                return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, dt.Kind);
            }
        }

        /// <summary>
        /// Adds multiplier units of the interval; negative multipliers move backwards, and an
        /// interval outside the listed cases returns the value unchanged. AddMonths and AddYears
        /// clamp to the last valid day, so 31 Jan plus one month is the end of February.
        /// </summary>
        internal static DateTime addInterval(DateTime value, SliderAxisDateTimeIntervals interval, int multiplier)
        {
            DateTime dt = value;
            SliderAxisDateTimeIntervals i = interval;

            switch (i)
            {
                case SliderAxisDateTimeIntervals.Millisecond: dt = value.AddMilliseconds(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Second: dt = value.AddSeconds(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Minute: dt = value.AddMinutes(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Hour: dt = value.AddHours(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Day: dt = value.AddDays(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Month: dt = value.AddMonths(multiplier);
                    break;
                case SliderAxisDateTimeIntervals.Year: dt = value.AddYears(multiplier);
                    break;
            }

            return dt;
        }

        /// <summary>
        /// Snaps dt to the grid from, from plus one step, from plus two steps, and so on. dt is
        /// first rounded to the interval, the loop advances until a grid point passes dt, and the
        /// closer neighbour wins, with a tie going to the later point. With a positive multiplier,
        /// a dt before from returns from. Example: from 1 Mar with Day and multiplier 2, dt 4 Mar
        /// 06:00 rounds to 4 Mar; 3 Mar and 5 Mar are equally far, so 5 Mar is returned.
        /// </summary>
        internal static DateTime roundToInterval(DateTime dt, DateTime from, SliderAxisDateTimeIntervals interval, int multiplier)
        {
            dt = roundDateTime(dt, interval);
            DateTime currentDate = addInterval(from, interval, multiplier);
            DateTime previousDate = from;

            while (currentDate.CompareTo(dt) < 1)
            {
                previousDate = currentDate;
                currentDate = addInterval(currentDate, interval, multiplier);
            }

            if (dt.Ticks - previousDate.Ticks >= currentDate.Ticks - dt.Ticks)
                return currentDate;
            else
                return previousDate;
        }

        /// <summary>
        /// DateTime values pass through unchanged. Anything else is parsed from its ToString text
        /// using US month/day/year conventions, with extra whitespace allowed and local time
        /// assumed. Text that cannot be parsed raises ArgumentException.
        /// </summary>
        internal static DateTime getDateTime(object o)
        {
            CultureInfo enus = new CultureInfo("en-US");
            DateTime dt;

            if (o is DateTime)
            {
                dt = (DateTime)o;
            }
            else if (!DateTime.TryParse(o.ToString(), enus.DateTimeFormat, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out dt))
            {
                throw new ArgumentException(String.Format("DateTimeAxis: '{0}' is not a valid DateTime value. Please make sure dates are entered in US m/d/y format.", o));
            }

            return dt;
        }

        #endregion

        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();
            // Once the template exists, runs the format logic so an empty AnnotationFormat gets
            // its default and the axis is drawn.
            this.OnAnnotationFormatChanged();
        }
    }
}
