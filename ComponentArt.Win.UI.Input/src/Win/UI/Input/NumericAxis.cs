using System;
using System.Windows;
using ComponentArt.Win.UI.Input;
using ComponentArt.Win.UI.Utils;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// A class that defines visual data positions for a double value range using change properties.  
    /// </summary>
    /// <remarks>
    /// This class has the option of setting a specific boundary range as well as setting Large and small change properties. 
    /// These properties allow for dynamically sizing the visual range control based solely on value types.
    /// Ex. Range 0 - 100 with large change value of 5. There will be 20 indexed tick marks. 
    /// </remarks>
    public class NumericAxis : BaseAxis
    {
        #region declarations
        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum", typeof(double), typeof(NumericAxis),
                new PropertyMetadata((double)0, OnMinimumPropertyChanged));

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum", typeof(double), typeof(NumericAxis),
                new PropertyMetadata((double)100, OnMaximumPropertyChanged));

        /// <summary>
        /// Identifies the LargeChange dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register(
                "LargeChange", typeof(double), typeof(NumericAxis),
                new PropertyMetadata((double)5, OnMajorTickMarkFrequencyPropertyChanged));

        /// <summary>
        /// Identifies the SmallChange dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register(
                "SmallChange", typeof(double), typeof(NumericAxis),
                new PropertyMetadata((double)1, OnSmallChangePropertyChanged));

        /// <summary>
        /// Identifies the DecimalRounding dependency property.
        /// </summary>
        public static readonly DependencyProperty DecimalRoundingProperty =
            DependencyProperty.Register(
                "DecimalRounding", typeof(int), typeof(NumericAxis),
                new PropertyMetadata(2, OnDecimalRoundingPropertyChanged));

        /// <summary>
        /// Identifies the TickMarkInterval dependency property.
        /// </summary>
        public static readonly DependencyProperty TickMarkIntervalProperty =
            DependencyProperty.Register(
                "TickMarkInterval", typeof(double), typeof(NumericAxis),
                new PropertyMetadata((double)10, OnTickMarkIntervalPropertyChanged));
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericAxis"/> class.
        /// </summary>
        public NumericAxis()
        {
        }
        #endregion

        #region draw
        /// <summary>
        /// Draws the tick marks.
        /// </summary>
        internal override void drawTickMarks()
        {
            // Nothing is drawn until the template grid exists and loading has finished. Property
            // changes that arrive before then draw nothing here.
            if (MainGrid == null || !_loadingComplete)
                return;

            base.drawTickMarks();


            if (TickMarkPosition == SliderAxisTickMarkPositions.None)
                return;

            int start = 0;
            // Counts the whole intervals across the range, rounded to nearest. Example: 0..100
            // with TickMarkInterval 10 gives end 10, which draws ticks at 0, 10, … 100.
            // TickMarkInterval is expected to be greater than zero.
            int end = (int)System.Math.Round((Maximum - Minimum) / TickMarkInterval);

            // Hiding end ticks drops the first and last index, so 0..100 by 10 draws 10 through
            // 90.
            if (!ShowEndTickMarks)
            {
                start = 1;
                end--;
            }

            for (int i = start; i <= end; i++)
            {
                double value = i * TickMarkInterval + Minimum;
                // A tick past Maximum, or closer to it than one SmallChange, is snapped onto
                // Maximum. This keeps the last tick on the track end when the range is not a
                // multiple of the interval. Example: 0..95 by 10 gives end = Round(9.5) = 10, and
                // the tick at 100 is drawn at 95. With end ticks hidden, the loop stops there
                // instead.
                if (System.Math.Abs(Maximum - value) < SmallChange || value > Maximum)
                {
                    if (!ShowEndTickMarks)
                        break;
                    value = Maximum;
                }

                // The label is the value rounded to DecimalRounding places, in its default string form.
                drawSingleTickMark(value, GetPositionForAxisValue(value, SliderAxisValueRangeEdges.Center), roundDataPoint(value).ToString());
            }
        }
        #endregion

        #region position to value calculation
        /// <summary>
        /// Pixels per unit of value. Example: a 300 px track over 0..100 gives 3. Equal Minimum and
        /// Maximum make this infinite.
        /// </summary>
        private double pixelRatio
        {
            get
            {
                return axisSize / (Maximum - Minimum);
            }
        }

        private double axisSize
        {
            get
            {
                return AxisLine.ActualSize;
            }
        }

        /// <summary>
        /// Snaps n to the nearest multiple of SmallChange. Math.Round rounds halves to even.
        /// Example: SmallChange 0.5 turns 3.3 into 3.5, and SmallChange 1 turns 2.5 into 2.
        /// </summary>
        private double roundResult(double n)
        {
            return SmallChange * System.Math.Round(n / this.SmallChange);
        }

        /// <summary>
        /// Calculates the axis value nearest the requested pixel parameter.
        /// </summary>
        /// <param name="pixel">The pixel position.</param>
        /// <returns>
        /// The nearest rounded value.
        /// </returns>
        public override object GetAxisValue(double pixel)
        {
            pixel = System.Math.Round(pixel);

            // Only pixels on the track map to a value. Pixels past the end give Maximum, and
            // negative pixels give null rather than Minimum. Example: a 300 px track over 0..100
            // with SmallChange 1 maps pixel 151 to 50.33, which snaps to 50. The snapping counts
            // from Minimum.
            if (pixel <= axisSize && pixel >= 0)
            {
                //from pixel calculate the value it is closest to, eg. getting value at mouseposition
                double testResult = roundResult(pixel / pixelRatio) + Minimum;

                // Rounding to DecimalRounding places removes floating error from the multiply,
                // e.g. 0.1 * 3 = 0.30000000000000004 becomes 0.3.
                return roundDataPoint(testResult);
            }
            else if (pixel > axisSize)
                return this.Maximum;

            return null;
        }
        #endregion

        #region value to position calculation

        private double roundDataPoint(double dp)
        {
            // int.MaxValue turns rounding off. Math.Round(double, int) throws
            // ArgumentOutOfRangeException for digits outside 0..15, so DecimalRounding must be
            // 0..15 or int.MaxValue.
            if (this.DecimalRounding < int.MaxValue)
                return System.Math.Round(dp, DecimalRounding);

            return dp;
        }
        /// <summary>
        /// Returns the numeric position from the actual value.
        /// </summary>
        /// <param name="o">The value of the point.</param>
        /// <param name="edge">specifies tickmarks default to SliderAxisValueRangeEdges.Center</param>
        /// <returns>
        /// The position if this value is inside the range. NaN if this value is outside of the range.
        /// </returns>
        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge )
        {
            if (o == null)
                return Double.NaN;

            double dataValue;
            // Strings are parsed with the current culture, and text that does not parse gives NaN.
            // Any other value must be a boxed double; a boxed int throws InvalidCastException on
            // the unbox.
            if (o is string)
            {
                try { dataValue = double.Parse(o as string); }
                catch { return Double.NaN;}
            }
            else
                dataValue = (double)o;

            dataValue = dataValue - Minimum;

            // The value is snapped to SmallChange relative to Minimum, then scaled. Example: on
            // 300 px over 0..100, 42.4 snaps to 42 and maps to 126 px.
            double dataPos = pixelRatio * roundResult(dataValue);

            // The 0.01 px tolerance keeps Maximum on the track despite floating error in
            // pixelRatio.
            if(dataPos > axisSize + 0.01)
                return Double.NaN;

            if (dataPos < 0)
                return Double.NaN;

            return System.Math.Round(dataPos);
        }

        #endregion

        #region default keyboard movement
            /// <summary>
            /// overriding to control the traversal of data points for the keyboard arrow movement. 
            /// </summary>
            /// <param name="fromObj">The object to navigate from.</param>
            /// <param name="direction">Left or Right traversal</param>
            /// <param name="step">Small or Large change amount</param>
            /// <returns>
            /// The object at the specified traversal point. Null if value falls outside of the axis bounds.
            /// </returns>
            public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
            {
                // Keyboard steps are SmallChange or LargeChange. The result is rounded, and a
                // result outside [Minimum, Maximum] returns null instead of being clamped.
                // Example: 0..100 with LargeChange 5, stepping right from 98 gives 103, which
                // returns null. fromObj must be a boxed double.
                if (fromObj == null)
                    return null;

                double add = this.SmallChange;

                if (step == SliderTickMarkKind.Large)
                    add = this.LargeChange;

                if (direction == SliderTickMarkTraversalDirection.Left)
                    add = -add;

                double val = roundDataPoint((double)fromObj + add);
                if (Minimum > val || val > Maximum)
                    return null;

                return val;
            } 
        #endregion

        #region get axis min/max
        /// <summary>
        /// Gets the axis minimum.
        /// </summary>
        /// <returns></returns>
        public override object GetAxisMinimum()
        {
            return this.Minimum;
        }
        /// <summary>
        /// Gets the axis maximum.
        /// </summary>
        /// <returns></returns>
        public override object GetAxisMaximum()
        {
            return this.Maximum;
        }
        #endregion
        #region properties
        /// <summary>
        /// Specifies the minimum value of the range.
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }
        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnMinimumChanged();
            }
        }

        /// <summary>
        /// A range change moves every position, so the axis is redrawn and listeners are notified.
        /// </summary>
        private void OnMinimumChanged()
        {
            drawAxis();
            fireAxisChangedEvent();
        }

        /// <summary>
        /// Specifies the maximum value of the range.
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);

            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }
        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnMaximumChanged();
            }
        }

        private void OnMaximumChanged()
        {
            drawAxis();
            fireAxisChangedEvent();
        }

        /// <summary>
        /// Gets or sets the Large change of the slider. Also useful for calculating Tickmark frequency.
        /// </summary>
        /// <value>The large change.</value>
        public double LargeChange
        {
            get
            {
                return (double)GetValue(LargeChangeProperty);
            }
            set
            {
                SetValue(LargeChangeProperty, value);
            }
        }
        private static void OnMajorTickMarkFrequencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnMajorTickMarkFrequencyChanged();
            }
        }

        /// <summary>
        /// A LargeChange change only redraws and raises no axis-changed event.
        /// </summary>
        private void OnMajorTickMarkFrequencyChanged()
        {
            drawAxis();
        }

        /// <summary>
        /// Gets or sets the small change of the slider.
        /// </summary>
        /// <value>The small change.</value>
        public double SmallChange
        {
            get
            {
                return (double)GetValue(SmallChangeProperty);
            }
            set
            {
                SetValue(SmallChangeProperty, value);
            }
        }
        private static void OnSmallChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnSmallChangeChanged();
            }
        }

        private void OnSmallChangeChanged()
        {
            // Before the template grid exists there is nothing to redraw, and no event is raised.
            if (MainGrid == null)
                return;
            drawAxis();
            fireAxisChangedEvent();
        }

        /// <summary>
        /// Specifies the DecimalRounding of the range.  Default is 2.
        /// </summary>
        /// <value>The DecimalRounding.</value>
        public int DecimalRounding
        {
            get
            {
                return (int)GetValue(DecimalRoundingProperty);
            }
            set
            {
                SetValue(DecimalRoundingProperty, value);
            }
        }
        private static void OnDecimalRoundingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnDecimalRoundingChanged();
            }
        }

        /// <summary>
        /// This redraws only the tick marks and raises no axis-changed event.
        /// </summary>
        private void OnDecimalRoundingChanged()
        {
            drawTickMarks();
        }
        /// <summary>
        /// The tickmark indexing frequency used for drawing the axis
        /// </summary>
        public double TickMarkInterval
        {
            get
            {
                return (double)GetValue(TickMarkIntervalProperty);
            }
            set
            {
                SetValue(TickMarkIntervalProperty, value);
            }
        }
        private static void OnTickMarkIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericAxis RangeSlider = d as NumericAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnTickMarkIntervalChanged();
            }
        }

        private void OnTickMarkIntervalChanged()
        {
            drawTickMarks();
        }
        #endregion
    }
}
