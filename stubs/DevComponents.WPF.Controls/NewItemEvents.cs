// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: the routed events an ItemsCollection raises on its host for new items.
using System.Windows;

namespace DevComponents.WPF.Controls
{
    public delegate void InitializingNewItemEventHandler(object sender, InitializingNewItemEventArgs e);

    public delegate void NewItemAddedEventHandler(object sender, NewItemAddedEventArgs e);

    /// <summary>Raised before a new item is added; setting Handled cancels the addition.</summary>
    public class InitializingNewItemEventArgs : RoutedEventArgs
    {
        public InitializingNewItemEventArgs(RoutedEvent routedEvent, object newItem, object source)
            : base(routedEvent, source)
        {
            NewItem = newItem;
        }

        public object NewItem { get; private set; }
    }

    /// <summary>Raised after a new item has been added to the source.</summary>
    public class NewItemAddedEventArgs : RoutedEventArgs
    {
        public NewItemAddedEventArgs(RoutedEvent routedEvent, object newItem, object source)
            : base(routedEvent, source)
        {
            NewItem = newItem;
        }

        public object NewItem { get; private set; }
    }
}
