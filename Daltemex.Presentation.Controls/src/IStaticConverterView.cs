using System.Collections;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interface for the managed ui portion of the static converter pane.
    /// </summary>
    public interface IStaticConverterView
    {
        void EnsureItemIsInView(object item);

        void EnsureItemIsSelectedBasedOnIndex(int index);

        int SelectedIndex { get; }

        IList SelectedItems { get; }

        object SelectedItem { get; }
        /// <summary>
        /// With multiple selection, these return the first and the last of the selected items.
        /// </summary>
        object FirstSelectedItem { get; }

        object LastSelectedItem { get; }

        void Close();

        /// <summary>
        /// Set by the owner so that the pane can open file and converter dialogs.
        /// </summary>
        IDialogManager DialogManager { get; set; }

        bool IsMultiSelected { get; }
        /// <summary>
        /// True when the selected items form one unbroken run of indices.
        /// </summary>
        bool IsMultiSelectionContiguous { get; }
    }
}
