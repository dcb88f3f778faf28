// Stand-in for the ComponentArt palette (ComponentArt.Win.DataVisualization.Palette): a named set of colours a chart or
// gauge draws its series and scale with; 044 reads its name from a gauge's colour stops to restore the gauge's palette.
using System.Collections.Generic;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization
{
    public class Palette
    {
        public Palette()
        {
            ChartingDataPoints = new List<Color>();
        }

        public string PaletteName { get; set; }

        /// <summary>The palette's colours, in the order the data points take them.</summary>
        public List<Color> ChartingDataPoints { get; private set; }
    }
}
