/*
 * Lays out children by fractional coordinates: each child's X and Y attached values are multiplied
 * by the panel's arranged width and height, and the child is centered on that point, so values
 * outside 0 to 1 place it beyond the panel's edge. Measuring passes the full available size to
 * each child but asks for no space itself, so the panel takes whatever size its parent gives. A
 * change to X, Y or VisualHost on an element whose visual parent is this panel invalidates the
 * panel's arrangement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Daltemex.Controls
{
    /// <summary>
    /// Панель добавляющая attached properties X,Y как <see cref="Canvas"/> они определяются как double values from 0 to 1 инклюзив.
    /// </summary>
    public class NormalizedHostPanel : Panel
    {
        /// <summary>
        /// AffectsArrange re-arranges the element that carries the value; the change callback also
        /// invalidates its parent panel, which is what actually moves it.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.RegisterAttached("X", typeof(double), typeof(NormalizedHostPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnPositioningChanged));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.RegisterAttached("Y", typeof(double), typeof(NormalizedHostPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnPositioningChanged));

        /// <summary>
        /// Registered with the same change callback, so setting it on a child invalidates the
        /// panel's arrangement, though layout here never reads it.
        /// </summary>
        public static readonly DependencyProperty VisualHostProperty =
            DependencyProperty.RegisterAttached("VisualHost", typeof(Thumb), typeof(NormalizedHostPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange, OnPositioningChanged));

        /// <summary>
        /// Хост view - Особый Control, который привязан к элементу.
        /// </summary>
        public Thumb VisualHost
        {
            get { return (Thumb)GetValue(VisualHostProperty); }
            set { this.SetValue(VisualHostProperty, value); }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null element, as do the other three accessors.
        /// </summary>
        public static double GetX(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (double)element.GetValue(XProperty);
        }

        public static void SetX(UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(XProperty, value);
        }

        public static double GetY(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (double)element.GetValue(YProperty);
        }

        public static void SetY(UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(YProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement element in this.Children)
            {
                if (element != null)
                {
                    element.Measure(availableSize);
                }
            }

            // Returning an empty size asks the parent for no space; each child still has its
            // desired size from the Measure calls, which arranging relies on.
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect rectangle;
            foreach (UIElement element in this.Children)
            {
                if (element != null)
                {
                    // Centers the child on its point; for example X 0.25 in a panel 400 wide with
                    // a child 12 wide gives a left edge of 0.25 × 400 − 6 = 94.
                    rectangle = new Rect(element.DesiredSize);
                    rectangle.X = (GetX(element) * finalSize.Width) - (element.DesiredSize.Width / 2);
                    rectangle.Y = (GetY(element) * finalSize.Height) - (element.DesiredSize.Height / 2);
                    element.Arrange(rectangle);
                }
            }

            return finalSize;
        }

        private static void OnPositioningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a direct visual parent of this type is invalidated; an element not yet in the
            // tree, or under another kind of parent, is left alone.
            NormalizedHostPanel surface = VisualTreeHelper.GetParent(d) as NormalizedHostPanel;
            if (surface != null)
            {
                surface.InvalidateArrange();
            }
        }
    }
}
