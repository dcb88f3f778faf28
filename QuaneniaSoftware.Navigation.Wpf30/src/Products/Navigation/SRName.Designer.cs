namespace QuaneniaSoftware.Products.Navigation {
	using System.Resources;

	/// <summary>
	/// The various string resources for the navigation controls.
	/// </summary>
	public enum SRName {

		/// <summary>
		/// [Default
		/// Value="Customize"; Translation=""]
		/// </summary>
		UINavigationBarCustomizeButtonToolTip,

		/// <summary>
		/// [Default
		/// Value="Add or Remove Buttons"; Translation=""]
		/// </summary>
		UINavigationBarCustomizeMenuItemAddRemoveButtonsText,

		/// <summary>
		/// [Default
		/// Value="Options"; Translation=""]
		/// </summary>
		UINavigationBarCustomizeMenuItemOptionsText,

		/// <summary>
		/// [Default
		/// Value="Show Fewer Buttons"; Translation=""]
		/// </summary>
		UINavigationBarCustomizeMenuItemShowFewerButtonsText,

		/// <summary>
		/// [Default
		/// Value="Show More Buttons"; Translation=""]
		/// </summary>
		UINavigationBarCustomizeMenuItemShowMoreButtonsText,

		/// <summary>
		/// [Default
		/// Value="&Cancel"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowCancelButtonText,

		/// <summary>
		/// [Default
		/// Value="Select Displayed Buttons:"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowDisplayButtonsLabelText,

		/// <summary>
		/// [Default
		/// Value="M&ove Down"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowMoveDownButtonText,

		/// <summary>
		/// [Default
		/// Value="&Move Up"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowMoveUpButtonText,

		/// <summary>
		/// [Default
		/// Value="&OK"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowOkButtonText,

		/// <summary>
		/// [Default
		/// Value="&Reset"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowResetButtonText,

		/// <summary>
		/// [Default
		/// Value="'{0}' Options"; Translation=""]
		/// </summary>
		UINavigationBarOptionsWindowTitle,

		/// <summary>
		/// [Default
		/// Value="Expand"; Translation=""]
		/// </summary>
		UINavigationBarToggleMinimizationButtonExpandToolTip,

		/// <summary>
		/// [Default
		/// Value="Minimize"; Translation=""]
		/// </summary>
		UINavigationBarToggleMinimizationButtonMinimizeToolTip,

		/// <summary>
		/// [Default
		/// Value="Expand"; Translation=""]
		/// </summary>
		UINavigationBarToggleMinimizedPopupButtonExpandToolTip,

		/// <summary>
		/// [Default
		/// Value="Reset View"; Translation=""]
		/// </summary>
		UIZoomContentControlResetViewButtonToolTip,

		/// <summary>
		/// [Default
		/// Value="Expand"; Translation=""]
		/// </summary>
		UIZoomContentControlToggleMinimizationButtonExpandToolTip,

		/// <summary>
		/// [Default
		/// Value="Minimize"; Translation=""]
		/// </summary>
		UIZoomContentControlToggleMinimizationButtonMinimizeToolTip,

		/// <summary>
		/// [Default
		/// Value="Zoom In"; Translation=""]
		/// </summary>
		UIZoomContentControlZoomInButtonToolTip,

		/// <summary>
		/// [Default
		/// Value="Zoom Out"; Translation=""]
		/// </summary>
		UIZoomContentControlZoomOutButtonToolTip,

		/// <summary>
		/// [Default
		/// Value="Zoom To Fit"; Translation=""]
		/// </summary>
		UIZoomContentControlZoomToFitButtonToolTip,

		/// <summary>
		/// [Default
		/// Value="You must press the left mouse button to use a mouse drag behavior."; Translation=""]
		/// </summary>
		ExZoomContentControlMouseButtonMustBePressed,

		/// <summary>
		/// [Default
		/// Value="Parameter 'value' must be greater than zero."; Translation=""]
		/// </summary>
		ExZoomDecoratorFactorOutOfRange,
	}
}
