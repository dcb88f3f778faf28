/*
 * Draws a padded rectangle around a group of MapThumb points and moves them as one. UpdateBounds
 * takes the children's bounding box in unscaled map coordinates and stores its corner and extent.
 * SetScale, Move and MoveTo place the rectangle from those stored values times Scale, offset 8
 * units outward, and Move and MoveTo pass each shift on to the child thumbs. IsSelected swaps the
 * stroke brush. Ungroup unlocks the thumbs and empties both membership lists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Collections.Generic;
using Daltemex.Presentation.Wayfinding.Data;
using System.Linq;

namespace Daltemex.MapBuilder.Controls
{
    internal class PointGroupVisual : Shape, ISelectable
    {
        List<MapThumb> _Children;
		private RectangleGeometry _DefinigG;
        private Canvas _Parent;

		private static SolidColorBrush StrokeSelected ;
		private static SolidColorBrush StrokeUnselected;

        public static readonly DependencyProperty IsSelectedProperty;

        private MapPointGroup _Group;

        static PointGroupVisual()
		{
            
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(PointGroupVisual),
                new UIPropertyMetadata(false,
                       new PropertyChangedCallback(OnIsSelectedChanged)));
            StrokeSelected = new SolidColorBrush();
            StrokeSelected.Color = Color.FromRgb(77, 115, 153);
            StrokeSelected.Opacity = 1.0;
            // Freezing lets one brush instance be shared by every group without change tracking.
            StrokeSelected.Freeze();
            StrokeUnselected = new SolidColorBrush();
            StrokeUnselected.Color = Colors.CornflowerBlue;
            StrokeUnselected.Opacity = 1.0;
            StrokeUnselected.Freeze();
        }
        double _Scale = 1;

        public PointGroupVisual(MapPointGroup g, Canvas parent)
        {
            _Group = g;
            _DefinigG = new RectangleGeometry();
            Stroke = StrokeUnselected;
            StrokeThickness = 1;
            Fill = Brushes.Transparent;
            // A z-order of -1 places the rectangle behind siblings at the default 0, so the thumbs
            // inside stay on top.
            Panel.SetZIndex(this, -1);
            Children = new List<MapThumb>();
            _Parent = parent;
        }

        public List<MapThumb> Children
        {
            get { return _Children; }
            set { _Children = value; }
        }

        public MapPointGroup Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public double Scale
        {
            get { return _Scale; }
            set { _Scale = value; }
        }

        public void SetScale(double scale)
        {
            
            // The size is the stored extent times scale plus 16, e.g. an extent of 40 by 50 at
            // scale 2 gives 96 by 116; Scale is updated only afterwards.
            _DefinigG.Rect = new Rect(new Point(0, 0), new Point(origRight * scale +16, origBottom * scale+16));
           
            Canvas.SetLeft(this, originalLeft * scale - 8);
            Canvas.SetTop(this, originalTop * scale - 8);
            InvalidateVisual();
            this.Scale = scale;
        }

        /// <summary>
        /// Corner and extent of the children's bounding box in unscaled map units, set by
        /// UpdateBounds and shifted by Move and MoveTo.
        /// </summary>
        double originalLeft;
        double originalTop;

        double origBottom;
        double origRight;

        public void Move(double x, double y)
        {
            _Children.ForEach(s => s.Move(x, y, this.Scale));

            // Stored corners stay in map units, so the screen offset is divided by Scale: at scale
            // 2 a move of 10 shifts originalLeft by 5 and the canvas position by 10.
            originalTop += y / this.Scale;
            originalLeft += x / this.Scale;

            Canvas.SetLeft(this, originalLeft * this.Scale - 8 );
            Canvas.SetTop(this, originalTop * this.Scale - 8 );
        }

        public void MoveTo(Point p)
        {
            // The offset is measured from the current canvas position, originalLeft*Scale-8, so
            // the children and the corner shift by exactly the distance to p.
            double dx = p.X - (originalLeft * this.Scale - 8);
            double dy = p.Y - (originalTop * this.Scale - 8);
            _Children.ForEach(s =>
            {
                s.Move(dx, dy, this.Scale);
            });

            originalLeft += dx / this.Scale;
            originalTop += dy / this.Scale;


            Canvas.SetLeft(this, p.X);
            Canvas.SetTop(this, p.Y);
        }
        
		public void UpdateBounds()
		{
			double minX = 0;
            double minY = 0;
            double maxX = 0;
            double maxY = 0;

            // At least one child is required, since Enumerable.Min and Max throw on an empty
            // sequence.
            minX = _Children.Min(s => s.MapPointData.Coordinates.X);
            minY = _Children.Min(s => s.MapPointData.Coordinates.Y);
            maxX = _Children.Max(s => s.MapPointData.Coordinates.X);
            maxY = _Children.Max(s => s.MapPointData.Coordinates.Y);
       
            
            // Children at (10,20) and (50,70) give a 56 by 66 rectangle placed at (2,12), leaving
            // 8 units of padding beyond the outermost points.
            _DefinigG.Rect = new Rect(new Point(0, 0), new Point(maxX+16 - minX, maxY + 16 - minY));

            originalLeft = minX;
            originalTop = minY;
            origBottom = maxY - minY;
            origRight = maxX - minX;


            // The current scale is not applied here, so this placement matches scale 1.
            Canvas.SetLeft(this, minX - 8);
            Canvas.SetTop(this, minY - 8);
		}

        public void Ungroup()
        {
            _Children.ForEach(t=>
            {
                // Clears DrawingCanvas's lock flag on each thumb so it can be handled on its own
                // again.
                DrawingCanvas.SetIsLocked(t, false);
            });

            _Children.Clear();
            // Both lists are cleared together so the group's data and its visual stay in step.
            _Group.ChildrenId.Clear();
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return _DefinigG;
            }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var path = d as PointGroupVisual;
            var isSelected = (Boolean)e.NewValue;
            var isSelectedOld = (Boolean)e.OldValue;
            // Same-value changes leave the stroke as it is.
            if (isSelected == isSelectedOld)
                return;
            if (isSelected)
            {
                path.Stroke = StrokeSelected;
            }
            else
            {
                path.Stroke = StrokeUnselected;
            }
        }

        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(PointGroupVisual.IsSelectedProperty); }
            set { SetValue(PointGroupVisual.IsSelectedProperty, value); }
        }
    }
}
