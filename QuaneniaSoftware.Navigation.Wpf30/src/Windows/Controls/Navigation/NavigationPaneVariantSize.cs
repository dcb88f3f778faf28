namespace QuaneniaSoftware.Windows.Controls.Navigation {
	using System.Windows;

	/// <summary>
	/// Provides values for <see cref="NavigationPane.VariantSize"/>.
	/// </summary>
	public enum NavigationPaneVariantSize {

		/// <summary>
		/// The <see cref="NavigationPane"/> is collapsed.
		/// </summary>
		Collapsed,

		/// <summary>
		/// The <see cref="NavigationPane"/> is visible and has a small size.
		/// </summary>
		Small,

		/// <summary>
		/// The <see cref="NavigationPane"/> is visible and has a medium size.
		/// </summary>
		Medium,

		/// <summary>
		/// The <see cref="NavigationPane"/> is visible and has a large size.
		/// </summary>
		Large
	}
}
