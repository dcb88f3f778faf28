/*
 * Shows one element, the drag indicator, above an adorned element and shifts it by an offset
 * during a drag. The content is the adorner's only visual child, and it is measured and arranged
 * at the adorner's full size. GetDesiredTransform adds a translation by the left and top offsets
 * after the base transform. Setting either offset asks the parent adorner layer to update, so the
 * layer fetches the transform again and moves the content.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using Microsoft.Win32;

namespace Daltemex.DataManager
{

    public class DragDropAdorner : Adorner
    {
        private UIElement _childContent;            // The contents of this Adorner
        private double _leftOffset;         // Mouse position from the "Left"
        private double _topOffset;          // Mouse position from the "Top"

        public static readonly int AdjustmentOffsetX = 45;
        public static readonly int AdjustmentOffsetY = 80;

        public DragDropAdorner(UIElement adornedElement, UIElement adornerContent) : base(adornedElement)
        {
            _childContent = adornerContent;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _childContent.Measure(constraint);
            return _childContent.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _childContent.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because VisualChildrenCount reports exactly one child.
            return _childContent;
        }

        protected override Int32 VisualChildrenCount
        {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup transformGroup = new GeneralTransformGroup();
            transformGroup.Children.Add(base.GetDesiredTransform(transform));
            // Added after the base transform, so the offsets shift the content from wherever the
            // layer would otherwise place it.
            transformGroup.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return transformGroup;
        }

        #region public properties

        /// <summary>
        /// The "X" coordinate of the drag-indicator
        /// </summary>
        public double LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        /// <summary>
        /// The "Y" coordinate of the drag-indicator
        /// </summary>
        public double TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }

        #endregion

        #region private methods

        private void UpdatePosition()
        {
            // Before the adorner is added to a layer, Parent is null and nothing happens here. The
            // stored offsets still apply once the layer asks for the transform.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }

        #endregion
    } //ENDOF: class DragDropAdorner
}
