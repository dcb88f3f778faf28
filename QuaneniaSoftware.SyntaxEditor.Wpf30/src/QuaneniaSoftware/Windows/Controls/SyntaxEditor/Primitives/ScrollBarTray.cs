namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Represents the space where both a vertical and horizontal scroll bar meet. This scroll bar tray is necessary for the <see cref="ITextView"/> control to be able to center itself in an unutilized area of its margins.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ScrollBarTray : ContentControl {

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty;
		
		#region Static Constructor

		/// <summary>
		/// Initializes static members of the <see cref="ScrollBarTray"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ScrollBarTray() {
			OrientationProperty = DependencyProperty.Register(
				"Orientation",
				typeof(Orientation),
				typeof(ScrollBarTray),
				new FrameworkPropertyMetadata(
					Orientation.Horizontal
				)
			);

			Control.IsTabStopProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(typeof(ScrollBarTray)));
			UIElement.FocusableProperty.OverrideMetadata(typeof(ScrollBarTray), new FrameworkPropertyMetadata(false));
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating the dimension by which the child elements are stacked.
		/// </summary>
		/// <value>A value of type <see cref="Orientation"/> that indicates the dimension by which child elements are stacked. The default is <see cref="Orientation.Horizontal"/>.</value>
		public Orientation Orientation {
			get { return (Orientation)this.GetValue(OrientationProperty); }
			set { this.SetValue(OrientationProperty, value); }
		}

		#endregion
	}
}
