using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Presentation.Data.Converters;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interface for the view model of the converter builder window.
    /// </summary>
    public interface IConverterViewModel
    {
        /// <summary>
        /// The converter that is selected in the managed UI component.
        /// </summary>
        object SelectedConverter { get; set; }

        /// <summary>
        /// Returns a collection of all converter instances that are
        /// eligible to be chained onto the listed converters in the SelectedConverter instance
        /// </summary>
        ICollection<IValueConverter> OutputConverters { get; }
        /// <summary>
        /// Command bindings that the hosting window registers so that the view model's commands can
        /// be routed.
        /// </summary>
        CommandBinding[] GetCommandBindings();

        /// <summary>
        /// The view that is managed by this viewmodel
        /// </summary>
        Daltemex.Presentation.Controls.IDatabindingEditableConverterView ManagedView { get; }
    }
}
