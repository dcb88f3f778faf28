using System.Windows;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Printing;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Represents an <see cref="ITextViewLine"/> within an <see cref="IPrinterView"/>.
	/// </summary>
	internal class PrinterViewLine : TextViewLine, IPrinterViewLine {

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterViewLine"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> that owns the line.</param>
		/// <param name="layout">The <see cref="TextViewLineLayout"/> for the line.</param>
		public PrinterViewLine(IPrinterView view, TextViewLineLayout layout) : base(view, layout) {}

		/// <summary>
		/// Gets the <see cref="IPrinterView"/> that owns the line.
		/// </summary>
		/// <value>The <see cref="IPrinterView"/> that owns the line.</value>
		public IPrinterView View {
			get { return this.ViewCore as IPrinterView; }
		}

		/// <summary>
		/// Gets a value corresponding to the <see cref="ITextViewLine"/> visibility.
		/// </summary>
		/// <value>one of the <see cref="TextViewLineVisibility"/> values.</value>
		public override TextViewLineVisibility Visibility {
			get { return TextViewLineVisibility.FullyVisible; }
		}
	}
}
