namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

	/// <summary>
	/// Represents a <see cref="PartGroup">PartGroup</see> implementation that provides for viewing a textual value.
	/// </summary>
	public class TextBlockPartGroup : PartGroup
	{
		/// <summary>
		/// Identifies the <see cref="Text">Text</see> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="Text">Text</see> property.</value>
		/// <remarks>This identifier is provided for those scenarios (such as animation and styling) where it is useful to have programmatic access to the property identifier.</remarks>
		public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(TextBlockPartGroup));

		/// <summary>
		/// Initializes type-specific static resources.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TextBlockPartGroup()
		{
			UIElement.FocusableProperty.OverrideMetadata(typeof(TextBlockPartGroup), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Coerces the <see cref="Parts.PartGroup.IsNullContentVisible">IsNullContentVisible</see> property value.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		protected override bool CoerceIsNullContentVisible(bool value)
		{
			// Coerce the IsNullContentVisible property to false
			return false;
		}

		/// <summary>
		/// Generates the default items for the group.
		/// </summary>
		/// <param name="defaultItems">The items added by the default generator.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems)
		{
			// Add text block
			base.GenerateDefaultItems(defaultItems);
			var textBlock = new TextBlock();
			textBlock.Margin = textBlock.Padding = new Thickness(0);
			textBlock.Background = Brushes.Transparent;
			textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
			defaultItems.Add(textBlock);
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get { return (string)this.GetValue(TextProperty); }
			set { this.SetValue(TextProperty, value); }
		}
	}
}
