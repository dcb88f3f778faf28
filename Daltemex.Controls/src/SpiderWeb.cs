/*
 * A ListBox whose item containers are Nodes. An item that already is a Node serves as its own
 * container, and any other item becomes the Content of a new Node, which is cleared when the
 * container is released.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public class SpiderWeb : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Node();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            Node node = element as Node;
            node.Content = null;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Node;
        }

        /// <summary>
        /// When an item is its own container, item and element are the same object, so nothing is
        /// set.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (item != element)
            {
                Node node = element as Node;
                node.Content = item;
            }
        }
    }
}
