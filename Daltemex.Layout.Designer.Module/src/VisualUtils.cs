using System;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    /// <summary>Helpers over the visual and logical trees and the screen the designer draws on.</summary>
    internal static class VisualUtils
    {
        /// <summary>The nearest element of the type at or above the element in the visual tree (the logical tree for text elements); null when none.</summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null)
            {
                var found = element as T;
                if (found != null)
                    return found;
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>The nearest element of the type at or above the element in the logical tree; null when none.</summary>
        public static T FindLogicalAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null)
            {
                var found = element as T;
                if (found != null)
                    return found;
                element = LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>The bounds of the rectangle turned by the angle (in radians) about its centre.</summary>
        public static Rect GetRotatedBounds(Rect rect, double angle)
        {
            var centre = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            double cos = Math.Abs(Math.Cos(angle)), sin = Math.Abs(Math.Sin(angle));
            double width = rect.Width * cos + rect.Height * sin;
            double height = rect.Width * sin + rect.Height * cos;
            return new Rect(centre.X - width / 2, centre.Y - height / 2, width, height);
        }

        /// <summary>The screen's dots per inch (X and Y): 96 at 100 %.</summary>
        public static Point SystemDPI
        {
            get
            {
                var window = Application.Current == null ? null : Application.Current.MainWindow;
                var source = window == null ? null : PresentationSource.FromVisual(window);
                if (source == null || source.CompositionTarget == null)
                    return new Point(96, 96);
                var matrix = source.CompositionTarget.TransformToDevice;
                return new Point(96 * matrix.M11, 96 * matrix.M22);
            }
        }
    }
}
