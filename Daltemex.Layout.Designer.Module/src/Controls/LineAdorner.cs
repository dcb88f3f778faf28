/*
 * Adorner that draws one horizontal line in the given brush over an element and moves the line by
 * two offsets. Its single visual child is a Line that is stretched to whatever size the adorner is
 * arranged to. Its position comes from a translation of the offsets appended after the base
 * adorner transform. Every offset change asks the containing AdornerLayer to update, so the layer
 * queries the transform again.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Documents;


namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Used to draw a line during drag and drop.
    /// </summary>
    public sealed class LineAdorner : Adorner
    {
        private Line _Child;
        private double _OffsetLeft;
        private double _OffsetTop;

        public LineAdorner(UIElement adornedElement, Brush brush): base(adornedElement)
        {
            // A segment from X1 0 to X2 1 with Stretch.Fill is scaled to the line's full width,
            // which is 10 by default. Both Y values stay 0, so the line is horizontal.
            _Child = new Line
            {
                Stroke = brush,
                X1 = 0,
                X2 = 1,
                Width = 10,
                Stretch = Stretch.Fill,
                IsHitTestVisible = false
            };
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_OffsetLeft, _OffsetTop));
            return result;
        }

        /// <summary>
        /// Gets or sets the horizontal offset of the adorner.
        /// </summary>
        public double OffsetLeft
        {
            get { return _OffsetLeft; }
            set
            {
                _OffsetLeft = value;
                UpdateLocation();
            }
        }

        /// <summary>
        /// This sets both offsets with a single layer update, where assigning OffsetLeft and
        /// OffsetTop separately would cause two updates.
        /// </summary>
        public void SetOffsets(double left, double top)
        {
            _OffsetLeft = left;
            _OffsetTop = top;
            UpdateLocation();
        }

        /// <summary>
        /// Gets or sets the vertical offset of the adorner.
        /// </summary>
        public double OffsetTop
        {
            get { return _OffsetTop; }
            set
            {
                _OffsetTop = value;
                UpdateLocation();
            }
        }

        /// <summary>
        /// This is declared without override or new, so it hides FrameworkElement.Width and sets
        /// only the line's width. Assignments made through a base-type reference reach the
        /// adorner's own Width instead.
        /// </summary>
        public double Width
        {
            get { return _Child.Width; }
            set { _Child.Width = value; }
        }


        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            _Child.Measure(constraint);
            return _Child.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The line is arranged over the whole final size, so Stretch.Fill scales it to that
            // width.
            _Child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _Child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private void UpdateLocation()
        {
            // Parent is null until the adorner has been added to a layer, so no update is
            // requested before then.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }
    }
}
