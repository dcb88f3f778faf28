/*
 * Turns a gauge color-stop collection into a WPF GradientStopCollection that draws solid bands
 * instead of smooth blends. Each stop that follows a visible colour gets a stop of that previous
 * colour placed just below its offset, so the brush switches colour almost at once. The last
 * colour then runs on to offset 1.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using GaugeColorStop = ComponentArt.Win.DataVisualization.Gauges.ColorStop;
    using GaugeGColorStopCollection = Daltemex.Presentation.ChartElements.GColorStopCollection;

    public class ColorStopsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = new GradientStopCollection();
            var stops = value as GaugeGColorStopCollection;
            // Any other input, including null, gives an empty collection.
            if (stops != null)
            {
                var stopsArray = stops.AsSortedArray();
                var colorBefore = Colors.Transparent;
                foreach (GaugeColorStop stop in stopsArray)
                {
                    var color = Colors.Transparent;
                    // A stop with no colour of its own takes the colour that the collection
                    // reports at its offset.
                    if (stop.Color == null)
                    {
                        color = stops.GetColor(stop.Offset);
                    }
                    else
                    {
                        color = stop.Color.Value;
                    }

                    if (colorBefore == Colors.Transparent)
                    {
                        result.Add(new GradientStop(color, stop.Offset));
                    }
                    else
                    {
                        // For red at 0.3 then green at 0.6, the result is red 0.3, red 0.59, green
                        // 0.6 and, from the final step, green 1.
                        result.Add(new GradientStop(colorBefore, stop.Offset - 0.01));
                        result.Add(new GradientStop(color, stop.Offset));
                    }
                    colorBefore = color;
                }

                result.Add(new GradientStop(colorBefore, 1));
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
