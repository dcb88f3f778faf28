/*
 * Holds a color as a WPF Color and an HSBColor, plus the selected HSBState.
 */
using System.Windows.Media;
using Daltemex.Common;

namespace Daltemex.Controls.Dialogs
{
    public interface IColorViewModel
    {
        Color Color { get; set; }
        HSBColor HSBColor { get; set; }
        HSBState State { get; set; }
    }
}
