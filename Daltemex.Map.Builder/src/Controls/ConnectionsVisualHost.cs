/*
 * Hosts a set of Visual children that WPF draws directly, and finds them by hit testing. Adding
 * the first child shows the host, and removing the last one hides it. GetVisual returns the first
 * DrawingVisual that partly overlaps a small square around a point. GetVisuals returns every
 * DrawingVisual lying fully inside a region. Both queries fill one shared scratch list, _Hits, and
 * empty it before and after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.MapBuilder.Controls
{
    internal class ConnectionsVisualHost : UIElement
    {
        /// <summary>
        /// Owned by this host, so added visuals join its visual tree; the two overrides below
        /// expose them to rendering and hit testing.
        /// </summary>
        private VisualCollection _Children;
        
        internal IEnumerable<Visual> Children
        {
            get
            {
                return _Children.Cast<Visual>();
            }
        }

        private List<DrawingVisual> _Hits = new List<DrawingVisual>();

		public ConnectionsVisualHost()
		{
			_Children = new VisualCollection(this);
		}

		protected override int VisualChildrenCount
		{
			get { return _Children.Count; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index < 0 || index >= _Children.Count)
				throw new ArgumentOutOfRangeException("index");
			return _Children[index];
		}

		public int GetChildrenCount()
		{
			return VisualChildrenCount;
		}

		public void AddVisual(Visual v)
		{
            // The host becomes visible when its first child arrives.
            if (VisualChildrenCount == 0)
            {
                this.Visibility = Visibility.Visible;
            }
			_Children.Add(v);
		}

		public void DeleteVisual(Visual v)
		{
			_Children.Remove(v);
            if (VisualChildrenCount == 0)
            {
				this.Visibility = Visibility.Hidden;
			}
		}

		public void DeleteAllVisuals()
		{
			_Children.Clear();
			_Hits.Clear();
		}

		public DrawingVisual GetVisual(Point point)
		{
			_Hits.Clear();

			DrawingVisual r = null;
			// A 10 by 10 square centered on the point, e.g. (100,40) gives (95,35) to (105,45), so
			// a thin line can be picked without an exact hit.
			Rect hrect = new Rect(new Point(point.X - 5, point.Y - 5), new Point(point.X + 5, point.Y + 5));
            
            Geometry hgeom = new RectangleGeometry(hrect);
			GeometryHitTestParameters hparams = new GeometryHitTestParameters(hgeom);

			HitTestResultCallback callback = new HitTestResultCallback(HitTestResultCallback2);
			VisualTreeHelper.HitTest(this, null, callback, hparams);

			if (_Hits.Count > 0)
			{
				r = _Hits[0];
			}

			_Hits.Clear();
			return r;
		}

        public List<DrawingVisual> GetVisuals(Geometry region)
        {
            _Hits.Clear();

            GeometryHitTestParameters hparams = new GeometryHitTestParameters(region);

            HitTestResultCallback callback = new HitTestResultCallback(HitTestResultCallback);
            VisualTreeHelper.HitTest(this, null, callback, hparams);

            // Copied before clearing, because the next query reuses _Hits.
            var res = new List<DrawingVisual>(_Hits);
            _Hits.Clear();
            return res;
        }

		private HitTestResultBehavior HitTestResultCallback2(HitTestResult result)
		{
			GeometryHitTestResult geo_result = result as GeometryHitTestResult;
			DrawingVisual dr_hit = result.VisualHit as DrawingVisual;
            // Only partial overlap counts, so a visual wholly inside the square or wholly
            // containing it is passed over; Stop ends the walk after one match.
            if (dr_hit != null && geo_result != null && geo_result.IntersectionDetail == IntersectionDetail.Intersects)
			{
				_Hits.Add(dr_hit);
				return HitTestResultBehavior.Stop;
			}
			return HitTestResultBehavior.Continue;
        }

        private HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            GeometryHitTestResult geo_result = result as GeometryHitTestResult;
            DrawingVisual dr_hit = result.VisualHit as DrawingVisual;
            // Visuals that merely cross the region's edge are skipped, and Continue lets every
            // full match be collected.
            if (dr_hit != null && geo_result != null && geo_result.IntersectionDetail == IntersectionDetail.FullyInside)
            {
                _Hits.Add(dr_hit);
            }
            return HitTestResultBehavior.Continue;
        }
        
    }
}
