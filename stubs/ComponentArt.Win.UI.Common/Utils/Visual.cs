// Stand-in for the ComponentArt visual-tree helpers (ComponentArt.Win.UI.Utils.Visual): element
// lookup by name and positions relative to other elements. Written from part 003's callers.
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Win.UI.Utils
{
    public static class Visual
    {
        /// <summary>The first element named <paramref name="name"/> below <paramref name="root"/> in the visual tree, or null.</summary>
        public static DependencyObject FindElementByName(DependencyObject root, string name)
        {
            if (root == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                    return child;
                DependencyObject found = FindElementByName(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The top-left corner of <paramref name="element"/> in the coordinates of
        /// <paramref name="relativeTo"/> (the root visual when null).</summary>
        public static Point PositionRelativeTo(UIElement element, UIElement relativeTo)
        {
            System.Windows.Media.Visual target = relativeTo ?? Tools.GetRootVisual();
            if (element == null || target == null)
                return new Point();
            return element.TransformToVisual(target).Transform(new Point(0, 0));
        }

        /// <summary>A point given in root coordinates, in the coordinates of <paramref name="element"/>.</summary>
        public static Point PointRelativeTo(Point point, UIElement element)
        {
            return PointRelativeTo(point, PositionRelativeTo(element, null));
        }

        /// <summary>A point, relative to the origin <paramref name="origin"/>.</summary>
        public static Point PointRelativeTo(Point point, Point origin)
        {
            return new Point(point.X - origin.X, point.Y - origin.Y);
        }
    }
}
