/*
 * Holds the data for a tree selection change, always tied to
 * TreeViewBase<T>.SelectedItemChangedEvent, with the new and old items kept read-only.
 */
using System.Windows;

namespace Daltemex.Controls.MoxieTreeControl
{
    public class RoutedTreeItemEventArgs<T> : RoutedEventArgs where T : class
    {
        private readonly T newItem;
        private readonly T oldItem;

        public T NewItem { get { return newItem; } }
        public T OldItem { get { return oldItem; } }

        /// <summary>
        /// The new item comes first, then the old one, and T must be a reference type.
        /// </summary>
        public RoutedTreeItemEventArgs(T newItem, T oldItem) :
            base(TreeViewBase<T>.SelectedItemChangedEvent)
        {
            this.newItem = newItem;
            this.oldItem = oldItem;
        }
    }
}
