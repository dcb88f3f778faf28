namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a custom drawing margin used to print word wrap glyphs.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class PrinterWordWrapGlyphMargin : TextWordWrapGlyphMarginBase, IPrinterViewMargin {

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterWordWrapGlyphMargin() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterWordWrapGlyphMargin), new FrameworkPropertyMetadata(typeof(PrinterWordWrapGlyphMargin)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterWordWrapGlyphMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IPrinterView"/> instance that will contain the margin when it is visible.</param>
		public PrinterWordWrapGlyphMargin(IPrinterView view)
			: base(view) {}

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

		#region IPrinterViewMargin Interface

		/// <summary>
		/// Gets the placement where the margin will be placed.
		/// </summary>
		/// <value>The placement of the margin within the <see cref="SyntaxEditor"/> control.</value>
		public virtual PrinterViewMarginPlacement Placement {
			get { return PrinterViewMarginPlacement.Right; }
		}

		#endregion

	}

}
