/*
 * Pairs two nodes as one edge of the graph. Spider builds one Link for each connected sibling pair
 * and lists them as the items of its LinksControl. Parent and Child are dependency properties, so
 * they carry WPF change notification and can be bound. Which end is Parent follows the order in
 * which Spider met the pair.
 */
using System.Windows;

namespace Daltemex.Controls
{
    class Link : DependencyObject
    {
        public Node Parent
        {
            get { return (Node)GetValue(ParentProperty); }
            set { SetValue(ParentProperty, value); }
        }

        public Node Child
        {
            get { return (Node)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        public Link(Node parentNode, Node childNode)
        {
            this.Parent = parentNode;
            this.Child = childNode;
        }

        public static readonly DependencyProperty ParentProperty = DependencyProperty.Register("Parent", typeof(Node), typeof(Link), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(Node), typeof(Link), new UIPropertyMetadata(null));

        public bool IsParentLink
        {
            get { return (bool)GetValue(IsParentLinkProperty); }
            set { SetValue(IsParentLinkProperty, value); }
        }

        /// <summary>
        /// IsParentLink defaults to false, and the constructor does not set it.
        /// </summary>
        public static readonly DependencyProperty IsParentLinkProperty = DependencyProperty.Register("IsParentLink", typeof(bool), typeof(Link), new UIPropertyMetadata(false));
    }
}
