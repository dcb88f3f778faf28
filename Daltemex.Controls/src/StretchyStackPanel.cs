/*
 * Lays its children out left to right in one row, where some children take their natural width and
 * others share what is left. The attached MeasureType property puts a child in a group, and
 * MeasureOrder sets its place within that group. MeasureOverride sizes every Auto child first and
 * then gives Resizable children the remaining width. ArrangeOverride places children in their
 * Children order at the widths they measured.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public sealed class StretchyStackPanel : Panel
    {
        #region Fields

        /// <summary>
        /// Lower values are measured earlier, and a change to this value triggers a new measure
        /// pass.
        /// </summary>
        public static readonly DependencyProperty MeasureOrderProperty =
           DependencyProperty.RegisterAttached(
               "MeasureOrder",
               typeof(int),
               typeof(StretchyStackPanel),
               new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure)
           );

        public static readonly DependencyProperty MeasureTypeProperty =
            DependencyProperty.RegisterAttached(
                "MeasureType",
                typeof(MeasureType),
                typeof(StretchyStackPanel),
                new FrameworkPropertyMetadata(MeasureType.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure)
            );

        #endregion

        #region Methods

        public static int GetMeasureOrder(DependencyObject obj)
        {
            return (int)obj.GetValue(MeasureOrderProperty);
        }

        public static void SetMeasureOrder(DependencyObject obj, int value)
        {
            obj.SetValue(MeasureOrderProperty, value);
        }

        public static MeasureType GetMeasureType(DependencyObject obj)
        {
            return (MeasureType)obj.GetValue(MeasureTypeProperty);
        }

        public static void SetMeasureType(DependencyObject obj, MeasureType value)
        {
            obj.SetValue(MeasureTypeProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = 0;
            // Every child must be a FrameworkElement, or the cast throws.
            foreach (FrameworkElement child in Children.Cast<UIElement>())
            {
                // The slot is at least MinWidth wide, while the running offset grows only by
                // DesiredSize.Width.
                child.Arrange(new Rect(width, 0, Math.Max(child.MinWidth, child.DesiredSize.Width), finalSize.Height));
                width += child.DesiredSize.Width;
            }
            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            // OrderBy is stable, so children with equal MeasureOrder keep their Children order.
            // The query runs again for each Where below.
            var elements = Children.Cast<UIElement>().OrderBy(e => GetMeasureOrder(e));
            var autoElements = elements.Where(element => GetMeasureType(element)
                == MeasureType.Auto);
            // Auto children are measured first at the full available size, because their summed
            // widths decide what is left for the Resizable ones.
            foreach (UIElement child in autoElements)
            {
                child.Measure(availableSize);
                width += child.DesiredSize.Width;
            }
            var resizableElements = elements.Where(element => GetMeasureType(element)
                == MeasureType.Resizable);
            foreach (FrameworkElement child in resizableElements)
            {
                // With a finite width, each Resizable child gets whatever the earlier children
                // left, but never less than its MinWidth. For example, a width of 500 with Auto
                // children of 100 and 150 leaves 250 for the first Resizable child. Children with
                // any other MeasureType are not measured here.
                child.Measure((double.IsInfinity(availableSize.Width)) ? availableSize :
                    new Size(Math.Max(child.MinWidth, availableSize.Width - width), availableSize.Height));
                width += child.DesiredSize.Width;
            }
            // A finite width is returned unchanged, so the panel fills it. An unbounded width
            // returns the summed widths, and an unbounded height returns the tallest child's
            // height, or 0 when there are no children.
            return new Size(double.IsInfinity(availableSize.Width) ? width : availableSize.Width,
                double.IsInfinity(availableSize.Height)
                    ? Children.Cast<UIElement>().Select(c => c.DesiredSize.Height).DefaultIfEmpty(0).Max()
                    : availableSize.Height);
        }

        #endregion
    }
}
