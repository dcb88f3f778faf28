using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	/// <summary>
	/// Represents a scroll bar splitter that can split a <see cref="EditorViewHost"/> and its <see cref="SyntaxEditor"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	public class ScrollBarSplitter : Control {
		
		// Dependency properties

		/// <summary>
		/// Identifies the ScrollBarSplitter.Orientation dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBarSplitter), new FrameworkPropertyMetadata(Orientation.Horizontal));

		/// <summary>
		/// Initializes the <see cref="ScrollBarSplitter"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ScrollBarSplitter() {
			IsTabStopProperty.OverrideMetadata(typeof(ScrollBarSplitter), new FrameworkPropertyMetadata(false));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarSplitter), new FrameworkPropertyMetadata(typeof(ScrollBarSplitter)));
			FocusableProperty.OverrideMetadata(typeof(ScrollBarSplitter), new FrameworkPropertyMetadata(false));
		}
		
		/// <summary>
		/// Called before the <see cref="UIElement.MouseLeftButtonDown"/> event occurs.
		/// </summary>
		/// <param name="e">An <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			if (e.Handled)
				return;

			EditorViewHost editorViewHost = (EditorViewHost)VisualTreeHelperExtended.GetAncestor(this, typeof(EditorViewHost));
			if (editorViewHost != null) {
				SyntaxEditor se = (SyntaxEditor)VisualTreeHelperExtended.GetAncestor(editorViewHost, typeof(SyntaxEditor));
				if (se != null) {
					if (this.Orientation == Orientation.Horizontal)
						se.HorizontalSplitPercentage = 0.0001;
					else se.VerticalSplitPercentage = 0.0001;
					editorViewHost.StartSplitterDrag(e, this.Orientation);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		/// <value>
		/// The orientation.  The default is <b>Horizontal</b>.
		/// </value>
		public Orientation Orientation {
			get { return (Orientation)this.GetValue(ScrollBarSplitter.OrientationProperty); }
			set { this.SetValue(ScrollBarSplitter.OrientationProperty, value); }
		}
	}

}
