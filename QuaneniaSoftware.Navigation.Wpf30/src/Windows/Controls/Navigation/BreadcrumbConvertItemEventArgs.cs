namespace QuaneniaSoftware.Windows.Controls.Navigation {
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Collections;

	/// <summary>
	/// Provides data for a <see cref="Breadcrumb.ConvertItem"/> event.
	/// </summary>
	public class BreadcrumbConvertItemEventArgs : RoutedEventArgs {

		/// <summary>
		/// A null value here or in path and trail means that side of the conversion has not been
		/// supplied yet.
		/// </summary>
		private object item;
		private string path;
		private object rootItem;
		private BreadcrumbConvertItemTargetType targetType;
		private IList trail;

		/// <summary>
		/// Initializes a new instance of the <see cref="BreadcrumbConvertItemEventArgs"/> class.
		/// </summary>
		/// <param name="targetType">The target type for the conversion.</param>
		/// <param name="rootItem">The root item of the trail being converted.</param>
		public BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType targetType, object rootItem) : this(targetType, rootItem, null, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BreadcrumbConvertItemEventArgs"/> class.
		/// </summary>
		/// <param name="targetType">The target type for the conversion.</param>
		/// <param name="rootItem">The root item of the trail being converted.</param>
		/// <param name="routedEvent">The routed event for which this instance is being constructed.</param>
		public BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType targetType, object rootItem, RoutedEvent routedEvent) : this(targetType, rootItem, routedEvent, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BreadcrumbConvertItemEventArgs"/> class.
		/// </summary>
		/// <param name="targetType">The target type for the conversion.</param>
		/// <param name="rootItem">The root item of the trail being converted.</param>
		/// <param name="routedEvent">The routed event for which this instance is being constructed.</param>
		/// <param name="source">An alternate source that will be reported when the event is handled.</param>
		public BreadcrumbConvertItemEventArgs(BreadcrumbConvertItemTargetType targetType, object rootItem, RoutedEvent routedEvent, object source) : base(routedEvent, source) {
			// Only the root and direction are fixed at construction; Item, Path and Trail start as
			// null and are filled in by the control or the handler afterward.
			this.rootItem = rootItem;
			this.targetType = targetType;
		}

		/// <summary>
		/// Gets or sets the item.
		/// </summary>
		/// <value>The item.</value>
		/// <remarks>If the event is handled, one of the properties of this instance must be set so that the item can be properly converted.</remarks>
		public object Item {
			get { return item; }
			// The setter is internal, so a handler can report a result only through Path or Trail;
			// Item is filled in by the control itself, which means a handler converting a path to
			// an item must supply it through Trail.
			internal set { item = value; }
		}

		/// <summary>
		/// Gets or sets the path for the item being converted.
		/// </summary>
		/// <value>The path for the item being converted.</value>
		/// <remarks>If the event is handled, one of the properties of this instance must be set so that the item can be properly converted.</remarks>
		public string Path {
			get { return path; }
			// Setting this is one way a handler returns its result, so the control reads it back
			// once the event is handled.
			set { path = value; }
		}

		/// <summary>
		/// Gets the root item of the trail being converted.
		/// </summary>
		/// <value>The root item of the trail being converted.</value>
		public object RootItem {
			get { return rootItem; }
		}

		/// <summary>
		/// Gets the target type for the conversion.
		/// </summary>
		/// <value>The target type for the conversion.</value>
		public BreadcrumbConvertItemTargetType TargetType {
			get { return targetType; }
		}

		/// <summary>
		/// Gets the current trail.
		/// </summary>
		/// <value>The current trail.</value>
		/// <remarks><para>The Items collection of the <see cref="Trail"/> is the collection that this event is being
		/// raised for, which could be the collection of a <see cref="Breadcrumb"/> Trail, a &lt;see
		/// cref="BreadcrumbItem"/&gt; Items collection, or a <see cref="BreadcrumbContextMenu"/> Items
		/// collection.</para></remarks>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList Trail {
			// The setter is public so a handler can replace the whole trail instead of editing the
			// list in place.
			get { return trail; }
			set { trail = value; }
		}
	}

}
