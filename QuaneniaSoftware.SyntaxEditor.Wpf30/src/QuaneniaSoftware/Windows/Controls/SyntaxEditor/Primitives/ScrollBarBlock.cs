using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using QuaneniaSoftware.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives
{
	/// <summary>
	/// Represents a gray box used in the intersection of two <see cref="ScrollBar"/> controls.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ScrollBarBlock : ContentControl
	{
		/// <summary>
		/// Static constructor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ScrollBarBlock()
		{
			// Should not be focusable or a tab stop
			Control.IsTabStopProperty.OverrideMetadata(typeof(ScrollBarBlock), new FrameworkPropertyMetadata(false));

			// Maps this control to the default style key
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarBlock), new FrameworkPropertyMetadata(typeof(ScrollBarBlock)));
			
			// Not focusable by default
			UIElement.FocusableProperty.OverrideMetadata(typeof(ScrollBarBlock), new FrameworkPropertyMetadata(false));
		}
	}
}
