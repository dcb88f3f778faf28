namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents an area that displays a page number.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class PrinterPageNumberMargin : Control, IPrinterViewMargin {

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="PrinterPageNumberMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterPageNumberMargin() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterPageNumberMargin), new FrameworkPropertyMetadata(typeof(PrinterPageNumberMargin)));
		}

		#endregion
		
		#region IKeyedObject Interface
		
		/// <summary>
		/// Gets the unique key used to identity the object.
		/// </summary>
		string IKeyedObject.Key {
			get {
				return @"PrintPageNumber";
			}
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
			get { return PrinterViewMarginPlacement.Bottom; }
		}

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/> providing visual content for the margin.
		/// </summary>
		public FrameworkElement VisualElement {
			get { return this; }
		}

		#endregion
		
	}
	
}
