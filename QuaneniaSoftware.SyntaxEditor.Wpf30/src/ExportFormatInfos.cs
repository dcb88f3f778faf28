using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

internal class HtmlExporter : FullHtmlExporter
{
	
	/// <summary>
	/// Gets a .NET data format string.
	/// </summary>
	public override string DataFormat {
		get { return System.Windows.DataFormats.Html; }
	}
	
	/// <summary>
	/// Exports the specified <see cref="QuaneniaSoftware.Text.ITextSnapshot"/> instance and returns a string representation.
	/// </summary>
	/// <param name="snapshot">The <see cref="QuaneniaSoftware.Text.ITextSnapshot"/> instance to export.</param>
	/// <param name="textRanges">An <see cref="ICollection{TextRange}"/> containing the ranges of text to export; specify null to export the entire snapshot.</param>
	/// <returns>A string representation of the <i>snapshot</i>.</returns>
	public override string Export(QuaneniaSoftware.Text.ITextSnapshot snapshot, ICollection<QuaneniaSoftware.Text.TextRange> textRanges) {
		string headerTemplate = "Version:0.9\r\nStartHTML:<{0}>-----\r\nEndHTML:<{1}>-----\r\nStartFragment:<{2}>-----\r\nEndFragment:<{3}>-----\r\n";
		string startFragment = "\r\n<!--StartFragment-->";
		string bodyStart = "<html>\r\n<body>" + startFragment + "\r\n";
		string endFragment = "\r\n<!--EndFragment-->\r\n</body>\r\n</html>";
		string htmlContent = String.Format(System.Globalization.CultureInfo.InvariantCulture, "<table style='border-width:1px; border-style:solid; border-color:#ebejf0'><tr><td><pre>{0}</pre></td></tr></table>", base.Export(snapshot, textRanges));
		
		var str = new StringBuilder();
		str.Append(headerTemplate);
		int htmlContentStartOffset = str.Length;
		str.Append(bodyStart);
		int fragmentStartOffset = str.Length;
		str.Append(htmlContent);
		int fragmentEndOffset = str.Length;
		str.Append(endFragment);
		int htmlContentEndOffset = str.Length;
		str.Replace("<{0}>-----", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0000000000}", htmlContentStartOffset));
		str.Replace("<{1}>-----", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0000000000}", htmlContentEndOffset));
		str.Replace("<{2}>-----", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0000000000}", fragmentStartOffset));
		str.Replace("<{3}>-----", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0000000000}", fragmentEndOffset));
		return str.ToString();
	}
}

internal class PlainTextExporter : HtmlExporterBase
{
	
	/// <summary>
	/// Gets a .NET data format string.
	/// </summary>
	public override string DataFormat {
		get { return System.Windows.DataFormats.Text; }
	}
	
	/// <summary>
	/// Gets a value indicating whether to wrap the exported content in a body.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the exported content should be wrapped in a body; otherwise, <c>false</c>.
	/// </returns>
	protected override bool ShouldWrapBody {
		get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether to emit a header.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a header should be emitted; otherwise, <c>false</c>.
	/// </returns>
	protected override bool ShouldEmitHeader {
		get { return true; }
	}
}
