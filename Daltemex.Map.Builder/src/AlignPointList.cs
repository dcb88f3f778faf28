/*
 * Geometry helpers for lists of WPF points. AlignToLine snaps each point onto the line through two
 * given points. The other methods report the top, bottom, left, right or middle coordinate of a
 * list. The center methods use GetMinMaxX and GetMinMaxY, which find both extremes in one pass.
 */
namespace Daltemex.MapBuilder
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    internal static class AlignPointList
    {
        public static List<Point> AlignToLine(Point p1, Point p2, List<Point> listOfPoints)
        {
            List<Point> result = new List<Point>();
            // For a vertical line, each point keeps its Y and takes p1.X. If p1 and p2 coincide,
            // no branch adds anything and the result is an empty list.
            if(p1.X == p2.X && p1.Y != p2.Y)
            {
                double xPos = p1.X;
                listOfPoints.ForEach(s => { result.Add(new Point(xPos, s.Y)); });
                return result;
            }
            else 
            if (p1.X != p2.X && p1.Y == p2.Y)
            {
                // For a horizontal line, each point keeps its X. This branch does not return, but
                // the general branch below is skipped because the Y values are equal.
                double yPos = p1.Y;
                listOfPoints.ForEach(s => { result.Add(new Point(s.X, yPos)); });
            }

                double x2x1 = p2.X - p1.X;
            double y2y1 = p2.Y - p1.Y;
            // This is the squared length of p1 to p2. It is never zero inside the general branch,
            // because both deltas are nonzero there.
            double denominator = y2y1 * y2y1 + x2x1 * x2x1;
            if (p1.X != p2.X && p1.Y != p2.Y)
            {
                listOfPoints.ForEach(   s => {
                                                 double numerator = y2y1 * (s.X - p1.X) - x2x1 * (s.Y - p1.Y);
                                                 // This is an orthogonal projection onto the line.
                                                 // For p1=(0,0), p2=(2,2) and s=(2,0), the numerator
                                                 // is 4, the denominator is 8 and u is 0.5, which
                                                 // gives (1,1).
                                                 double u = numerator / denominator;
                                                 double x = s.X - u * y2y1;
                                                 double y = s.Y + u * x2x1;
                                                 result.Add(new Point(x, y));
                });
            }
            return result;
        }
        public static double GetTopY(List<Point> listOfPoints)
        {
            // Y grows downward in WPF, so the smallest Y is the top. Min throws
            // InvalidOperationException on an empty list.
            double result = listOfPoints.Min(s => { return s.Y;  } );
            return result;
        }
        public static double GetCenterVert(List<Point> listOfPoints)
        {
            GetMinMaxY(listOfPoints, out double minPt, out double maxPt);
            // This is the middle of the Y range: Y values 10 and 30 give 10 + 20/2 = 20. An empty
            // list leaves the infinities in place, so the result is NaN.
            double result = minPt + ((maxPt - minPt) / 2);
            return result;
        }
        public static double GetBottomY(List<Point> listOfPoints)
        {
            double result = listOfPoints.Max(s => { return s.Y; });
            return result;
        }
        public static double GetLeftX(List<Point> listOfPoints)
        {
            double result = listOfPoints.Min(s => { return s.X; });
            return result;
        }
        public static double GetCenterHoriz (List<Point> listOfPoints)
        {
            GetMinMaxX(listOfPoints, out double minPt, out double maxPt);
            double result = minPt + ((maxPt - minPt) / 2);
            return result;
        }
        public static double GetRightX(List<Point> listOfPoints)
        {
            double result = listOfPoints.Max(s => { return s.X; });
            return result;
        }

   
        public static void GetMinMaxX(List<Point> listOfPoints, out double min, out double max)
        {
            // Starting from opposite infinities lets the first point set both extremes.
            double minPoint = double.PositiveInfinity;
            double maxPoint = double.NegativeInfinity;
            foreach (var item in listOfPoints)
            {
                if (item.X > maxPoint) maxPoint = item.X;
                if (item.X < minPoint) minPoint = item.X;
            }
            min = minPoint;
            max = maxPoint;
        }
        public static void GetMinMaxY(List<Point> listOfPoints, out double min, out double max)
        {
            double minPoint = double.PositiveInfinity;
            double maxPoint = double.NegativeInfinity;
            foreach (var item in listOfPoints)
            {
                if (item.Y > maxPoint) maxPoint = item.Y;
                if (item.Y < minPoint) minPoint = item.Y;
            }
            min = minPoint;
            max = maxPoint;
        }
    }
}
