using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Represents a control that shows a preview of a <see cref="Brush"/>.
	/// </summary>
	[DesignTimeVisible(false)] 
	public class BrushPreviewControl : Control {

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static BrushPreviewControl() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushPreviewControl), new FrameworkPropertyMetadata(typeof(BrushPreviewControl)));
			FocusableProperty.OverrideMetadata(typeof(BrushPreviewControl), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BrushPreviewControl"/> class.
		/// </summary>
		public BrushPreviewControl()
			: base() {
		}
	}
}
