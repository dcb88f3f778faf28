using System.Collections;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interface for the managed ui portion of the converter builder window.
    /// </summary>
    public interface IDatabindingEditableConverterView
    {
        /// <summary>
        /// Scrolls the list so that the given item becomes visible.
        /// </summary>
        void EnsureItemIsInView(object item);

        /// <summary>
        /// Selects the item at the given position in the list.
        /// </summary>
        void EnsureItemIsSelectedBasedOnIndex(int index);

        int SelectedIndex { get; }

        IList SelectedItems { get; }

        object SelectedItem { get; }

        event SelectionChangedEventHandler SelectionChanged;

        void Close();
    }
}
