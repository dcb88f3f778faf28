using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Navigation.Themes;
using QuaneniaSoftware.ComponentModel;
using QuaneniaSoftware.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives
{
	/// <summary>
	/// Handles a zoom drag operation.
	/// </summary>
	internal class ZoomContentControlZoomDragBehavior : IZoomContentControlMouseDragBehavior
	{
		private double initialZoomLevel;
		private Point initialPoint;
		private ZoomContentControl zoomContentControl;
		private Cursor originalCursor;

		/// <summary>
		/// Initializes a new instance of the <c>ZoomDragBehavior</c> class.
		/// </summary>
		/// <param name="zoomContentControl"></param>
		/// <param name="point"></param>
		public ZoomContentControlZoomDragBehavior(ZoomContentControl zoomContentControl, Point point)
		{
			if (zoomContentControl == null)	throw new ArgumentNullException("zoomContentControl");
			this.zoomContentControl = zoomContentControl;
			this.initialPoint = point;
			this.initialZoomLevel = zoomContentControl.ZoomLevel;
			zoomContentControl.CaptureMouse();
			this.originalCursor = zoomContentControl.Cursor;
		}

		/// <summary>
		/// Cancels the drag operation.
		/// </summary>
		public void Cancel()
		{
			// Set it back
			Commit(initialPoint);
		}

		/// <summary>
		/// Commits the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the commit.</param>
		public void Commit(Point point)
		{
			Update(point);

			if (zoomContentControl.IsMouseCaptured)
				zoomContentControl.ReleaseMouseCapture();

			zoomContentControl.Cursor = this.originalCursor;
		}

		/// <summary>
		/// Updates the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the update.</param>
		public void Update(Point point)
		{
			double deltaY = (initialPoint.Y - point.Y);
			double max = zoomContentControl.ActualHeight * 2;

			if (max <= 0) max = 500;

			zoomContentControl.ZoomLevel = initialZoomLevel + ((deltaY / max) * (zoomContentControl.MaxZoomLevel - zoomContentControl.MinZoomLevel));
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Handles a zoom out drag operation.
	/// </summary>
	internal class ZoomContentControlZoomOutDragBehavior : IZoomContentControlMouseDragBehavior
	{
		private ZoomContentControl zoomContentControl;
		private System.Windows.Threading.DispatcherTimer timer;

		/// <summary>
		/// Initializes a new instance of the <c>ZoomOutDragBehavior</c> class.
		/// </summary>
		/// <param name="zoomContentControl"></param>
		public ZoomContentControlZoomOutDragBehavior(ZoomContentControl zoomContentControl)
		{
			if (zoomContentControl == null) throw new ArgumentNullException("zoomContentControl");
			this.zoomContentControl = zoomContentControl;
			this.zoomContentControl.CaptureMouse();
			this.zoomContentControl.ZoomOut();
			this.timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
			this.timer.Interval = TimeSpan.FromMilliseconds(300);
			this.timer.Tag = true;
			this.timer.Tick += new EventHandler(timer_Tick);
			this.timer.Start();
		}

		/// <summary>
		/// Cancels the drag operation.
		/// </summary>
		public void Cancel()
		{
			if (this.timer != null)
			{
				this.timer.IsEnabled = false;
				this.timer = null;
			}

			if (zoomContentControl.IsMouseCaptured)
				zoomContentControl.ReleaseMouseCapture();
		}

		/// <summary>
		/// Commits the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the commit.</param>
		public void Commit(Point point)
		{
			Cancel();
		}

		/// <summary>
		/// Updates the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the update.</param>
		public void Update(Point point)
		{
			// Do nothing
		}

		/// <summary>
		/// Handles the Tick event of the Timer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void timer_Tick(object sender, EventArgs e)
		{
			if ((this.timer != null) && ((bool)this.timer.Tag))
			{
				this.timer.Tag = false;
				this.timer.Interval = TimeSpan.FromMilliseconds(100);
			}

			zoomContentControl.ZoomOut();
		}
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Handles a zoom in drag operation.
	/// </summary>
	internal class ZoomContentControlZoomInDragBehavior : IZoomContentControlMouseDragBehavior
	{
		private ZoomContentControl zoomContentControl;
		private System.Windows.Threading.DispatcherTimer timer;

		/// <summary>
		/// Initializes a new instance of the <c>ZoomInDragBehavior</c> class.
		/// </summary>
		/// <param name="zoomContentControl"></param>
		public ZoomContentControlZoomInDragBehavior(ZoomContentControl zoomContentControl)
		{
			if (zoomContentControl == null) throw new ArgumentNullException("zoomContentControl");
			this.zoomContentControl = zoomContentControl;
			this.zoomContentControl.CaptureMouse();
			this.zoomContentControl.ZoomIn();
			this.timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
			this.timer.Interval = TimeSpan.FromMilliseconds(300);
			this.timer.Tag = true;
			this.timer.Tick += new EventHandler(timer_Tick);
			this.timer.Start();
		}

		/// <summary>
		/// Cancels the drag operation.
		/// </summary>
		public void Cancel()
		{
			if (this.timer != null)
			{
				this.timer.IsEnabled = false;
				this.timer = null;
			}

			if (zoomContentControl.IsMouseCaptured)
				zoomContentControl.ReleaseMouseCapture();
		}

		/// <summary>
		/// Commits the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the commit.</param>
		public void Commit(Point point)
		{
			Cancel();
		}

		/// <summary>
		/// Updates the drag operation.
		/// </summary>
		/// <param name="point">The point associated with the update.</param>
		public void Update(Point point)
		{
			// Do nothing
		}

		/// <summary>
		/// Handles the Tick event of the Timer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void timer_Tick(object sender, EventArgs e)
		{
			if ((this.timer != null) && ((bool)this.timer.Tag))
			{
				this.timer.Tag = false;
				this.timer.Interval = TimeSpan.FromMilliseconds(100);
			}

			zoomContentControl.ZoomIn();
		}
	}
}
