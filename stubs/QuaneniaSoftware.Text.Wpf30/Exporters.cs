// Stand-in for the vendor text model's exporter contracts (QuaneniaSoftware.Text.Exporters): exporters write ranges
// of a snapshot in a clipboard data format.
using System.Collections.Generic;

namespace QuaneniaSoftware.Text.Exporters {

	/// <summary>Writes ranges of a snapshot in one data format.</summary>
	public interface ITextExporter {
		string DataFormat { get; }
		LineTerminator LineTerminator { get; set; }
		string Export(ITextSnapshot snapshot, ICollection<TextRange> textRanges);
	}

	/// <summary>An exporter that writes HTML.</summary>
	public interface IHtmlTextExporter : ITextExporter {
		string Title { get; set; }
	}

	/// <summary>An exporter that writes RTF.</summary>
	public interface IRtfTextExporter : ITextExporter {
		string FontFamily { get; set; }
		double FontSizeInPoints { get; set; }
	}
}
