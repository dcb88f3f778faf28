/*
 * Snaps a base chart axis to calendar-aligned master points. Starting at the axis minimum, it
 * advances by SingleValueRange times SingleValueRangeMultiplier, rounds each date with
 * DateTimeAxis.roundDateTime and records the pixel position of each step. masterDataPointIndex
 * turns a value into the index of the closest recorded position. GetNearestMasterDataPoint, both
 * GetAxisValue overrides and GetPositionForAxisValue all go through it, so callers only see those
 * dates, rounded to SingleValueRange, and traversal moves one master point per call whatever the
 * step kind. The list is built lazily and rebuilt in fireAxisChanged; while the chart is not ready
 * it stays empty and lookups return null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    public class DateChartAxis : BaseChartAxis
    {
        #region Constructor
        public DateChartAxis()
        {
            this.masterDataPointPositions = new Collection<double>();
        }
        #endregion

        #region SingleValueRange DP
        /// <summary>
        /// Calendar unit of one master step and the unit master dates are rounded to; the default
        /// is Day.
        /// </summary>
        public static readonly DependencyProperty SingleValueRangeProperty = DependencyProperty.Register(
      "SingleValueRange", typeof(SliderAxisDateTimeIntervals), typeof(DateChartAxis), new PropertyMetadata((SliderAxisDateTimeIntervals)SliderAxisDateTimeIntervals.Day, new PropertyChangedCallback(OnSingleValueRangePropertyChanged)));

        private static void OnSingleValueRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateChartAxis ms = d as DateChartAxis;
            if (ms != null)
                ms.OnSingleValueRangeChanged();
        }
        private void OnSingleValueRangeChanged()
        {
            // Changes made before the chart is ready trigger nothing here.
            if (this.isChartReady)
                fireAxisChanged(); 
        }
        public SliderAxisDateTimeIntervals SingleValueRange
        {
            get { return (SliderAxisDateTimeIntervals)this.GetValue(SingleValueRangeProperty); }
            set { this.SetValue(SingleValueRangeProperty, value); }
        }
        #endregion

        #region SingleValueRangeMultiplier DP
        // Zero or negative multipliers are refused before they are stored; a zero step would
        // never advance the master point loop.
        public static readonly DependencyProperty SingleValueRangeMultiplierProperty = DependencyProperty.Register(
      "SingleValueRangeMultiplier", typeof(int), typeof(DateChartAxis), new PropertyMetadata((int)1, new PropertyChangedCallback(OnSingleValueRangeMultiplierPropertyChanged)), new ValidateValueCallback(v => (int)v >= 1));

        private static void OnSingleValueRangeMultiplierPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateChartAxis ms = d as DateChartAxis;
            if (ms != null)
                ms.OnSingleValueRangeMultiplierChanged();
        }
        private void OnSingleValueRangeMultiplierChanged()
        {
            if (this.isChartReady)
                fireAxisChanged(); 
        }
        public int SingleValueRangeMultiplier
        {
            get { return (int)this.GetValue(SingleValueRangeMultiplierProperty); }
            set { this.SetValue(SingleValueRangeMultiplierProperty, value); }
        }
        #endregion

        /// <summary>
        /// Unrounded pixel positions of master points, in the order they were generated from the
        /// axis minimum, possibly ending with the maximum's rounded pixel.
        /// </summary>
        Collection<double> masterDataPointPositions;

        public virtual object GetNearestMasterDataPoint(object o)
        {
            int index = this.masterDataPointIndex(o);

            if (index == -1)
                return null;

            // The chosen master pixel is turned back into a date by the base axis and rounded to
            // SingleValueRange, so the result is a whole unit even if the pixel-to-date conversion
            // lands between units.
            object dateObject = base.GetAxisValue(this.masterDataPointPositions[index]);
            return DateTimeAxis.roundDateTime((DateTime)dateObject, this.SingleValueRange);
        }

        internal override void fireAxisChanged(EventArgs e)
        {
            this.populateMasterPointsCollection();
            base.fireAxisChanged(e);
        }

        /// <summary>
        /// Rebuilds the master point list; does nothing until isChartReady is set.
        /// </summary>
        private void populateMasterPointsCollection()
        {
            if (this.isChartReady)
            {
                object rangeStart = this.GetAxisMinimum();
                int minYear = ((DateTime)rangeStart).Year;
                double rangeStartPosition = Math.Round(base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center));
                double maxValue = Math.Round(base.GetPositionForAxisValue(this.GetAxisMaximum(), SliderAxisValueRangeEdges.Center));

                this.masterDataPointPositions.Clear();

                double rangeMarkerPosition = base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center);
                // Rounded positions are compared against the rounded maximum, so a step up to half
                // a pixel past it is still recorded.
                while (Math.Round(rangeMarkerPosition) <= maxValue)
                {
                    this.masterDataPointPositions.Add(rangeMarkerPosition);

                    // The first point is the minimum itself, unrounded; later points are rounded
                    // after each step. Example: from 20 Jan with Month and multiplier 3, 20 Apr
                    // rounds to 1 May because 20 is above 30 / 2, and the next step gives 1 Aug.
                    rangeStart = DateTimeAxis.roundDateTime(DateTimeAxis.addInterval((DateTime)rangeStart, this.SingleValueRange, this.SingleValueRangeMultiplier), this.SingleValueRange);

                    if (rangeStart == null)
                        break;

                    rangeMarkerPosition = base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center);
                }

                // If the walk stopped more than 4 pixels short of the maximum, the maximum's pixel
                // is appended as a final master point.
                if (Math.Abs(this.masterDataPointPositions[this.masterDataPointPositions.Count - 1] - maxValue) > 4)
                    this.masterDataPointPositions.Add(maxValue);

            }
        }

        #region IChartAxis Members
        public override object GetAxisValue(double pixel)
        {
            return this.GetNearestMasterDataPoint(base.GetAxisValue(pixel));
        }

        /// <summary>
        /// Returns -1 for null, for values the base cannot map (any exception), for non-finite
        /// positions, and whenever fewer than two master points exist.
        /// </summary>
        private int masterDataPointIndex(object o)
        {
            if (o == null)
                return -1;

            int masterDataPointIndex = -1;

            double o_position = 0;

            try
            {
                o_position = Math.Round(base.GetPositionForAxisValue(o, SliderAxisValueRangeEdges.Center));
            }
            catch
            {
                return -1;
            }

            if (double.IsNaN(o_position) || double.IsInfinity(o_position) || double.IsNegativeInfinity(o_position) || double.IsPositiveInfinity(o_position))
                return -1;

            // The list is filled lazily on the first lookup.
            if (this.masterDataPointPositions.Count == 0)
                this.populateMasterPointsCollection();

            //find one that o falls into
            if (this.masterDataPointPositions.Count > 1)
            {
                int masterDataPointAfter_Index = -1;

                // Scans adjacent pairs from the start and keeps the index of the upper point of
                // the first pair whose rounded ends enclose the position.
                for (int m = 1; m < this.masterDataPointPositions.Count; m++)
                {
                    if (Math.Round(this.masterDataPointPositions[m - 1]) <= o_position && o_position <= Math.Round(this.masterDataPointPositions[m]))
                    {
                        masterDataPointAfter_Index = m;
                        break;
                    }

                }

                //check the last point
                if (o_position > this.masterDataPointPositions[this.masterDataPointPositions.Count - 1])
                    masterDataPointIndex = this.masterDataPointPositions.Count - 1;
                else
                {

                    // Example: with positions 0, 50 and 100, a position of 70 picks index 1 (20
                    // against 30), 75 is a tie and also picks the earlier index 1, and 80 picks
                    // index 2.
                    double masterDataPointBefore = this.masterDataPointPositions[masterDataPointAfter_Index - 1];
                    double masterDataPointAfter = this.masterDataPointPositions[masterDataPointAfter_Index];

                    //return which it is closer to
                    if (Math.Abs(masterDataPointBefore - o_position) > Math.Abs(masterDataPointAfter - o_position))
                        masterDataPointIndex = masterDataPointAfter_Index;
                    else
                        masterDataPointIndex = masterDataPointAfter_Index - 1;
                }

            }

            return masterDataPointIndex;
        }

        /// <summary>
        /// Moves exactly one master point from fromObj's nearest one. It returns null when fromObj
        /// has no nearest point or when the move would leave the list, such as Previous from index
        /// 0. The target is rounded to SingleValueRange, and a non-DateTime base result gives null.
        /// </summary>
        public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            int i = this.masterDataPointIndex(fromObj);

            if (i < 0)
                return null;

            if (i == 0 && direction == SliderTickMarkTraversalDirection.Previous)
                return null;

            if (i == this.masterDataPointPositions.Count - 1 && direction == SliderTickMarkTraversalDirection.Next)
                return null;

            object o;
            if (direction == SliderTickMarkTraversalDirection.Previous)
                o = base.GetAxisValue(this.masterDataPointPositions[i - 1]);
            else
                o = base.GetAxisValue(this.masterDataPointPositions[i + 1]);

            if (o is DateTime)
                return DateTimeAxis.roundDateTime((DateTime)o, this.SingleValueRange);
            else
                return null;
        }

        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
            // Positions are reported for the snapped date, so every value that snaps to the same
            // master point yields the same pixel.
            return base.GetPositionForAxisValue(this.GetNearestMasterDataPoint(o), edge);
        }

        #endregion

        internal int compareAxisValues(object x, object y)
        {
            // Values are ordered by the rounded pixels of their snapped master points; before the
            // chart is ready every pair compares equal.
            if (!this.isChartReady)
                return 0;
            return Math.Round(this.GetPositionForAxisValue(x, SliderAxisValueRangeEdges.Center)).CompareTo(Math.Round(this.GetPositionForAxisValue(y, SliderAxisValueRangeEdges.Center)));
        }
    }
}
