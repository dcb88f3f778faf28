/*
 * Supplies routed commands owned by the ZoomContentControl type as static properties. Each of the
 * fourteen zoom, pan and view commands is built on the first read of its property and cached in
 * its private static field, so later reads return the same instance. That matters because a
 * CommandBinding matches its command by instance. The eight line and page properties build nothing
 * and return the ScrollBar class's own static commands.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation {
	public static class ZoomContentControlCommands {
		/// <summary>
		/// Each field stays null until its property is first read. From then on it holds the single
		/// instance, and no code here resets it.
		/// </summary>
		private static System.Windows.Input.RoutedCommand centerAndZoomInToPointCommand;
		private static System.Windows.Input.RoutedCommand centerAndZoomOutFromPointCommand;
		private static System.Windows.Input.RoutedCommand centerToPointCommand;
		private static System.Windows.Input.RoutedCommand resetViewCommand;
		private static System.Windows.Input.RoutedCommand startPanDragCommand;
		private static System.Windows.Input.RoutedCommand startZoomDragCommand;
		private static System.Windows.Input.RoutedCommand startZoomInCommand;
		private static System.Windows.Input.RoutedCommand startZoomOutCommand;
		private static System.Windows.Input.RoutedCommand startZoomToRegionCommand;
		private static System.Windows.Input.RoutedCommand zoomInCommand;
		private static System.Windows.Input.RoutedCommand zoomInToPointCommand;
		private static System.Windows.Input.RoutedCommand zoomOutCommand;
		private static System.Windows.Input.RoutedCommand zoomOutFromPointCommand;
		private static System.Windows.Input.RoutedCommand zoomToFitCommand;
		
		/// <summary>
		/// The suppression covers the capital T of "InTo" in the property name.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
		public static System.Windows.Input.RoutedCommand CenterAndZoomInToPoint { get {int o = 2; if (centerAndZoomInToPointCommand == null) centerAndZoomInToPointCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return centerAndZoomInToPointCommand;}}
		public static System.Windows.Input.RoutedCommand CenterAndZoomOutFromPoint { get {int o = 4; if (centerAndZoomOutFromPointCommand == null) centerAndZoomOutFromPointCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return centerAndZoomOutFromPointCommand;}}
		public static System.Windows.Input.RoutedCommand CenterToPoint { get {int o = 11; if (centerToPointCommand == null) centerToPointCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return centerToPointCommand;}}
		/// <summary>
		/// Returns ScrollBar.LineDownCommand itself, not a new command, so a binding to either name
		/// handles the same command object.
		/// </summary>
		public static System.Windows.Input.RoutedCommand LineDown { get => System.Windows.Controls.Primitives.ScrollBar.LineDownCommand;}
		public static System.Windows.Input.RoutedCommand LineLeft { get => System.Windows.Controls.Primitives.ScrollBar.LineLeftCommand;}
		public static System.Windows.Input.RoutedCommand LineRight { get => System.Windows.Controls.Primitives.ScrollBar.LineRightCommand;}
		
		/// <summary>
		/// The suppression covers the "LineUp" compound in the property name.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "LineUp")]
		public static System.Windows.Input.RoutedCommand LineUp { get => System.Windows.Controls.Primitives.ScrollBar.LineUpCommand;}
		public static System.Windows.Input.RoutedCommand PageDown { get => System.Windows.Controls.Primitives.ScrollBar.PageDownCommand;}
		public static System.Windows.Input.RoutedCommand PageLeft { get => System.Windows.Controls.Primitives.ScrollBar.PageLeftCommand;}
		public static System.Windows.Input.RoutedCommand PageRight { get => System.Windows.Controls.Primitives.ScrollBar.PageRightCommand;}
		public static System.Windows.Input.RoutedCommand PageUp { get => System.Windows.Controls.Primitives.ScrollBar.PageUpCommand;}
		/// <summary>
		/// Built with the two-argument RoutedCommand constructor, so its InputGestures collection
		/// starts empty; like the other lazily built commands, any key or mouse gesture has to be
		/// added elsewhere.
		/// </summary>
		public static System.Windows.Input.RoutedCommand ResetView { get {int o = 4; if (resetViewCommand == null) resetViewCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return resetViewCommand;}}
		public static System.Windows.Input.RoutedCommand StartPanDrag { get {int o = 10; if (startPanDragCommand == null) startPanDragCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return startPanDragCommand;}}
		public static System.Windows.Input.RoutedCommand StartZoomDrag { get {int o = 14; if (startZoomDragCommand == null) startZoomDragCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return startZoomDragCommand;}}
		public static System.Windows.Input.RoutedCommand StartZoomIn { get {int o = 18; if (startZoomInCommand == null) startZoomInCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return startZoomInCommand;}}
		/// <summary>
		/// Only reading the property creates the command; the private field stays null until then.
		/// </summary>
		public static System.Windows.Input.RoutedCommand StartZoomOut { get {int o = 1; if (startZoomOutCommand == null) startZoomOutCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return startZoomOutCommand;}}
		public static System.Windows.Input.RoutedCommand StartZoomToRegion { get {int o = 7; if (startZoomToRegionCommand == null) startZoomToRegionCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return startZoomToRegionCommand;}}
		public static System.Windows.Input.RoutedCommand ZoomIn { get {int o = 11; if (zoomInCommand == null) zoomInCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return zoomInCommand;}}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InTo")]
		public static System.Windows.Input.RoutedCommand ZoomInToPoint { get {int o = 0; if (zoomInToPointCommand == null) zoomInToPointCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return zoomInToPointCommand;}}
		public static System.Windows.Input.RoutedCommand ZoomOut { get {int o = 1; if (zoomOutCommand == null) zoomOutCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return zoomOutCommand;}}
		public static System.Windows.Input.RoutedCommand ZoomOutFromPoint { get {int o = 18; if (zoomOutFromPointCommand == null) zoomOutFromPointCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return zoomOutFromPointCommand;}}
		/// <summary>
		/// Like every lazily built command here, it lasts as long as the static field, for the life
		/// of the type.
		/// </summary>
		public static System.Windows.Input.RoutedCommand ZoomToFit { get {int o = 16; if (zoomToFitCommand == null) zoomToFitCommand = new System.Windows.Input.RoutedCommand(global::Module.a("",o), typeof(ZoomContentControl)); return zoomToFitCommand;}}
	}
}
