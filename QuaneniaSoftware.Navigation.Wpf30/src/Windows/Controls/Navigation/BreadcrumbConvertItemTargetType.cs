namespace QuaneniaSoftware.Windows.Controls.Navigation {
	/// <summary>
	/// Provides the target types used when converting breadcrumb items.
	/// </summary>
	public enum BreadcrumbConvertItemTargetType {

		/// <summary>
		/// Targets a path.
		/// </summary>
		Path,

		/// <summary>
		/// Targets a trail.
		/// </summary>
		Trail,

		/// <summary>
		/// Targets a path (the name the product's parts use).
		/// </summary>
		String = Path,

		/// <summary>
		/// Targets a trail (the name the product's parts use).
		/// </summary>
		TreeNode = Trail
	}
}
