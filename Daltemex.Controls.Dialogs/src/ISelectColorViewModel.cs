/*
 * Adds save, select and remove commands, the owning view, three IColorView sub-views, a settable
 * ColorCollection and a read-only list of ColorTag swatches to the shared color state.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Daltemex.Controls.Dialogs
{
    public interface ISelectColorViewModel : IColorViewModel
    {
        ICommand SaveColorCommand { get; }
        ICommand SelectColorCommand { get; }
        ICommand RemoveColorCommand { get; }

        ISelectColorView View { get; }

        IColorView ComposeView { get; }
        IColorView SliderView { get; }
        IColorView GradientView { get; }

        ColorCollection Colors { get; set; }
        IList<ColorTag> Swatches { get; }
    }
}
