namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a custom drawing margin used to print line numbers.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class PrinterLineNumberMargin : TextLineNumberMarginBase, IPrinterViewMargin {

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="PrinterLineNumberMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterLineNumberMargin() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterLineNumberMargin), new FrameworkPropertyMetadata(typeof(PrinterLineNumberMargin)));
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterLineNumberMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IPrinterView"/> instance that will contain the margin when it is visible.</param>
		public PrinterLineNumberMargin(IPrinterView view)
			: base(view) {}
		
		#endregion

		#region IKeyedObject Interface

		/// <summary>
		/// Gets the unique key used to identity the object.
		/// </summary>
		string IKeyedObject.Key {
			get { return @"LineNumber"; }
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
			get { return PrinterViewMarginPlacement.Left; }
		}

		#endregion

	}

}
