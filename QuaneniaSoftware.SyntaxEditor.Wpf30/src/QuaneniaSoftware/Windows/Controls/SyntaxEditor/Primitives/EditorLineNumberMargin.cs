namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Input;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a margin that displays line numbers.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class EditorLineNumberMargin : TextLineNumberMarginBase, IEditorViewMargin {
		
		#region Constructors
		
		/// <summary>
		/// Initializes the <see cref="EditorLineNumberMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorLineNumberMargin() {
			IsTabStopProperty.OverrideMetadata(typeof(EditorLineNumberMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorLineNumberMargin), new FrameworkPropertyMetadata(typeof(EditorLineNumberMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorLineNumberMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorLineNumberMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that will contain the margin when it is visible.</param>
		public EditorLineNumberMargin(IEditorView view)
			: base(view) {
				this.Cursor = SyntaxEditor.ReversedTextCursor;
		}

		#endregion

		#region IKeyedObject Interface

		/// <summary>
		/// Gets the unique key used to identity the object.
		/// </summary>
		string IKeyedObject.Key {
			get { return @"LineNumber"; }
		}
			
		#endregion
		
		#region Method Overrides

		/// <summary>
		/// Handles the <see cref="UIElement.MouseLeftButtonDown"/> event.
		/// </summary>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing event data.</param>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			
			// If the event was not handled...
			if (!e.Handled) {

				// If the content view is available, handle this event for content selection
				IEditorView innerView = this.View as IEditorView;
				if (innerView != null)
					innerView.StartMouseSelection(e);
			}
		}

		#endregion

		#region IMargin Interface

		/// <summary>
		/// Gets a collection of <see cref="Ordering"/> objects that define how the margin is to be ordered with respect to other margins.
		/// </summary>
		/// <value>A <see cref="IEnumerable&lt;Ordering&gt;"/> instance.</value>
		public virtual IEnumerable<Ordering> Orderings {
			get {
				return new Ordering[] {
					new Ordering(@"LineNumber", OrderPlacement.Before),
					new Ordering(@"LineNumber", OrderPlacement.Before)
				};
			}
		}

		#endregion
		
		#region IEditorViewMargin Interface

		/// <summary>
		/// Gets the placement where the margin will be placed.
		/// </summary>
		/// <value>The placement of the margin within the <see cref="SyntaxEditor"/> control.</value>
		public virtual EditorViewMarginPlacement Placement {
			get { return EditorViewMarginPlacement.ScrollableLeft; }
		}

		#endregion

	}

}
