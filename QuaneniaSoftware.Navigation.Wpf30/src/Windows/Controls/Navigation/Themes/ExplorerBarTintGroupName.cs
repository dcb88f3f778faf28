namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes {

	/// <summary>
	/// Provides tint names for the <see cref="ExplorerBar"/> control.
	/// </summary>
	public enum ExplorerBarTintGroupName {

		/// <summary>
		/// The tint group for the <see cref="Expander"/>.
		/// </summary>
		Expander,
		
		/// <summary>
		/// The tint group for the expander header in non-hover and non-pressed states.
		/// </summary>
		ExpanderHeader,
		
		/// <summary>
		/// The tint group for the expander header in hover and pressed states.
		/// </summary>	
		ExpanderHeaderState
	}
}
