/*
 * Carries a new and an old tree item through a routed event, both fixed at construction and
 * read-only afterwards.
 */
using System.Windows;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// PlayItem is a generic type parameter here, so any item type can be carried.
    /// </summary>
    public class RoutedTreeItemEventArgs<PlayItem> : RoutedEventArgs
    {
        private readonly PlayItem newItem;
        private readonly PlayItem oldItem;

        public PlayItem NewItem
        {
            get { return this.newItem; }
        }

        public PlayItem OldItem
        {
            get { return this.oldItem; }
        }

        public RoutedTreeItemEventArgs(PlayItem newItem, PlayItem oldItem)
        {
            this.newItem = newItem;
            this.oldItem = oldItem;
        }
    }
}
