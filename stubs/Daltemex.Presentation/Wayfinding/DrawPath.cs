// Stand-in for the layout engine's route drawing (Daltemex.Presentation.Wayfinding.DrawPath): a route is drawn on a
// canvas as a WPF polyline through its points (scaled, then moved by the offset); the renderer's route styles are not
// in the suite.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Daltemex.Presentation.Wayfinding
{
    public static class DrawPath
    {
        /// <summary>Adds the route's line to the canvas and returns it (null for fewer than two points).</summary>
        public static UIElement SimpleLine(Canvas canvas, List<Point> points, double scale, Point offset, Brush brush, double thickness, bool dashed)
        {
            if (canvas == null || points == null || points.Count < 2)
                return null;
            var line = new Polyline
            {
                Points = new PointCollection(points.Select(p => new Point(p.X * scale + offset.X, p.Y * scale + offset.Y))),
                Stroke = brush,
                StrokeThickness = thickness,
                StrokeLineJoin = PenLineJoin.Round,
                IsHitTestVisible = false,
            };
            if (dashed)
                line.StrokeDashArray = new DoubleCollection { 2, 2 };
            canvas.Children.Add(line);
            return line;
        }
    }
}
