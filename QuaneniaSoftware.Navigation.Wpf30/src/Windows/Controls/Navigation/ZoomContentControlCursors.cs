namespace QuaneniaSoftware.Windows.Controls.Navigation;

using System.Diagnostics.CodeAnalysis;

#if !SILVERLIGHT
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Interop;

/// <summary>
/// Provides access to the cursors used by <see cref="ZoomContentControl"/> for various modes.
/// </summary>
public static class ZoomContentControlCursors {
	
	private static Cursor centerAndZoomInToPointCursor;
	private static Cursor centerAndZoomOutFromPointCursor;
	private static Cursor centerToPointCursor;
	private static Cursor panDragClosedCursor;
	private static Cursor panDragOpenCursor;
	private static Cursor zoomDragCursor;
	private static Cursor zoomInCursor;
	private static Cursor zoomOutCursor;
	private static Cursor zoomToRegionCursor;

#if CODE_ANALYSIS
	[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
#endif
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor CenterAndZoomInToPoint {
		get {
			if (centerAndZoomInToPointCursor == null) {
				if (BrowserInteropHelper.IsBrowserHosted) {
					centerAndZoomInToPointCursor = Cursors.Hand;
				}
				else {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 6))) {
						centerAndZoomInToPointCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return centerAndZoomInToPointCursor;
		}
		set {
			centerAndZoomInToPointCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor CenterAndZoomOutFromPoint {
		get {
			if (centerAndZoomOutFromPointCursor == null) {
				if (BrowserInteropHelper.IsBrowserHosted) {
					centerAndZoomOutFromPointCursor = Cursors.Hand;
				}
				else {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 16))) {
						centerAndZoomOutFromPointCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return centerAndZoomOutFromPointCursor;
		}
		set {
			centerAndZoomOutFromPointCursor = value;
		}
	}

	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor CenterToPoint {
		get {
			if (centerToPointCursor == null) {
				if (BrowserInteropHelper.IsBrowserHosted) {
					centerToPointCursor = Cursors.Hand;
				}
				else {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 0))) {
						centerToPointCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return centerToPointCursor;
		}
		set {
			centerToPointCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor PanDragClosed {
		get {
			if (panDragClosedCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 16))) {
						panDragClosedCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return panDragClosedCursor;
		}
		set {
			panDragClosedCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor PanDragOpen {
		get {
			if (panDragOpenCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 2))) {
						panDragOpenCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return panDragOpenCursor;
		}
		set {
			panDragOpenCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor ZoomDrag {
		get {
			if (zoomDragCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 9))) {
						zoomDragCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return zoomDragCursor;
		}
		set {
			zoomDragCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor ZoomIn {
		get {
			if (zoomInCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 8))) {
						zoomInCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return zoomInCursor;
		}
		set {
			zoomInCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor ZoomOut {
		get {
			if (zoomOutCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 1))) {
						zoomOutCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return zoomOutCursor;
		}
		set {
			zoomOutCursor = value;
		}
	}
	/// <summary>
	/// Gets or sets a custom cursor.
	/// </summary>
	/// <value>A custom cursor.</value>
	public static Cursor ZoomToRegion {
		get {
			if (zoomToRegionCursor == null) {
				if (!BrowserInteropHelper.IsBrowserHosted) {
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(global::Module.Cursors("\x0008\x002a\x0002\x002d\x0027\xfff9\x0027\x001d", 3))) {
						zoomToRegionCursor = new Cursor(manifestResourceStream);
					}
				}
			}
			return zoomToRegionCursor;
		}
		set {
			zoomToRegionCursor = value;
		}
	}
}
#endif
