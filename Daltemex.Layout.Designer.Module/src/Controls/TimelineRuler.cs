/*
 * Draws a time ruler whose tick spacing and labels follow a resolution and a starting time.
 * Resolution, ShowLabels and BeginTime are dependency properties whose change callbacks copy each
 * new value into a private field and invalidate the visual, so the getters and OnRender read those
 * fields rather than the property store. Font property changes instead rebuild a cached Typeface.
 * On each render the code picks a step from ScaleAmounts so that one labelled interval spans
 * roughly 50 to 100 pixels. It then walks across the width drawing major, half and minor ticks,
 * optionally with time text formatted by GetTimeSpanString.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Pens, default font and the scale table are shared statics; each instance keeps cached
    /// property values, its Typeface and the scale index chosen by its last render.
    /// </summary>
    internal class TimelineRuler : Decorator
    {
        // Dependency properties.
        public static readonly DependencyProperty FontFamilyProperty;
        /// <summary>
        /// Each font property is a TextElement property re-owned by the ruler, with a callback that
        /// rebuilds _Typeface and redraws; FontSize defaults to 8.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty;
        public static readonly DependencyProperty FontStretchProperty;
        public static readonly DependencyProperty FontStyleProperty;
        public static readonly DependencyProperty FontWeightProperty;
        /// <summary>
        /// Foreground and Background need no callback because OnRender reads them through their
        /// getters each time; AffectsRender alone triggers the redraw.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty;
        public static readonly DependencyProperty BackgroundProperty;
        /// <summary>
        /// These three are read through private copies that only their change callbacks write, so a
        /// value from a binding or style reaches rendering only via those callbacks.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty;
        public static readonly DependencyProperty ShowLabelsProperty;
        public static readonly DependencyProperty BeginTimeProperty;

        /// <summary>
        /// Applied as a local value in the instance constructor, replacing the black metadata
        /// default of ForegroundProperty.
        /// </summary>
        private static readonly Brush DefaultForegroundBrush;
        /// <summary>
        /// Segoe UI when the OS major version is 6 or higher, otherwise Tahoma; also used as the
        /// FontFamily metadata default.
        /// </summary>
        private static readonly FontFamily DefaultFontFamily;
        /// <summary>
        /// Copy of ShowLabelsProperty, written only by ShowLabelsPropertyChanged.
        /// </summary>
        private bool _ShowLabels;

        // Static constructor.
        static TimelineRuler()
        {
            // Initialise default colours.
            TimelineRuler.DefaultForegroundBrush = new SolidColorBrush(Color.FromArgb(0xff, 70, 70, 70));

            // Initialise default font family
            TimelineRuler.DefaultFontFamily = (Environment.OSVersion.Version.Major >= 6) ? new FontFamily("Segoe UI") : new FontFamily("Tahoma");

            // Initialise DependencyProperties
            TimelineRuler.FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(TimelineRuler.DefaultFontFamily, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(FontPropertyChanged)));
            TimelineRuler.FontSizeProperty = TextElement.FontSizeProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(FontPropertyChanged)));
            TimelineRuler.FontStretchProperty = TextElement.FontStretchProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(FontPropertyChanged)));
            TimelineRuler.FontStyleProperty = TextElement.FontStyleProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(FontPropertyChanged)));
            TimelineRuler.FontWeightProperty = TextElement.FontWeightProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(FontPropertyChanged)));
            TimelineRuler.ForegroundProperty = TextElement.ForegroundProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));
            TimelineRuler.BackgroundProperty = TextElement.BackgroundProperty.AddOwner(typeof(TimelineRuler), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
            // Rendering converts seconds to pixels as seconds × Resolution × 10, so the default of
            // 1 gives 10 px per second.
            TimelineRuler.ResolutionProperty = DependencyProperty.Register("Resolution", typeof(double), typeof(TimelineRuler), new UIPropertyMetadata((double)1, new PropertyChangedCallback(ResolutionPropertyChanged)));
            TimelineRuler.ShowLabelsProperty = DependencyProperty.Register("ShowLabels", typeof(bool), typeof(TimelineRuler), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowLabelsPropertyChanged)));
            // BeginTime is the time at x = 0; OnRender aligns the first labelled tick to the next
            // whole step after it.
            TimelineRuler.BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(TimeSpan), typeof(TimelineRuler), new UIPropertyMetadata(TimeSpan.Zero, new PropertyChangedCallback(BeginTimePropertyChanged)));

            // Initialise pens.
            TimelineRuler._LargePen = new Pen(new SolidColorBrush(Color.FromArgb(0xff, _LargePenColour, _LargePenColour, _LargePenColour)), 1.0);
            // Freezing makes each pen unmodifiable, so one static instance can be shared by every
            // ruler and drawn without change tracking.
            TimelineRuler._LargePen.Freeze();
            TimelineRuler._MediumPen = new Pen(new SolidColorBrush(Color.FromArgb(0xff, _MediumPenColour, _MediumPenColour, _MediumPenColour)), 1.0);
            TimelineRuler._MediumPen.Freeze();
            TimelineRuler._SmallPen = new Pen(new SolidColorBrush(Color.FromArgb(0xff, _SmallPenColour, _SmallPenColour, _SmallPenColour)), 1.0);
            TimelineRuler._SmallPen.Freeze();
        }

        // Member variables.
        private double _Resolution = 1.0;
        private TimeSpan _BeginTime = TimeSpan.Zero;
        private TimeSpan _EndTime = TimeSpan.Zero;
        /// <summary>
        /// Index into ScaleAmounts, starting at the 1 s step; OnRender adjusts it from its previous
        /// value instead of recomputing it, so it persists between renders.
        /// </summary>
        private int _ScaleIndex = 3;

        // Cached properties.
        private Typeface _Typeface;

        // Constructors
        public TimelineRuler()
        {
            // Snapping keeps the one-pixel tick lines aligned to device pixels so they are not
            // blurred across two pixel columns.
            this.SnapsToDevicePixels = true;
            // Set defaults.
            this.Foreground = TimelineRuler.DefaultForegroundBrush;

            // Cache Typeface.
            _Typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
        }

        // Properties.
        public FontFamily FontFamily
        {
            get { return (FontFamily)this.GetValue(TimelineRuler.FontFamilyProperty); }
            set { this.SetValue(TimelineRuler.FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(TimelineRuler.FontSizeProperty); }
            set { this.SetValue(TimelineRuler.FontSizeProperty, value); }
        }

        public FontStretch FontStretch
        {
            get { return (FontStretch)this.GetValue(TimelineRuler.FontStretchProperty); }
            set { this.SetValue(TimelineRuler.FontStretchProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)this.GetValue(TimelineRuler.FontStyleProperty); }
            set { this.SetValue(TimelineRuler.FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)this.GetValue(TimelineRuler.FontWeightProperty); }
            set { this.SetValue(TimelineRuler.FontWeightProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(TimelineRuler.ForegroundProperty); }
            set { this.SetValue(TimelineRuler.ForegroundProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)this.GetValue(TimelineRuler.BackgroundProperty); }
            set { this.SetValue(TimelineRuler.BackgroundProperty, value); }
        }

        /// <summary>
        /// The getter returns the copy kept by ResolutionPropertyChanged; the setter goes through
        /// the property system so that callback updates the copy.
        /// </summary>
        public double Resolution
        {
            get { return _Resolution; }
            set { SetValue(ResolutionProperty, value); }
        }

        public bool ShowLabels
        {
            get { return _ShowLabels; }
            set { this.SetValue(ShowLabelsProperty, value); }
        }

        public TimeSpan BeginTime
        {
            get { return _BeginTime; }

            set
            {
                // Comparing against the cached field skips SetValue, and with it the callback and
                // redraw, when the value is unchanged.
                if (_BeginTime != value)
                {
                    SetValue(BeginTimeProperty, value);
                }
            }
        }

        // Static callbacks.
        private static void FontPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineRuler ruler = d as TimelineRuler;

            // A Typeface cannot be modified, so a new one is built from all four font properties;
            // FontSize is not part of it and reaches here only to force a redraw.
            ruler._Typeface = new Typeface(ruler.FontFamily, ruler.FontStyle, ruler.FontWeight, ruler.FontStretch);

            ruler.InvalidateVisual();
        }

        private static void ResolutionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineRuler ruler = d as TimelineRuler;

            // The new value is stored before invalidating because the metadata has no
            // AffectsRender flag and OnRender reads the field, not the property.
            ruler._Resolution = (double)e.NewValue;

            ruler.InvalidateVisual();
        }

        private static void BeginTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineRuler ruler = d as TimelineRuler;

            ruler._BeginTime = (TimeSpan)e.NewValue;

            ruler.InvalidateVisual();
        }

        private static void EndTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineRuler ruler = d as TimelineRuler;

            ruler._EndTime = (TimeSpan)e.NewValue;

            ruler.InvalidateVisual();
        }

        private static void ShowLabelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineRuler ruler = d as TimelineRuler;

            ruler._ShowLabels = (bool)e.NewValue;

            ruler.InvalidateVisual();
        }

        // Methods
        public static int GetScaleIndex(double resolution)
        {
            // Starts at the smallest step and moves up until one labelled interval (resolution ×
            // step × 10 px) reaches 50 px, stopping at the last entry. Example: resolution 1 gives
            // 1, 2.5, 5, 10 and 20 px for the first five steps and 50 px at index 5, so it returns
            // 5. Unlike OnRender it ignores the 100 px bound and any earlier index.
            int scaleIndex = 0;

            // Increase the value of ScaleIndex until a labelled interval is at least the minimum line width.
            while (resolution * TimelineRuler.ScaleAmounts[scaleIndex] * 10 < MinLineWidth && scaleIndex < TimelineRuler.ScaleAmounts.Length - 1)
            {
                ++scaleIndex;
            }

            return scaleIndex;
        }

        // Overridden methods
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Draw background.
            Brush background = Background;
            // A null Background leaves the area unpainted; otherwise the whole RenderSize is
            // filled first so ticks draw on top.
            if (background != null)
            {
                drawingContext.DrawRectangle(background, null, new Rect(RenderSize));
            }

            // Find the appropriate scale for the current resolution.

            double fullWidth;

            // Decrement scale index while not too wide.
            for (; (fullWidth = _Resolution * ScaleAmounts[_ScaleIndex] * 10) > TimelineRuler.MaxLineWidth && _ScaleIndex > 0;)
            {
                // Both loops start from the index left by the previous render: step down while an
                // interval exceeds 100 px, then up while it is under 50 px, leaving fullWidth as
                // the pixel width of one labelled interval. Example: Resolution 20 from index 3
                // gives 200 px, then index 2 gives 100 px, which is not over 100, so the step is
                // 0.5 s.
                --_ScaleIndex;
            }

            // Increment scale index while too narrow.
            for (; (fullWidth = _Resolution * ScaleAmounts[_ScaleIndex] * 10) < TimelineRuler.MinLineWidth && _ScaleIndex < ScaleAmounts.Length - 1;)
            {
                // Each loop stops at its end of the table, so extreme resolutions keep the first
                // or last step even when the width lies outside 50 to 100 px. A zero or negative
                // Resolution runs this loop to the last index and leaves fullWidth non-positive,
                // which the next check catches.
                ++_ScaleIndex;
            }

            // Early out if a zero width has been set.
            if (fullWidth > 0.0)
            {
                double scaleAmount = ScaleAmounts[_ScaleIndex];
                // Finds the seconds from BeginTime forward to the next multiple of the step.
                // Example: BeginTime 7 s with a 5 s step gives 7 % 5 = 2, so time becomes 3 and
                // the first labelled tick is at 10 s, 30 px from the left at Resolution 1. A
                // BeginTime already on a boundary leaves 0, putting the first label at x = 0.
                double time = _BeginTime.TotalSeconds % scaleAmount;
                if (time > 0.0)
                {
                    time = scaleAmount - time;
                }

                // Round time up to nearest full interval.
                TimeSpan beginTime = TimeSpan.FromSeconds(time);

                double position = time * _Resolution * 10;

                // Work out number of major columns per label.
                int quanta = (fullWidth < TimelineRuler.MidLineWidth) ? 10 : 20;

                // quanta is the number of blocks per labelled interval: 10 below 75 px, otherwise
                // 20. With 10 blocks, half is 5 and quarter 1, so every block gets a tick; with
                // 20, half is 10 and quarter 2, so every other block does.
                int half = quanta / 2;
                int quarter = half / 5;

                // Work out size in pixels of a major and minor block.
                double block = fullWidth / quanta;

                // Calculate where to begin.
                // Start from the first full interval - i.e. where time in seconds mod ScaleAmount == 0.
                double beginPos = position;
                int count = 0;
                // Walks back from the first labelled position one block at a time, lowering count
                // per block, so count is 0 exactly when drawing returns to that position. Example:
                // position 30, block 5 ends with beginPos 5 and count -5; at x = 5, -5 % 10 is -5
                // but -5 % 5 is 0, giving a half tick, and x = 30 gets the labelled tick. The loop
                // stops once beginPos is at most one block from the edge.
                for (; beginPos > block; beginPos -= block)
                {
                    --count;
                }

                if (_ShowLabels)
                {
                    // Draw time labels.
                    TimeSpan labelTime = _BeginTime + beginTime;
                    // labelTime starts at the first step boundary and advances one step per
                    // labelled tick, matching the quanta-block stride in pixels.
                    TimeSpan increment = TimeSpan.FromSeconds(scaleAmount);
                    for (double pos = beginPos; pos < this.RenderSize.Width; pos += block)
                    {
                        if (count % quanta == 0)
                        {
                            // With labels every tick uses the darkest pen, and only its height
                            // from the bottom (17, 11 or 7 px) shows its rank, leaving the top
                            // free for text.
                            drawingContext.DrawLine(TimelineRuler._LargePen, new Point(pos, this.RenderSize.Height - TimelineRuler.LargeLineHeight), new Point(pos, this.RenderSize.Height));

                            string text = GetTimeSpanString(labelTime, scaleAmount);
                            // Text sits 3 px right of its tick and 2 px from the top, formatted
                            // with the current UI culture and cached typeface; the step is passed
                            // so sub-second steps get a decimal.
                            drawingContext.DrawText(new FormattedText(text, System.Globalization.CultureInfo.CurrentUICulture, this.FlowDirection, _Typeface, FontSize, Foreground), new Point(pos + 3, 2.0));

                            labelTime += increment;
                        }
                        else if (count % half == 0)
                        {
                            drawingContext.DrawLine(TimelineRuler._LargePen, new Point(pos, this.RenderSize.Height - MediumLineHeight), new Point(pos, this.RenderSize.Height));
                        }
                        else if (count % quarter == 0)
                        {
                            drawingContext.DrawLine(TimelineRuler._LargePen, new Point(pos, this.RenderSize.Height - SmallLineHeight), new Point(pos, this.RenderSize.Height));
                        }
                        ++count;
                    }
                }
                else
                {
                    // Ignore labels, draw full height lines.
                    for (double pos = beginPos; pos < this.RenderSize.Width; pos += block)
                    {
                        if (count % quanta == 0)
                        {
                            // Without labels every tick spans the full height and rank is shown by
                            // pen shade instead, darkest for the labelled positions.
                            drawingContext.DrawLine(TimelineRuler._LargePen, new Point(pos, 0.0), new Point(pos, this.RenderSize.Height));
                        }
                        else if (count % half == 0)
                        {
                            drawingContext.DrawLine(TimelineRuler._MediumPen, new Point(pos, 0.0), new Point(pos, this.RenderSize.Height));
                        }
                        else if (count % quarter == 0)
                        {
                            drawingContext.DrawLine(TimelineRuler._SmallPen, new Point(pos, 0.0), new Point(pos, this.RenderSize.Height));
                        }
                        ++count;
                    }
                }
            }
        }

        /// <summary>
        /// Builds "h:mm:ss", "m:ss" or bare seconds depending on the largest nonzero unit; hours
        /// come from TotalHours, so whole days fold into the hour count. Example: 1 h 2 min 5 s
        /// gives "1:02:05", 65 s gives "1:05", and 5 s gives "5".
        /// </summary>
        private static string GetTimeSpanString(TimeSpan timeSpan, double resolution)
        {
            StringBuilder sb = new StringBuilder();

            int hours = (int)timeSpan.TotalHours;
            if (hours > 0)
            {
                sb.Append(hours);
                sb.Append(":");

                if (timeSpan.Minutes < 10)
                {
                    sb.Append("0");
                }

                sb.Append(timeSpan.Minutes);
                sb.Append(":");

                if (timeSpan.Seconds < 10)
                {
                    sb.Append("0");
                }
            }
            else if (timeSpan.Minutes > 0)
            {
                sb.Append(timeSpan.Minutes);
                sb.Append(":");

                if (timeSpan.Seconds < 10)
                {
                    sb.Append("0");
                }
            }

            // Steps below one second (0.1, 0.25, 0.5) show seconds rounded to one decimal with the
            // current culture's separator; Math.Round rounds halves to even, so 3.25 s prints as
            // 3.2. Whole steps print only the integer seconds component.
            if (resolution < 1.0)
            {
                sb.Append(Math.Round((timeSpan.Seconds + timeSpan.Milliseconds / 1000.0) * 10) / 10.0);
            }
            else
            {
                sb.Append(timeSpan.Seconds);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Pixel bounds for one labelled interval; MidLineWidth splits intervals into 10 or 20
        /// blocks.
        /// </summary>
        private const double MinLineWidth = 50.0;

        private const double MaxLineWidth = 100.0;

        private const double MidLineWidth = 75.0;

        /// <summary>
        /// Tick heights measured up from the bottom edge, used only when labels are shown.
        /// </summary>
        private const double SmallLineHeight = 7.0;

        private const double MediumLineHeight = 11.0;

        private const double LargeLineHeight = 17.0;

        /// <summary>
        /// Grey levels for the three pens, lighter for lower-rank ticks.
        /// </summary>
        private const byte _LargePenColour = ( byte )160;

        private const byte _MediumPenColour = ( byte )192;

        private const byte _SmallPenColour = ( byte )224;
        private static readonly Pen _LargePen;

        private static readonly Pen _MediumPen;

        private static readonly Pen _SmallPen;
        /// <summary>
        /// Step sizes in seconds, from a tenth of a second to one hour; the scale loops in OnRender
        /// and GetScaleIndex depend on this ascending order.
        /// </summary>
        public static double[] ScaleAmounts = new double[]
        {
             0.1,
             0.25,
             0.5,
             1.0,
             2.0,
             5.0,
             10.0,
             20.0,
             60.0,
             120.0,
             300.0,
             600.0,
             1200.0,
             3600.0
        };
    }
}
