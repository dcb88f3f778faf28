namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	
	/// <summary>
	/// Represents an object that exposes breadcrumb properties that are common to
	/// 	both <see cref="HyperlinkButtonTrail"/> and <see cref="Breadcrumb"/> controls.
	/// </summary>
	/// <remarks>You never call methods on an <see cref="IBreadcrumbCommon"/> directly.  It is primarily used by <see cref="BreadcrumbConverter"/> when translating an ordered list of <see cref="BreadcrumbItem"/> objects into a path or trail.</remarks>
	public interface IBreadcrumbCommon {
	
		/// <summary>
		/// Gets or sets the style used by the items, when in minimized mode.
		/// </summary>
		/// <value>The style used by the items, when in minimized mode.</value>
		Style ItemContainerStyle { get; set; }
		
		/// <summary>
		/// Gets or sets custom style-selection logic for a style that can be chosen on a per-item basis, when in minimized mode.
		/// </summary>
		/// <value>Custom style-selection logic for a style that can be chosen on a per-item basis, when in minimized mode.</value>
		StyleSelector ItemContainerStyleSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the item template used to display the items, when in minimized mode.
		/// </summary>
		/// <value>The item template used to display the items, when in minimized mode.</value>
		DataTemplate ItemMinimizedTemplate { get; set; }
		
		/// <summary>
		/// Gets or sets custom template-selection logic for a template that can be chosen on a per-item basis, when in minimized mode.
		/// </summary>
		/// <value>Custom template-selection logic for a template that can be chosen on a per-item basis, when in minimized mode.</value>
		DataTemplateSelector ItemMinimizedTemplateSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the item template used to display the items.
		/// </summary>
		/// <value>The item template used to display the items.</value>
		DataTemplate ItemTemplate { get; set; }
		
		/// <summary>
		/// Gets or sets custom template-selection logic for a template that can be chosen on a per-item basis.
		/// </summary>
		/// <value>Custom template-selection logic for a template that can be chosen on a per-item basis.</value>
		DataTemplateSelector ItemTemplateSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the horizontal offset value between the target item and the menu.
		/// </summary>
		/// <value>The horizontal offset value between the target item and the menu.</value>
		double MenuHorizontalOffset { get; set; }
		
		/// <summary>
		/// Gets or sets the style for a corresponding <see cref="MenuItem"/> when the item is selected in an expanded menu.
		/// </summary>
		/// <value>The style for a corresponding <see cref="MenuItem"/>.</value>
		/// <remarks>This affects the <see cref="MenuItem"/> only when it is selected in an expanded menu.</remarks>
		Style MenuItemContainerExpandedStyle { get; set; }
		
		/// <summary>
		/// Gets or sets custom style-selection logic for a style for the corresponding <see cref="MenuItem"/>, when the item is selected in an expanded menu.
		/// </summary>
		/// <value>Custom style-selection logic for a style for the corresponding <see cref="MenuItem"/>.</value>
		/// <remarks>This affects the <see cref="MenuItem"/> only when it is selected in an expanded menu.</remarks>
		StyleSelector MenuItemContainerExpandedStyleSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the style for a corresponding <see cref="MenuItem"/>.
		/// </summary>
		/// <value>The style for a corresponding <see cref="MenuItem"/>.</value>
		Style MenuItemContainerStyle { get; set; }
		
		/// <summary>
		/// Gets or sets custom style-selection logic for a style for the corresponding <see cref="MenuItem"/>.
		/// </summary>
		/// <value>Custom style-selection logic for a style for the corresponding <see cref="MenuItem"/>.</value>
		StyleSelector MenuItemContainerStyleSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the item template used to create the header content of the corresponding <see cref="MenuItem"/>, when the item is selected in an expanded menu.
		/// </summary>
		/// <value>The item template for the corresponding <see cref="MenuItem"/>.</value>
		/// <remarks>This affects the <see cref="MenuItem"/> only when it is selected in an expanded menu.</remarks>
		DataTemplate MenuItemExpandedTemplate { get; set; }
		
		/// <summary>
		/// Gets or sets custom template-selection logic for a template that can be chosen on a per-item basis, when the item is selected in an expanded menu.
		/// </summary>
		/// <value>Custom template-selection logic for a template that can be chosen on a per-item basis.</value>
		/// <remarks>This affects the <see cref="MenuItem"/> only when it is selected in an expanded menu.</remarks>
		DataTemplateSelector MenuItemExpandedTemplateSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the item template used to create the header content of the corresponding <see cref="MenuItem"/>.
		/// </summary>
		/// <value>The item template for the corresponding <see cref="MenuItem"/>.</value>
		DataTemplate MenuItemTemplate { get; set; }
		
		/// <summary>
		/// Gets or sets custom template-selection logic for a template that can be chosen on a per-item basis, when the item is selected in an expanded menu.
		/// </summary>
		/// <value>Custom template-selection logic for a template that can be chosen on a per-item basis.</value>
		DataTemplateSelector MenuItemTemplateSelector { get; set; }
		
		/// <summary>
		/// Gets or sets the vertical offset value between the target item and the menu.
		/// </summary>
		/// <value>The vertical offset value between the target item and the menu.</value>
		double MenuVerticalOffset { get; set; }
	}
}
