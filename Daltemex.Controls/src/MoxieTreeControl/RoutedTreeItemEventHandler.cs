/*
 * Handler signature for tree item routed events over reference items.
 */
namespace Daltemex.Controls.MoxieTreeControl
{
    public delegate void RoutedTreeItemEventHandler<T>(object sender, RoutedTreeItemEventArgs<T> e) where T : class;
}
