namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes {

	/// <summary>
	/// Provides tint names for the <see cref="NavigationBar"/> control.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public enum NavigationBarTintGroupName {

		/// <summary>
		/// The tint group for the expander header in non-hover and non-pressed states.
		/// </summary>
		ExpanderHeader,
		
		/// <summary>
		/// The tint group for the <see cref="NavigationBar"/> header.
		/// </summary>
		Header,
		
		/// <summary>
		/// The tint group for the <see cref="NavigationBar"/> header buttons in hover and pressed states.
		/// </summary>
		HeaderButtonState,
		
		/// <summary>
		/// The tint group for the <see cref="NavigationBar"/> pane.
		/// </summary>
		Pane,
		
		/// <summary>
		/// The tint group for the <see cref="NavigationBar"/> panes in hover and pressed states.
		/// </summary>
		PaneState,
		
		/// <summary>
		/// The tint group for the <see cref="NavigationBar"/> splitter.
		/// </summary>
		Splitter
	}
}
