// Stand-in for the ComponentArt palette (ComponentArt.Win.DataVisualization.Palette): a named colour
// set; 044 reads its name from a gauge's colour stops to restore the gauge's palette.
namespace ComponentArt.Win.DataVisualization
{
    public class Palette
    {
        public string PaletteName { get; set; }
    }
}
