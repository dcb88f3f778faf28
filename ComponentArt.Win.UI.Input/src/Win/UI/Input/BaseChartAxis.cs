/*
 * Wraps another ISliderAxis (the Chart) and forwards every axis query to it, also showing the
 * chart inside the template's RootLayout grid when it is a FrameworkElement. Setting Chart or
 * applying the template runs OnChartChanged. That method moves the AxisChanged subscription to the
 * current chart, pushes the locally stored orientation, re-hosts the chart element and revalidates
 * the chart with isValidChart. Until the chart passes validation, queries return null or NaN and
 * no AxisChanged is raised. The chart's own AxisChanged re-runs the validation and is passed on to
 * this control's subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Win.UI.Input
{
    public class BaseChartAxis : Control, ISliderAxis
    {
        /// <summary>
        /// Null until OnApplyTemplate finds the "RootLayout" part; while it is null, OnChartChanged
        /// skips re-hosting the chart element.
        /// </summary>
        Grid rootLayout;
        /// <summary>
        /// Cached result of isValidChart, refreshed on every chart change and every AxisChanged
        /// from the chart; isChartReady combines it with a non-null Chart.
        /// </summary>
        bool _axisInitialized = false;
        public BaseChartAxis()
        {
            this.DefaultStyleKey = typeof(BaseChartAxis);
        }

        #region Dependency Property implementation
        /// <summary>
        /// Dependency property to hold the chart reference.
        /// </summary>
        public ISliderAxis Chart
        {
            get { return (ISliderAxis)GetValue(ChartProperty); }
            set { SetValue(ChartProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Chart.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChartProperty =
            DependencyProperty.Register("Chart", typeof(ISliderAxis),
            typeof(BaseChartAxis), new PropertyMetadata(OnChartPropertyChanged));

        private static void OnChartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseChartAxis chartAxis = d as BaseChartAxis;
            if (chartAxis != null)
            {
                // Detaches from the replaced chart so it no longer drives this control's
                // AxisChanged; the new chart is subscribed in OnChartChanged.
                if (e.OldValue is ISliderAxis)
                    (e.OldValue as ISliderAxis).AxisChanged -= chartAxis.ChartAxis_AxisChanged;
                chartAxis.OnChartChanged();
            }
        }

        private void OnChartChanged()
        {
            if (Chart != null)
            {
                // Removing before adding keeps a single subscription when this runs more than once
                // for the same chart, e.g. from the property change and again from
                // OnApplyTemplate.
                Chart.AxisChanged -= this.ChartAxis_AxisChanged;
                Chart.AxisChanged += this.ChartAxis_AxisChanged;
                Chart.AxisOrientation = this._localOrientation;
            }

            if (rootLayout != null)
            {
                // Clears any earlier chart element first; a chart that is not a FrameworkElement
                // leaves the root empty but still answers queries.
                rootLayout.Children.Clear();
                System.Windows.FrameworkElement chartElement = Chart as System.Windows.FrameworkElement;
                if (chartElement != null)
                    rootLayout.Children.Add(chartElement);
                this.UpdateLayout();
            }

            _axisInitialized = isValidChart();

            // Listeners are notified only when the new chart validated, so they never query a
            // chart that would return null or NaN.
            if (isChartReady)
            {
                fireAxisChanged();
            }
        }

        // Quickly validate if the value is valid.
        internal bool isValidChart()
        {
            // Fail if Chart is null;
            if (Chart == null)
                return false;

            // Valid only if minimum and maximum are non-null, the minimum maps to a position
            // RangeSlider.isValidPosition accepts, and mapping that position back to a value does
            // not throw; any exception from the chart yields false instead of propagating.
            bool valid = true;
            try
            {
                object start = Chart.GetAxisMinimum();
                if (start == null || Chart.GetAxisMaximum() == null)
                    valid = false;
                else
                {
                    double startPosition = Chart.GetPositionForAxisValue(start,
                        SliderAxisValueRangeEdges.Both);
                    if (!ComponentArt.Win.UI.Input.RangeSlider.isValidPosition(startPosition))
                        valid = false;
                    // Check if reverse calculation has no bugs.
                    Chart.GetAxisValue(startPosition);
                }
            }
            catch
            {
                valid = false;
            }

            return valid;
        }
        /// <summary>
        /// Keeps the chart's original EventArgs but raises with this control as sender, so
        /// subscribers see the wrapper rather than the chart.
        /// </summary>
        internal void ChartAxis_AxisChanged(object sender, System.EventArgs e)
        {
            _axisInitialized = isValidChart();
            if (isChartReady)
            {
                fireAxisChanged(e);
            }
        }
        #endregion

        #region Constructor and life cycle

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            rootLayout = (Grid)GetTemplateChild("RootLayout");
            // Re-runs the chart setup so a Chart assigned before the template existed is hosted
            // now that rootLayout is known.
            OnChartChanged();
        }
        #endregion	// Constructor and life cycle

        #region function
        internal bool isChartReady { get { return Chart != null && _axisInitialized; } }
        #endregion // function

        #region ISliderAxis

        /// <summary>
        /// Each query forwards only when isChartReady; otherwise value queries return null and
        /// position queries NaN.
        /// </summary>
        public virtual object GetAxisValue(double pixel)
        {
            if (isChartReady)
                return Chart.GetAxisValue(pixel);
            return null;
        }

        public virtual double GetPositionForAxisValue(object o, SliderAxisValueRangeEdges edge)
        {
            // A null value also yields NaN without calling the chart.
            if (isChartReady && o != null)
                return Chart.GetPositionForAxisValue(o, edge);
            return double.NaN;
        }

        public virtual object GetAxisValue(object fromObj, SliderTickMarkTraversalDirection direction, SliderTickMarkKind step)
        {
            if (isChartReady)
                return Chart.GetAxisValue(fromObj, direction, step);
            return null;
        }

        private Orientation _localOrientation;
        public virtual Orientation AxisOrientation
        {
            get
            {
                // Reads the chart's orientation only once it is validated; before that the local
                // copy, which the setter keeps in step, is returned.
                if (isChartReady)
                    return Chart.AxisOrientation;
                else
                    return _localOrientation;
            }
            set
            {
                // The local copy is always kept, so the orientation survives until a chart is
                // attached and is pushed to it by OnChartChanged.
                if (Chart != null)
                    Chart.AxisOrientation = value;
                _localOrientation = value;
            }
        }

        public virtual event EventHandler AxisChanged;

        public virtual event EventHandler<SliderAxisBeforeTickMarkShown> BeforeTickMarkShown;

        internal virtual void fireAxisChanged(EventArgs e)
        {
            if (this.AxisChanged != null)
            {
                this.AxisChanged(this, e);
            }
        }
        /// <summary>
        /// Convenience overload that raises AxisChanged with fresh EventArgs, used when the chart
        /// itself is replaced.
        /// </summary>
        internal void fireAxisChanged()
        {
            fireAxisChanged(new EventArgs());
        }

        public virtual object GetAxisMinimum()
        {
            if (isChartReady)
                return Chart.GetAxisMinimum();
            return null;
        }
        public virtual object GetAxisMaximum()
        {
            if (isChartReady)
                return Chart.GetAxisMaximum();
            return null;
        }
        #endregion // ISliderAxis

    }
}
