namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Represents a <see cref="T:System.Windows.Controls.Primitives.ToggleButton"/> whose template includes a drop-down arrow as part of the visual button.
	/// </summary>
	[DesignTimeVisible(false)]
	public class DropDownButton : System.Windows.Controls.Primitives.ToggleButton {

		/// <summary>
		/// Identifies the <see cref="IsTransparencyModeEnabled"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsTransparencyModeEnabledProperty =
			DependencyProperty.Register("IsTransparencyModeEnabled", typeof(bool), typeof(DropDownButton), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Initializes the <see cref="DropDownButton"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DropDownButton() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
		}

		/// <summary>
		/// Gets or sets whether the internal drop-down arrow is set to transparency mode.
		/// </summary>
		/// <value><see langword="true"/> if the internal drop-down is set to transparency mode; otherwise, <see langword="false"/>.</value>
		public bool IsTransparencyModeEnabled {
			get { return (bool)this.GetValue(IsTransparencyModeEnabledProperty); }
			set { this.SetValue(IsTransparencyModeEnabledProperty, value); }
		}
	}
}
