/*
 * Contract for a view model that exposes a selected external file converter and its command
 * bindings.
 */
using System.Windows.Input;
using Daltemex.Presentation.Data.Converters;

namespace Daltemex.Presentation.Controls
{
    public interface ILinkConverterViewModel
    {
        ExternalFileConverter SelectedConverter
        {
            get;
            set;
        }

        CommandBinding[] GetCommandBindings();
    }
}
