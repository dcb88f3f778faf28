/*
 * Base for text exporters: it holds the line terminator used for output and leaves the data format
 * name and the export of ranges from a snapshot to subclasses.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Exporters;
using System.Collections.Generic;

internal abstract class TextExporterBase : ITextExporter
  {
    private LineTerminator lineTerminator;

    /// <summary>
    /// Output starts with Newline until a caller assigns another terminator.
    /// </summary>
    protected TextExporterBase() => this.LineTerminator = LineTerminator.Newline;

    public LineTerminator LineTerminator
    {
      get => this.lineTerminator;
      set => this.lineTerminator = value;
    }

    public abstract string DataFormat { get; }

    public abstract string Export(ITextSnapshot snapshot, ICollection<TextRange> textRanges);
  }
