using System;
using System.Windows;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	internal class ZoomContentControlPanDragBehavior : IZoomContentControlMouseDragBehavior {
		#region Fields

		private ZoomContentControl zoomContentControl;
		private Point start;
		private Point contentStart;
		private Cursor originalCursor;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ZoomContentControlPanDragBehavior"/> class.
		/// </summary>
		/// <param name="zoomContentControl">The <see cref="ZoomContentControl"/> this behavior applies to.</param>
		/// <param name="point">The <see cref="Point"/> where the pan operation starts.</param>
		public ZoomContentControlPanDragBehavior(ZoomContentControl zoomContentControl, Point point) {
			// Validate
			if (zoomContentControl == null) throw new ArgumentNullException("zoomContentControl");

			// Set defaults
			this.zoomContentControl = zoomContentControl;
			this.start = point;
			this.contentStart = this.zoomContentControl.CenterPoint.Value;

			// Capture mouse
			zoomContentControl.CaptureMouse();

			this.originalCursor = zoomContentControl.Cursor;
			zoomContentControl.Cursor = ZoomContentControlCursors.PanDragClosed;
		}

		#endregion

		#region IZoomContentControlMouseDragBehavior Members

		/// <summary>
		/// Cancels pan operation.
		/// </summary>
		public void Cancel() {
			this.Commit(this.start);
		}

		/// <summary>
		/// Commits pan operation.
		/// </summary>
		/// <param name="point">The <see cref="Point"/> where commit operation has been performed.</param>
		public void Commit(Point point) {
			this.Update(point);
			if (zoomContentControl.IsMouseCaptured) zoomContentControl.ReleaseMouseCapture();
			zoomContentControl.Cursor = this.originalCursor;
		}

		/// <summary>
		/// Updates pan operation.
		/// </summary>
		/// <param name="point">The <see cref="Point"/> to update.</param>
		public void Update(Point point) {
			double scale = this.zoomContentControl.ZoomLevel;
			Point contentPoint = new Point(
				((this.contentStart.X * scale) + (this.start.X - point.X)) / scale,
				((this.contentStart.Y * scale) + (this.start.Y - point.Y)) / scale
			);

			// Update the zoom content control value to pan
			zoomContentControl.BeginUpdate();
			try {
				zoomContentControl.CenterPoint = contentPoint;
			}
			finally {
				zoomContentControl.EndUpdate(false);
			}
		}

		#endregion
	}
}
