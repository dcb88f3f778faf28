/*
 * Shows a window-wide cover with a visible area that the user resizes by dragging four corner
 * thumbs. VisibleRectangle holds that area in units scaled by WebZone.DpiFactor. Each change to it
 * runs UpdateVisibleArea, which divides by the factor and moves VisibleRect and the thumbs.
 * ArrangeOverride does the same refresh on every arrange. Each DragDelta handler builds a clamped
 * rectangle from the current one and assigns it back, which triggers the refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Interaction logic for WebCoverWindow.xaml
    /// </summary>
    public partial class WebCoverWindow : Window
    {
        #region VisibleRectangle (DependencyProperty)

        /// <summary>
        /// Defaults to a 1 by 1 rectangle at the origin, the smallest size NewRect allows; every
        /// assignment runs VisibleRectanglePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty VisibleRectangleProperty =
            DependencyProperty.Register(
                "VisibleRectangle", typeof(Rect), typeof(WebCoverWindow),
                new UIPropertyMetadata(
                    new Rect(0, 0, 1, 1),
                    VisibleRectanglePropertyChanged));

        public Rect VisibleRectangle
        {
            get { return (Rect)GetValue(VisibleRectangleProperty); }
            set { SetValue(VisibleRectangleProperty, value); }
        }

        private static void VisibleRectanglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebCoverWindow window = d as WebCoverWindow;
            Rect rectangle = (Rect)e.NewValue;

            // The thumbs and the visible area follow each assignment this way, including those
            // made by the drag handlers below.
            window.UpdateVisibleArea(rectangle, window.RenderSize);
        }

        private void UpdateVisibleArea(Rect rectangle, Size size)
        {
            // Stored values are divided by DpiFactor to get layout units; with a factor of 1.25, a
            // rectangle at (100, 50) sized 400 by 200 is drawn at (80, 40) sized 320 by 160. Zero
            // left and top edges map straight to 0 without dividing.
            VisibleRect.Rect = NewRect(rectangle.Left == 0 ? 0 : rectangle.Left / WebZone.DpiFactor, rectangle.Top ==0 ? 0 : rectangle.Top/ WebZone.DpiFactor,rectangle.Width / WebZone.DpiFactor, rectangle.Height / WebZone.DpiFactor );

            // Update rectangle position.
            Canvas.SetLeft(ThumbTopLeft, rectangle.Left == 0 ? 0 : rectangle.Left / WebZone.DpiFactor);
            Canvas.SetTop(ThumbTopLeft, rectangle.Top == 0 ? 0 : rectangle.Top / WebZone.DpiFactor);

            // The right and bottom thumbs sit on the far edges, Left + Width and Top + Height,
            // scaled the same way.
            Canvas.SetLeft(ThumbTopRight, rectangle.Right / WebZone.DpiFactor);
            Canvas.SetTop(ThumbTopRight, rectangle.Top == 0 ? 0 : rectangle.Top / WebZone.DpiFactor);

            Canvas.SetLeft(ThumbBottomLeft, rectangle.Left == 0 ? 0 : rectangle.Left / WebZone.DpiFactor);
            Canvas.SetTop(ThumbBottomLeft, rectangle.Bottom / WebZone.DpiFactor);

            Canvas.SetLeft(ThumbBottomRight, rectangle.Right / WebZone.DpiFactor);
            Canvas.SetTop(ThumbBottomRight, rectangle.Bottom / WebZone.DpiFactor);
        }

        #endregion

        #region Constructor

        public WebCoverWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // HiddenRect spans the full arranged bounds, and the visible area is recomputed on
            // each arrange so it stays placed after a resize.
            HiddenRect.Rect = new Rect(arrangeBounds);
            UpdateVisibleArea(VisibleRectangle, arrangeBounds);

            Size finalSize = base.ArrangeOverride(arrangeBounds);
            return finalSize;
        }

        private void ThumbTopLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double x, width, y, height;

            // Update width, height.
            x = VisibleRectangle.Left + e.HorizontalChange;
            // The first matching clamp wins: the left edge is held at 0 or above, never moves past
            // the right edge, and never passes the scaled window width.
            if (x < 0)
            {
                x = 0;
            }
            else if (x - VisibleRectangle.Left > VisibleRectangle.Width)
            {
                x = VisibleRectangle.Width + VisibleRectangle.Left;
            }
            else if (x > this.RenderSize.Width * WebZone.DpiFactor)
            {
                x = this.RenderSize.Width * WebZone.DpiFactor;
            }

            // The right edge stays fixed, so moving the left edge right shrinks the width; Left
            // 100, Width 300 and x 150 give a width of 250.
            width = VisibleRectangle.Width - (x - VisibleRectangle.Left);

            // The top edge is clamped the same way, so the bottom edge stays in place.
            y = VisibleRectangle.Top + e.VerticalChange;
            if (y < 0)
            {
                y = 0;
            }
            else if (y - VisibleRectangle.Top > VisibleRectangle.Height)
            {
                y = VisibleRectangle.Height + VisibleRectangle.Top;
            }
            else if (y > this.RenderSize.Height * WebZone.DpiFactor)
            {
                y = this.RenderSize.Height * WebZone.DpiFactor;
            }

            height = VisibleRectangle.Height - (y - VisibleRectangle.Top);

            VisibleRectangle = NewRect(x, y, width, height);
        }

        private void ThumbTopRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double x, width, y, height, maxWidth;

            // The right edge can reach at most 9 units short of the scaled window width; an
            // 800-wide window at factor 1.25 with Left 100 gives maxWidth 891.
            maxWidth = (this.RenderSize.Width * WebZone.DpiFactor) - VisibleRectangle.Left - 9;

            width = VisibleRectangle.Width + e.HorizontalChange;
            if (width < 0)
            {
                width = 0;
            }
            else if (width > maxWidth)
            {
                width = maxWidth;
            }

            // Only the top edge and the width change here; the left edge is kept.
            x = VisibleRectangle.X;

            y = VisibleRectangle.Top + e.VerticalChange;
            if (y < 0)
            {
                y = 0;
            }
            else if (y - VisibleRectangle.Top > VisibleRectangle.Height)
            {
                y = VisibleRectangle.Height + VisibleRectangle.Top;
            }
            else if (y > this.RenderSize.Height * WebZone.DpiFactor)
            {
                y = this.RenderSize.Height * WebZone.DpiFactor;
            }

            height = VisibleRectangle.Height - (y - VisibleRectangle.Top);

            VisibleRectangle = NewRect(x, y, width, height);
        }

        private void ThumbBottomLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double x, width, height, maxWidth, maxHeight;

            maxWidth = this.RenderSize.Width * WebZone.DpiFactor;
            // The left edge is clamped as in the top-left handler. The height follows the drag and
            // is capped 9 units short of the scaled window height below Top.
            maxHeight = (this.RenderSize.Height * WebZone.DpiFactor) - VisibleRectangle.Top - 9;

            x = VisibleRectangle.Left + e.HorizontalChange;
            if (x < 0)
            {
                x = 0;
            }
            else if (x - VisibleRectangle.Left > VisibleRectangle.Width)
            {
                x = VisibleRectangle.Width + VisibleRectangle.Left;
            }
            else if (x > maxWidth)
            {
                x = maxWidth;
            }

            width = VisibleRectangle.Width - (x - VisibleRectangle.Left);

            height = VisibleRectangle.Height + e.VerticalChange;
            if (height < 0)
            {
                height = 0;
            }
            else if (height > maxHeight)
            {
                height = maxHeight;
            }
            var y = VisibleRectangle.Y;
            VisibleRectangle = NewRect(x, y, width, height);
        }

        private void ThumbBottomRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double x, width, height, maxWidth, maxHeight;

            // The width and height are both capped 9 units short of the scaled window size, while
            // the top-left corner stays put.
            maxWidth = (this.RenderSize.Width * WebZone.DpiFactor) - VisibleRectangle.Left - 9;

            width = VisibleRectangle.Width + e.HorizontalChange;
            if (width < 0)
            {
                width = 0;
            }
            else if (width > maxWidth)
            {
                width = maxWidth;
            }

            x = VisibleRectangle.X;

            maxHeight = (this.RenderSize.Height * WebZone.DpiFactor) - VisibleRectangle.Top - 9;

            height = VisibleRectangle.Height + e.VerticalChange;
            if (height < 0)
            {
                height = 0;
            }
            else if (height > maxHeight)
            {
                height = maxHeight;
            }
            var y = VisibleRectangle.Y;

            VisibleRectangle = NewRect(x, y, width, height);
        }

        /// <summary>
        /// Final clamp for every drag. A handler can produce a width or height of 0, for example
        /// when the left edge is dragged onto the right edge. That value is raised to 1 here, so
        /// the rectangle never collapses.
        /// </summary>
        private static Rect NewRect(double x, double y, double width, double height)
        {
            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;
            if (width < 1)
                width = 1;
            if (height < 1)
                height = 1;

            return new Rect(x, y, width, height);
        }
        #endregion
    }
}
