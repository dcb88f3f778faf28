/*
 * Adds a settable slider Value and read-only top and bottom colors to the shared color model.
 */
using System.Windows.Media;

namespace Daltemex.Controls.Dialogs
{
    public interface IColorSliderViewModel : IColorViewModel
    {
        Color TopColor { get; }
        Color BottomColor { get; }
        double Value { get; set; }
    }
}
