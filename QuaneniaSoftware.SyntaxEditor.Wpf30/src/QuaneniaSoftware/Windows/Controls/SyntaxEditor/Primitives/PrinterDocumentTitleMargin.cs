namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents an area that displays a document title.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class PrinterDocumentTitleMargin : Control, IPrinterViewMargin {

		#region Static Fields

		/// <summary>
		/// Identifies the <see cref="DocumentTitle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DocumentTitleProperty = DependencyProperty.Register(@"DocumentTitle", typeof(String), typeof(PrinterDocumentTitleMargin), new FrameworkPropertyMetadata(
			null
		));

		#endregion
		
		#region Constructors

		/// <summary>
		/// Initializes the <see cref="PrinterDocumentTitleMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterDocumentTitleMargin() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterDocumentTitleMargin), new FrameworkPropertyMetadata(typeof(PrinterDocumentTitleMargin)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterDocumentTitleMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IPrinterView"/> instance that will contain the margin when it is visible.</param>
		public PrinterDocumentTitleMargin(IPrinterView view) {
			
			if (view == null)
				throw new ArgumentNullException(@"view");

			if (view.SyntaxEditor.PrintSettings != null)
				this.DocumentTitle = view.SyntaxEditor.PrintSettings.DocumentTitle;
		}

		#endregion

		#region IKeyedObject Interface
		
		/// <summary>
		/// Gets the unique key used to identity the object.
		/// </summary>
		string IKeyedObject.Key {
			get {
				return @"PrintDocumentTitle";
			}
		}

		#endregion

		#region DocumentTitle Property

		/// <summary>
		/// Gets or sets the document title.
		/// </summary>
		/// <value>A <see cref="String"/> instance.</value>
		public String DocumentTitle {
			get { return (String)this.GetValue(DocumentTitleProperty); }
			set { this.SetValue(DocumentTitleProperty, value); }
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
			get { return PrinterViewMarginPlacement.Top; }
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
