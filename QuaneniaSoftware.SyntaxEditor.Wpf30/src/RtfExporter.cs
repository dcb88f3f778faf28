/*
 * Turns a text snapshot into an RTF string, taking colors and bold, italic and underline from
 * classification tags when the document holds a token tagger. Export walks each requested range
 * and writes the untagged gaps and the tagged spans through EscapeBuffer. Before each piece it
 * calls GetCleanCascadingStyle, which closes the previous style's control words and opens the new
 * ones. One colors list is shared by all ranges and grows as new foreground colors appear. It is
 * written out as the color table only after the body is built, so every \cf index matches its
 * entry.
 */
using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Exporters;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using QuaneniaSoftware.Text.Tagging;
using System.Windows.Media;

internal class RtfExporter : TextExporterBase, IRtfTextExporter
{

	private string fontFamily;
	private double fontSizeInPoints;


	private static void EscapeBuffer(StringBuilder str, string buffer) {

		char sourceChar;
		int index = 0;
		string typedBuffer = buffer;
		int len = typedBuffer.Length;

		while (index < len) {
			sourceChar = typedBuffer[index];
			switch (sourceChar) {
				case '\\':
					str.Append(@"\\");
					break;
				case '{':
					str.Append(@"\{");
					break;
				case '}':
					str.Append(@"\}");
					break;
				case '\n':
					str.Append(@"\line ");
					break;
				case '\r':
					break;
				default:
					if (sourceChar > 255) {
						str.Append(@"\u");
						str.Append(Convert.ToInt32(sourceChar).ToString(CultureInfo.InvariantCulture));
						str.Append("?");
					}
					else
						str.Append(sourceChar);
					break;
			}
			index++;
		}
	}

	/// <summary>
	/// Returns the style resolved for tag, and the caller passes it back as prevCascadingStyle on
	/// the next call. A null tag resolves to a null style, which only closes the previous style;
	/// gaps and range ends reset formatting this way. When the same style instance is returned,
	/// nothing is written.
	/// </summary>
	private static IHighlightingStyle GetCleanCascadingStyle(StringBuilder rtfBuilder, IHighlightingStyle prevCascadingStyle, IClassificationTag tag, List<Color> colors) {
		IClassificationType classificationType = (tag != null ? tag.ClassificationType : null);
		var cascadingStyle = (classificationType != null ? AmbientHighlightingStyleRegistry.ResolveStyle(tag, classificationType) : null);

		if (prevCascadingStyle == cascadingStyle)
			return cascadingStyle;

		// Turns off only what the previous style turned on, then returns the color to \cf1, the
		// black entry.
		if ((prevCascadingStyle != null) && (!prevCascadingStyle.HasDefaultFormatting)) {
			if (prevCascadingStyle.Bold == true)
				rtfBuilder.Append(@"\b0");
			if (prevCascadingStyle.Italic == true)
				rtfBuilder.Append(@"\i0");
			if ((prevCascadingStyle.UnderlineStyle != HighlightingStyleLineStyle.Default) && (prevCascadingStyle.UnderlineStyle != HighlightingStyleLineStyle.None))
				rtfBuilder.Append(@"\ul0");
			rtfBuilder.Append(@"\cf1");
			rtfBuilder.Append(" ");
		}

		if ((cascadingStyle == null) || (cascadingStyle.HasDefaultFormatting))
			return cascadingStyle;

		SolidColorBrush cascadingStyleForegroundBrush = cascadingStyle.Foreground as SolidColorBrush;

		// A brush that is not a SolidColorBrush, or a fully transparent color, falls back to
		// black.
		Color cascadingStyleColor = Colors.Black;
		if (cascadingStyleForegroundBrush != null) {
			Color foregroundColor = cascadingStyleForegroundBrush.Color;
			if (foregroundColor.A > 0)
				cascadingStyleColor = foregroundColor;
		}

		// The color table starts with an empty default entry, so list position 0 is RTF index 1. A
		// missing color gives IndexOf -1, so colorIndex is 0 and the color is appended. For
		// example, with [Black] a new blue becomes \cf2.
		int colorIndex = colors.IndexOf(cascadingStyleColor) + 1;
		if (colorIndex < 1) {
			colors.Add(cascadingStyleColor);
			colorIndex = colors.Count;
		}
		//reference RTF colors based on one-based index
		rtfBuilder.Append(@"\cf" + colorIndex);
		
		if (cascadingStyle.Bold == true)
			rtfBuilder.Append(@"\b");
		if (cascadingStyle.Italic == true)
			rtfBuilder.Append(@"\i");
		if ((cascadingStyle.UnderlineStyle != HighlightingStyleLineStyle.Default) && (cascadingStyle.UnderlineStyle != HighlightingStyleLineStyle.None))
			rtfBuilder.Append(@"\ul");
		// The space ends the control word so that the following text is not read as part of it.
		rtfBuilder.Append(" ");

		return cascadingStyle;
	}

	/// <summary>
	/// Gets a .NET data format string
	/// </summary>
	public override string DataFormat
	{
		get { return System.Windows.DataFormats.Rtf; }
	}

	/// <summary>
	/// Exports the specified <see cref="QuaneniaSoftware.Text.ITextSnapshot"/> instance and returns a string representation of it.
	/// </summary>
	/// <param name="snapshot">The <see cref="QuaneniaSoftware.Text.ITextSnapshot"/> instance to export.</param>
	/// <param name="textRanges">An <see cref="ICollection{TextRange}"/> containing the ranges of text to export.</param>
	/// <returns>A string representation of the <i>snapshot</i>.</returns>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public override string Export(ITextSnapshot snapshot, ICollection<TextRange> textRanges) {
		if (snapshot == null)
			throw new ArgumentNullException("snapshot");
		if (textRanges == null)
			throw new ArgumentNullException("textRanges");
		
		// An empty collection yields null rather than an empty RTF document.
		if (textRanges.Count == 0)
			return null;

		var rtfBuilder = new StringBuilder();

		// Black is placed first so that \cf1, used in style resets and in the header, always means
		// black.
		var colors = new List<Color>() {
			Colors.Black
		};

		var codeDocument = snapshot.Document as ICodeDocument;
		var tagger = default(ITagger<ITokenTag>);
		if (codeDocument != null)
			codeDocument.Properties.TryGetValue(typeof(ITagger<ITokenTag>), out tagger);
		// When the tagger is missing or does not supply classification tags, each range is written
		// as plain escaped text.
		var classifier = tagger as ITagger<IClassificationTag>;
		
		foreach (TextRange textRange in textRanges) {
			TextRange normalizedTextRange = textRange.NormalizedTextRange;

			// Ranges after the first are separated by an escaped newline, that is, a \line word.
			if (rtfBuilder.Length > 0)
				EscapeBuffer(rtfBuilder, Environment.NewLine);

			IEnumerable<TagSnapshotRange<IClassificationTag>> tags = null;
			if (classifier != null)
				tags = classifier.GetTags(new NormalizedTextSnapshotRangeCollection(new[] { new TextSnapshotRange(snapshot, normalizedTextRange) }), null);

			if (tags == null)
				EscapeBuffer(rtfBuilder, snapshot.GetSubstring(normalizedTextRange, LineTerminator.None));
			else {
				int currOffset = normalizedTextRange.StartOffset;
				IHighlightingStyle prevCascadingStyle = null;
				foreach (var tag in tags) {
					// Tags lying wholly outside the range are skipped. A tag that overlaps either
					// edge is clipped, because currOffset begins at the range start and the end is
					// limited with Math.Min.
					if (tag.SnapshotRange.EndOffset <= normalizedTextRange.StartOffset)
						continue;
					if (tag.SnapshotRange.StartOffset >= normalizedTextRange.EndOffset)
						continue;

					// Text before the tag gets no style, so the open style is closed before it is
					// written.
					if (currOffset < tag.SnapshotRange.StartOffset) {
						prevCascadingStyle = GetCleanCascadingStyle(rtfBuilder, prevCascadingStyle, null, colors);
						EscapeBuffer(rtfBuilder, snapshot.GetSubstring(new TextRange(currOffset, tag.SnapshotRange.StartOffset), LineTerminator.None));
						currOffset = tag.SnapshotRange.StartOffset;
					}

					prevCascadingStyle = GetCleanCascadingStyle(rtfBuilder, prevCascadingStyle, tag.Tag, colors);
					EscapeBuffer(rtfBuilder, snapshot.GetSubstring(new TextRange(currOffset, Math.Min(tag.SnapshotRange.EndOffset, normalizedTextRange.EndOffset)), LineTerminator.None));
					currOffset = tag.SnapshotRange.EndOffset;
				}

				// Closes any style still open so the next range starts unformatted.
				prevCascadingStyle = GetCleanCascadingStyle(rtfBuilder, prevCascadingStyle, null, colors);
				if (currOffset < normalizedTextRange.LastOffset)
					EscapeBuffer(rtfBuilder, snapshot.GetSubstring(new TextRange(currOffset, normalizedTextRange.LastOffset), LineTerminator.None));
			}
		}

		var stringBuilder = new StringBuilder();
		stringBuilder.Append(@"{\colortbl;");
		foreach (Color color in colors)
			stringBuilder.AppendFormat(@"\red{0}\green{1}\blue{2};", color.R, color.G, color.B);
		stringBuilder.Append(@"}");

		// Assembles {\rtf1\ansi, the font table, the color table, the view and size words, the
		// body and a closing \par. \fs counts half-points, so 11 points gives \fs22. The size
		// words are left out when FontSizeInPoints is 0.1 or less.
		string result2 = String.Format(CultureInfo.InvariantCulture, @"{{\rtf1{0}{1}{2}{3} {4}{5}}}",
			@"\ansi",
			(this.FontFamily == null ? String.Empty : @"{\fonttbl{\f0\fnil " + this.FontFamily + ";}}"),
			stringBuilder,
			(this.FontSizeInPoints > 0.1 ? @"\viewkind4\uc1\pard\cf1\f0\fs" + (Math.Round(this.FontSizeInPoints) * 2) : String.Empty),
			rtfBuilder,
			@"\par");
		// With CarriageReturn the string is returned as built. With CarriageReturnLineFeed any \n
		// left in the string becomes \par, and with any other terminator it becomes \line.
		LineTerminator terminator = LineTerminator;
		if (terminator == LineTerminator.CarriageReturn)
			return result2;
		if (terminator != LineTerminator.CarriageReturnLineFeed)
			return result2.Replace("\n", @"\line ");
		return result2.Replace("\n", @"\par ");
	}

	/// <summary>
	/// Gets or sets the name of the font family written to the font table.
	/// </summary>
	public string FontFamily {
		get { return fontFamily; }
		set { fontFamily = value; }
	}

	/// <summary>
	/// Gets or sets the font size, in points.
	/// </summary>
	public double FontSizeInPoints {
		get { return fontSizeInPoints; }
		set { fontSizeInPoints = value; }
	}
}
