// Stand-in for the ComponentArt gauge colour stops (ComponentArt.Win.DataVisualization.Gauges.ColorStop,
// ColorStopCollection) as 025 and 044 use them: a stop is an offset with its own colour or none (then
// the palette's colour at that offset applies); the collection knows its palette.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    public class ColorStop
    {
        public double Offset { get; set; }

        public Color? Color { get; set; }
    }

    public class ColorStopCollection : ObservableCollection<ColorStop>
    {
        public Palette Palette { get; set; }
    }
}
