/*
 * Snaps a base chart axis to a coarser set of master points. It records the pixel positions
 * reached by stepping SingleValueRange small ticks from the axis minimum. Pixel lookups,
 * value-to-position mapping and tick traversal all go through GetNearestMasterDataPoint, so
 * callers only see those points. The position list is filled lazily on the first lookup and
 * rebuilt in fireAxisChanged. It stays empty until isChartReady is true, and while it is empty
 * lookups return null. Positions are compared after Math.Round, so points on the same whole pixel
 * count as equal.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ComponentArt.Win.UI.Input
{
    public class ChartAxis : BaseChartAxis
    {
        #region Constructor
        public ChartAxis()
        {
            this.masterDataPointPositions = new Collection<double>();
        }
        #endregion

        #region SingleValueRange DP
        /// <summary>
        /// Number of small tick steps taken between neighbouring master points; the default of 1
        /// makes every small tick a master point.
        /// </summary>
        public static readonly DependencyProperty SingleValueRangeProperty = DependencyProperty.Register(
      "SingleValueRange", typeof(int), typeof(ChartAxis),  new PropertyMetadata((int)1, new PropertyChangedCallback(OnSingleValueRangePropertyChanged)));

        private static void OnSingleValueRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartAxis ms = d as ChartAxis;
            if (ms != null)
                ms.OnSingleValueRangeChanged();
        }
        /// <summary>
        /// Not gated on isChartReady here; populateMasterPointsCollection checks that flag itself
        /// before rebuilding.
        /// </summary>
        private void OnSingleValueRangeChanged()
        {
            fireAxisChanged();
        }
        public int SingleValueRange
        {
            get { return (int)this.GetValue(SingleValueRangeProperty); }
            set { this.SetValue(SingleValueRangeProperty, value); }
        }
        #endregion

        /// <summary>
        /// Unrounded pixel positions of the master points, in the order they were reached from the
        /// axis minimum; index 0 is the minimum's position.
        /// </summary>
        Collection<double> masterDataPointPositions;

        /// <summary>
        /// Returns the axis value of the master point closest to o, or null when o cannot be mapped
        /// to a position or no master points exist.
        /// </summary>
        public virtual object GetNearestMasterDataPoint(object o)
        {
            double o_position = 0;

            // Any exception while mapping o to a pixel becomes a null result instead of
            // propagating.
            try { o_position = Math.Round(base.GetPositionForAxisValue(o, SliderAxisValueRangeEdges.Center)); }
            catch{
                return null;
            }

            if (this.masterDataPointPositions.Count == 0)
                this.populateMasterPointsCollection();

            //find one that o falls into
            if (this.masterDataPointPositions.Count > 0)
            {
                // Before and After both start on the first point; the loop walks adjacent pairs
                // and stops at the first pair whose rounded ends enclose o, and if none does,
                // Before ends on the last point while After stays on the first.
                double masterDataPointBefore = this.masterDataPointPositions[0];
                double masterDataPointAfter = masterDataPointBefore;

                foreach (double m in this.masterDataPointPositions)
                {
                    double p = (double)m;
                    
                    // Example: with positions 0, 40 and 80 and o at 55, the pair 40..80 matches
                    // and, since 15 is less than 25, the value at 40 is returned; at exactly 60
                    // the tie also goes to 40, and a position past the last point returns the last
                    // point.
                    if (Math.Round(masterDataPointBefore) <= o_position && o_position <= Math.Round(p))
                    {
                        masterDataPointAfter = p;
                        break;
                    }

                    masterDataPointBefore = p;
                }

                //check the last point
                if (o_position > this.masterDataPointPositions[this.masterDataPointPositions.Count - 1])
                    return base.GetAxisValue(this.masterDataPointPositions[this.masterDataPointPositions.Count - 1]);
                
                //return which it is closer to
                if (Math.Abs(masterDataPointBefore - o_position) > Math.Abs(masterDataPointAfter - o_position))
                    return base.GetAxisValue(masterDataPointAfter);
                else
                    return base.GetAxisValue(masterDataPointBefore);            

            }

            // Reached only when no master points could be built.
            return null; 
        }

        /// <summary>
        /// Rebuilds the master points before the base raises the change, so anything reacting to it
        /// reads positions for the new range.
        /// </summary>
        internal override void fireAxisChanged(EventArgs e)
        {
            this.populateMasterPointsCollection();
            base.fireAxisChanged(e);
        }

        private void populateMasterPointsCollection()
        {
            if (this.isChartReady)
            {
                object rangeStart = this.GetAxisMinimum();
                double rangeStartPosition = Math.Round(base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center));
                // The rounded pixel of the axis maximum bounds the walk and may be appended as the
                // final point.
                double maxValue = Math.Round(base.GetPositionForAxisValue(this.GetAxisMaximum(), SliderAxisValueRangeEdges.Center));

                this.masterDataPointPositions.Clear();

                double rangeMarkerPosition = base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center);
                // Rounded positions are compared, so a step landing up to half a pixel past the
                // maximum is still recorded.
                while (Math.Round(rangeMarkerPosition) <= maxValue)
                {
                    this.masterDataPointPositions.Add(rangeMarkerPosition);

                    // Advance SingleValueRange small ticks; a null from the base means there is no
                    // further tick and ends the walk.
                    for (int i = 0; i < this.SingleValueRange; i++)
                    {
                        rangeStart = base.GetAxisValue(rangeStart, SliderTickMarkTraversalDirection.Next, SliderTickMarkKind.Small);
                        if (rangeStart == null)
                            break;
                    }

                    if (rangeStart == null)
                        break;

                    rangeMarkerPosition = base.GetPositionForAxisValue(rangeStart, SliderAxisValueRangeEdges.Center);
                }

                // If the walk stopped more than 4 pixels short of the maximum, the maximum's pixel
                // is added so the end of the axis can be snapped to; a last point at 80 with a
                // maximum of 100 adds 100, but a last point at 98 does not.
                if (Math.Abs(this.masterDataPointPositions[this.masterDataPointPositions.Count - 1] - maxValue) > 4)
                    this.masterDataPointPositions.Add(maxValue);
            }
        }

        #region IChartAxis Members
        /// <summary>
        /// Maps the pixel to the base value there, then snaps that value to the nearest master
        /// point.
        /// </summary>
        public override object GetAxisValue(double pixel)
        {
            return this.GetNearestMasterDataPoint(base.GetAxisValue(pixel));
        }

        public override object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            object o = fromObj;

            // Keeps stepping the base value in the given direction until its nearest master point
            // differs from fromObj's, then returns that master point; a null from the base ends
            // the loop and is returned as is. Before isChartReady every comparison is 0, so the
            // loop runs until the base returns null.
            while (this.compareAxisValues(this.GetNearestMasterDataPoint(o), fromObj) == 0 && o != null)
                o = base.GetAxisValue(o, direction, step);

            if (o != null)
                o = this.GetNearestMasterDataPoint(o);

            return o;
        }

        /// <summary>
        /// Positions are reported for the snapped value, so every value that snaps to the same
        /// master point yields the same pixel.
        /// </summary>
        public override double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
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
