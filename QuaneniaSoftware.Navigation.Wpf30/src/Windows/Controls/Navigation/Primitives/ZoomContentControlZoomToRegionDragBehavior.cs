using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	internal class ZoomContentControlZoomToRegionDragBehavior : IZoomContentControlMouseDragBehavior {
		#region Fields

		private ZoomContentControl zoomContentControl;
		private Point start;
		private System.Windows.Shapes.Rectangle rectangle;

		#endregion

		#region Constructors
		
		public ZoomContentControlZoomToRegionDragBehavior(ZoomContentControl zoomContentControl, Point point) {
			// Validate
			if (zoomContentControl == null) throw new ArgumentNullException("zoomContentControl");

			// Initialize the zoom content control
			this.zoomContentControl = zoomContentControl;
			zoomContentControl.CaptureMouse();

			// Create the rectangle that will highlight the region
			if (zoomContentControl.Canvas != null) {
				this.start = GetStartPoint(point);
				rectangle = new System.Windows.Shapes.Rectangle();
				rectangle.Stroke = new SolidColorBrush(Color.FromArgb(0x77, 0, 0, 0));
				rectangle.Fill = new SolidColorBrush(Colors.Transparent);
				rectangle.StrokeThickness = 2;
				this.zoomContentControl.Canvas.Children.Add(rectangle);
			}
		}

		#endregion

		#region IZoomContentControlMouseDragBehavior Members

		/// <summary>
		/// Cancels the zoom to region operation.
		/// </summary>
		public void Cancel() {
			if (zoomContentControl.Canvas != null && rectangle != null) zoomContentControl.Canvas.Children.Remove(rectangle);
			if (zoomContentControl.IsMouseCaptured) zoomContentControl.ReleaseMouseCapture();
		}

		/// <summary>
		/// Commits the zoom to region operation.
		/// </summary>
		/// <param name="point">The <see cref="Point"/> where commit operation has been performed.</param>
		public void Commit(Point point) {
			// Remove the rectangle
			if (zoomContentControl.Canvas != null && rectangle != null)
				zoomContentControl.Canvas.Children.Remove(rectangle);

			// Clamp point to the zoom content control
			point = GetStartPoint(point);

			// Calculate rectangle size
			double diffX = Math.Abs(start.X - point.X);
			double diffY = Math.Abs(start.Y - point.Y);

			// Only zoom when the region is large enough
			if (diffX > 5 && diffY > 5) {
				// Calculate rectangle center
				double x = Math.Min(start.X, point.X) + (diffX / 2);
				double y = Math.Min(start.Y, point.Y) + (diffY / 2);
				Point center = new Point(x, y);

				// Calculate proper size
				double zoomLevel = zoomContentControl.ZoomLevel;
				diffX /= zoomLevel;
				diffY /= zoomLevel;

				// Calculate zoom scale
				double width = (diffX == 0 ? 0 : zoomContentControl.ViewportSize.Width / diffX);
				double height = (diffY == 0 ? 0 : zoomContentControl.ViewportSize.Height / diffY);
				double zoomScale = Math.Min(width, height);

				// Perform zoom update and center update in a single atomic operation
				zoomContentControl.BeginUpdate();
				try {
					zoomContentControl.CenterPoint = zoomContentControl.TranslatePointToContent(center);
					if (zoomContentControl.ZoomLevel < zoomScale)
						zoomContentControl.ZoomLevel = zoomScale;
				}
				finally {
					zoomContentControl.EndUpdate(false);
				}
			}

			if (zoomContentControl.IsMouseCaptured) zoomContentControl.ReleaseMouseCapture();
		}

		/// <summary>
		/// Updates the zoom to region operation.
		/// </summary>
		/// <param name="point">The <see cref="Point"/> to update.</param>
		public void Update(Point point) {
			if (rectangle != null) {
				// Clamp point to the zoom content control
				point = GetStartPoint(point);

				rectangle.SetValue(Canvas.LeftProperty, Math.Min(start.X, point.X));
				rectangle.SetValue(Canvas.TopProperty, Math.Min(start.Y, point.Y));
				rectangle.Width = Math.Abs(start.X - point.X);
				rectangle.Height = Math.Abs(start.Y - point.Y);
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Returns a <see cref="Point"/> to use as a start point.
		/// </summary>
		/// <param name="point">A <see cref="Point"/> to clamp.</param>
		/// <returns>A <see cref="Point"/>.</returns>
		private Point GetStartPoint(Point point) {
			// Adjust mouse position to be relative to the canvas element
			if (zoomContentControl.Canvas != null) {
				// Get mouse position relative to the canvas
				point = zoomContentControl.TranslatePoint(point, zoomContentControl.Canvas);

				// Clamp position to bounds of canvas
				if (point.X < 0) point.X = 0;
				else if (point.X > zoomContentControl.Canvas.ActualWidth) point.X = zoomContentControl.Canvas.ActualWidth;
				if (point.Y < 0) point.Y = 0;
				else if (point.Y > zoomContentControl.Canvas.ActualHeight) point.Y = zoomContentControl.Canvas.ActualHeight;
			}
			return point;
		}
		#endregion
	}
}
