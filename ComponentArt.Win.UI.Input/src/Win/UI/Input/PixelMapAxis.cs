using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using ComponentArt.Win.UI.Input;
using ComponentArt.Win.UI.Utils;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>
    /// Class that computes positions based on a memory pointer approach to set tick mark locations.  
    /// Position of the tick mark is equal to the value it represents.  Large change should always
    /// be smaller than the smallest pixel amount represented on the axis and small change is always 1.
    /// </summary>
    public class PixelMapAxis : BaseAxis
    {
        #region declarations
        /// <summary>
        /// Identifies the ticks dependency property.
        /// </summary>
        public static readonly DependencyProperty TickmarksProperty =
            DependencyProperty.Register(
                "Tickmarks", typeof(ObservableCollection<double>), typeof(PixelMapAxis),
                new PropertyMetadata((PropertyChangedCallback)OnTickmarksPropertyChanged));

        /// <summary>
        /// Identifies the LargeChange dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register(
                "LargeChange", typeof(int), typeof(PixelMapAxis),
                new PropertyMetadata((int)5, OnMajorTickMarkFrequencyPropertyChanged));

        /// <summary>
        /// Fixed at 1. A small keyboard step moves one tick, and roundResult snaps values to whole
        /// pixels.
        /// </summary>
        internal int SmallChange = 1;

        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PixelMapAxis"/> class.
        /// </summary>
        public PixelMapAxis()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        }
        #endregion

        #region draw
        /// <summary>
        /// Draws the tick marks.
        /// </summary>
        internal override void drawTickMarks()
        {
            if (MainGrid == null || !_loadingComplete)
                return;

            base.drawTickMarks();


            if (TickMarkPosition == SliderAxisTickMarkPositions.None)
                return;

            // An empty list draws no ticks.
            if (Tickmarks == null || Tickmarks.Count == 0)
                return;

            int start = 0;
            int end = Tickmarks.Count;

            if (!ShowEndTickMarks)
            {
                start = 1;
                end--;
            }

            for (int i = start; i < end; i++)
            {
                // Value and position are the same number, so a tick at 120 is drawn at pixel 120.
                drawSingleTickMark(Tickmarks[i], Tickmarks[i], Tickmarks[i].ToString());
            }
        }

        #endregion

        #region position to value calculation
        private double axisSize
        {
            get
            {
                return AxisLine.ActualSize;
            }
        }

        private double roundResult(double n)
        {
            return SmallChange * System.Math.Round(n / this.SmallChange);
        }


        /// <summary>
        /// Calculates the value of the tick mark nearest to the pixel.
        /// </summary>
        /// <param name="pixel">The pixel position.</param>
        /// <returns>
        /// The anchor point of the tickmark.
        /// </returns>
        public override object GetAxisValue(double pixel)
        {
            // A null or empty Tickmarks list gives index -1 and no value.
            int index = GetNearestTickMarkIndex(pixel);
            if (index < 0)
                return null;
            return Tickmarks[index];
        }
        #endregion

        #region value to position calculation
        /// <summary>
        /// Returns the numeric position from the actual value.
        /// </summary>
        /// <param name="o">The value of the point.</param>
        /// <param name="edge">specifies tickmarks default to SliderAxisValueRangeEdges.Center</param>
        /// <returns>
        /// The position if this value is inside the range. NaN if this value is outside of the range.
        /// </returns>
        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
            if (o == null || Tickmarks == null)
                return Double.NaN;

            double dataValue;
            if (o is string)
            {
                try { dataValue = double.Parse(o as string); }
                catch { return Double.NaN; }
            }
            else
                dataValue = (double)o;

            // The value is snapped to a whole pixel. Values beyond the track, allowing 0.01 px, or
            // below zero give NaN. In-range values take the position of the nearest tick, so a
            // value between ticks is drawn on a tick.
            dataValue = roundResult(dataValue);

            if (dataValue > axisSize + 0.01)
                return Double.NaN;

            if (dataValue < 0)
                return Double.NaN;

            int pos = GetNearestTickMarkIndex(dataValue);
            // The index is -1 only when Tickmarks is empty.
            if (pos > -1)
                return System.Math.Round(Tickmarks[pos]);
            else
                return Double.NaN;
        }
        #endregion

        /// <summary>
        /// overriding to control the traversal of tick marks for the keyboard arrow movement. 
        /// </summary>
        /// <param name="fromObj">The object to navigate from.</param>
        /// <param name="direction">Left or Right traversal</param>
        /// <param name="step">Small or Large change amount</param>
        /// <returns>
        /// The object at the specified traversal tick mark index.
        /// </returns>
        public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            if (fromObj == null || Tickmarks == null)
                return null;

            int add = this.SmallChange;

            if (step == SliderTickMarkKind.Large)
                add = this.LargeChange;

            if (direction == SliderTickMarkTraversalDirection.Left)
                add = -add;

            // fromObj is read as a pixel, matched to its nearest tick, and then stepped by tick
            // index. Example: with ticks 0, 50, 120, 200, stepping right from 118 finds index 2
            // and moves to 200.
            int index = GetNearestTickMarkIndex((double)fromObj) + add;
            if (index < 0 || index > Tickmarks.Count - 1)
                return null;

            return Tickmarks[index];

        }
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

        /// <summary>
        /// Expects Tickmarks sorted ascending. The scan walks adjacent pairs, and an exact tie goes
        /// to the right tick. Example: ticks 0, 50, 100 at pixel 25 give index 1. A pixel past the
        /// last tick gives the last index.
        /// </summary>
        private int GetNearestTickMarkIndex(double pixel)
        {
            if (Tickmarks == null)
                return -1;

            double left = 0;
            int leftIndex = -1;
            for (int i = 0; i < Tickmarks.Count; i++)
            {
                double right = Tickmarks[i];
                if (pixel >= left && pixel <= right)
                {
                    if ((pixel - left) < (right - pixel))
                    {
                        // Before the first tick, left is 0 and leftIndex is -1, so the first tick
                        // is returned instead.
                        if (left < Tickmarks[0])
                            return i;
                        else
                            return leftIndex;
                    }
                    return i;
                }
                else
                {
                    left = right;
                    leftIndex = i;
                }
            }
            return Tickmarks.Count - 1;
        }


        #region properties
        /// <summary>
        /// Gets or sets the Ticks for the slider.
        /// </summary>
        /// <value>The ticks.</value>
        [System.ComponentModel.TypeConverter(typeof(DoubleCollectionTypeConverter))]
        public ObservableCollection<double> Tickmarks
        {
            get
            {
                return (ObservableCollection<double>)GetValue(TickmarksProperty);
            }
            set
            {
                SetValue(TickmarksProperty, value);
            }
        }
        private static void OnTickmarksPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis RangeSlider = d as PixelMapAxis;
            if (RangeSlider != null)
            {
                // Detaching from the replaced collection stops its later edits from redrawing this
                // axis.
                if (e.OldValue != null)
                    (e.OldValue as ObservableCollection<double>).CollectionChanged -= RangeSlider.Tickmarks_CollectionChanged;
                RangeSlider.OnTickmarksChanged();
            }
        }

        private void OnTickmarksChanged()
        {
            if (Tickmarks != null)
            {
                // Removing before adding keeps a single subscription when the same collection is
                // set again.
                Tickmarks.CollectionChanged -= Tickmarks_CollectionChanged;
                Tickmarks.CollectionChanged += Tickmarks_CollectionChanged;
            }
            drawTickMarks();
            fireAxisChangedEvent();
        }

        /// <summary>
        /// Any add, remove or replace redraws the ticks and notifies listeners.
        /// </summary>
        private void Tickmarks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            drawTickMarks();
            fireAxisChangedEvent();
        }

        /// <summary>
        /// Specifies the minimum value of the ticks in the <see cref="Tickmarks"/> collection.
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum
        {
            get
            {
                // This is the first entry, taken as the smallest. An empty list gives 0.
                if (Tickmarks != null && Tickmarks.Count > 0)
                {
                    return Tickmarks[0];
                }
                return 0;
            }
        }

        /// <summary>
        /// Specifies the maximum value of the ticks in the <see cref="Tickmarks"/> collection.
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum
        {
            get
            {
                // This is the largest tick that still fits on the track, found by scanning from
                // the end. If no tick fits, or the list is empty, it is the track length. Example:
                // ticks 0, 50, 120, 400 on a 300 px track give 120.
                double size = axisSize;

                if (Tickmarks != null && Tickmarks.Count > 0)
                {
                    for (int i = Tickmarks.Count - 1; i > -1; i--)
                    {
                        if (Tickmarks[i] <= size)
                        {
                            size = Tickmarks[i];
                            break;
                        }
                    }
                }
                return size;

            }
        }

        /// <summary>
        /// Gets or sets the Large change (Acts as the tick mark indexing frequency)
        /// </summary>
        /// <value>The large change.</value>
        public int LargeChange
        {
            get
            {
                return (int)GetValue(LargeChangeProperty);
            }
            set
            {
                SetValue(LargeChangeProperty, value);
            }
        }
        private static void OnMajorTickMarkFrequencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PixelMapAxis RangeSlider = d as PixelMapAxis;
            if (RangeSlider != null)
            {
                RangeSlider.OnMajorTickMarkFrequencyChanged();
            }
        }

        /// <summary>
        /// Unlike the list axis, a LargeChange change here redraws the ticks and notifies
        /// listeners.
        /// </summary>
        private void OnMajorTickMarkFrequencyChanged()
        {
            drawTickMarks();
            fireAxisChangedEvent();
        }

        #endregion
    }
}
