namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a custom drawing margin used to display word wrap glyphs.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class EditorWordWrapGlyphMargin : TextWordWrapGlyphMarginBase, IEditorViewMargin {

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="EditorWordWrapGlyphMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorWordWrapGlyphMargin() {
			IsTabStopProperty.OverrideMetadata(typeof(EditorWordWrapGlyphMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorWordWrapGlyphMargin), new FrameworkPropertyMetadata(typeof(EditorWordWrapGlyphMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorWordWrapGlyphMargin), new FrameworkPropertyMetadata(false));
		}

		#endregion
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorWordWrapGlyphMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that will contain the margin when it is visible.</param>
		public EditorWordWrapGlyphMargin(IEditorView view)
			: base(view) {}

		#endregion

		#region IKeyedObject Interface

		/// <summary>
		/// Gets the unique key used to identity the object.
		/// </summary>
		string IKeyedObject.Key {
			get { return @"WordWrapGlyph"; }
		}

		#endregion

		#region IMargin Interface

		/// <summary>
		/// Gets a collection of <see cref="Ordering"/> objects that define how the margin is to be ordered with respect to other margins.
		/// </summary>
		/// <value>A <see cref="IEnumerable&lt;Ordering&gt;"/> instance.</value>
		public virtual IEnumerable<Ordering> Orderings {
			get { return null; }
		}

		#endregion

		#region IEditorViewMargin Interface

		/// <summary>
		/// Gets the placement where the margin will be placed.
		/// </summary>
		/// <value>The placement of the margin within the <see cref="SyntaxEditor"/> control.</value>
		public virtual EditorViewMarginPlacement Placement {
			get { return EditorViewMarginPlacement.ScrollableRight; }
		}

		#endregion

	}

}
