/*
 * Converts ranges of a text snapshot into HTML, wrapping each run of classified text in a span
 * styled from the highlighting style resolved for its classification tag. Export walks each
 * normalized range, gets classification tags from a tagger stored in the document's properties,
 * and calls FormatClassification for every gap and tag, so a span is closed and another opened
 * only when the resolved style changes. Styling is written either inline or as class names
 * recorded in a dictionary that later feeds a style block. The two subclasses only set a data
 * format name and the two flags.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Exporters;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

/// <summary>
/// Abstract base for the HTML exporters; subclasses supply the two flags, and Title is optional.
/// </summary>
internal abstract class HtmlExporterBase : TextExporterBase, IHtmlTextExporter {

    private string title;
    /// <summary>
    /// When false, Export wraps the output in html, head, body and pre elements; when true, the
    /// markup is returned as a bare fragment.
    /// </summary>
    protected abstract bool ShouldWrapBody { get; }

    /// <summary>
    /// When true, spans get class attributes collected into a dictionary, and a style block is
    /// emitted in the head if the output is wrapped; when false, each span carries an inline style.
    /// </summary>
    protected abstract bool ShouldEmitHeader { get; }


    /// <summary>
    /// Writes bare CSS declarations for one style, with no braces or attribute around them, so the
    /// same text serves inline style attributes and style-block rule bodies. Only SolidColorBrush
    /// values produce a color; any other brush type, or null, writes nothing.
    /// </summary>
    private static void AppendInlineCssFormatting(StringBuilder codeBuilder, IHighlightingStyle highlightingStyle) {
        System.Windows.Media.SolidColorBrush foregroundBrush = highlightingStyle.Foreground as System.Windows.Media.SolidColorBrush;
        System.Windows.Media.SolidColorBrush backgroundBrush = highlightingStyle.Background as System.Windows.Media.SolidColorBrush;
        bool? isBolded = highlightingStyle.Bold;
        bool? isItalicized = highlightingStyle.Italic;

        // Write out background
        if (backgroundBrush != null) {
            System.Windows.Media.Color color = backgroundBrush.Color;

            // Fully transparent colors are skipped, and alpha is dropped from the hex value; for
            // example, R=255, G=0, B=16 gives #ff0010.
            if (color.A > 0) {
                codeBuilder.AppendFormat("background-color:#{0:x2}{1:x2}{2:x2};", color.R, color.G, color.B);
            }
        }

        // Write out foreground
        if (foregroundBrush != null) {
            System.Windows.Media.Color color = foregroundBrush.Color;

            if (color.A > 0) {
                codeBuilder.AppendFormat("color:#{0:x2}{1:x2}{2:x2};", color.R, color.G, color.B);
            }
        }

        // A null Bold or Italic counts as false, so only an explicit true adds the declaration.
        if (isBolded.GetValueOrDefault()) {
            codeBuilder.Append("font-weight:bold;");
        }

        if (isItalicized.GetValueOrDefault()) {
            codeBuilder.Append("font-style:italic;");
        }

        // An underline other than Default or None returns here, so underline takes precedence and
        // strikethrough is never written with it.
        if (highlightingStyle.UnderlineStyle != HighlightingStyleLineStyle.Default) {
            if (highlightingStyle.UnderlineStyle != HighlightingStyleLineStyle.None) {
                codeBuilder.Append("text-decoration:underline;");
                return;
            }
        }

        // Default leaves strikethrough unspecified, and None writes nothing.
        if (highlightingStyle.StrikethroughStyle != HighlightingStyleLineStyle.Default) {
            if (highlightingStyle.StrikethroughStyle == HighlightingStyleLineStyle.None) {
                return;
            }
            else {
                codeBuilder.Append("text-decoration:line-through;");
            }
        }
    }

    /// <summary>
    /// Every text run is HTML-encoded before it reaches the builder.
    /// </summary>
    private static void AppendText(StringBuilder codeBuilder, string text) { 
        codeBuilder.Append(HtmlContentProvider.EncodeHtml(text, false));
    }

    /// <summary>
    /// Moves the span state from the previous style to the one resolved for classificationTag and
    /// returns the style that is now open; the caller must pass it back on the next call. A null
    /// tag resolves to a null style, so a call with null closes any open span. Styles are compared
    /// by reference, and a style whose HasDefaultFormatting is true never gets a span.
    /// </summary>
    private static IHighlightingStyle FormatClassification(StringBuilder codeBuilder, IHighlightingStyle prevHighlightingStyle, IClassificationTag  classificationTag, Dictionary<IHighlightingStyle, string[]> classFormattingCollection)
    {
        IClassificationType classification;
        IHighlightingStyle highlightingStyle;
        string classEntry = null;

        if (classificationTag == null) {
            classification = null;
        }
        else {
            classification = classificationTag.ClassificationType;
        }

        // Resolve the highlighting style
        if (classification == null) {
            highlightingStyle = null;
        }
        else {
            highlightingStyle = AmbientHighlightingStyleRegistry.ResolveStyle(classificationTag, classification);
        }

        if (highlightingStyle != prevHighlightingStyle) {

            // A span is opened only for a non-null style without default formatting, so only such
            // a style is closed.
            if ((prevHighlightingStyle != null) && (!(prevHighlightingStyle.HasDefaultFormatting))) {
                // Unwrap previous highlighting style
                codeBuilder.Append("</span>");
            }

            if ((highlightingStyle == null) || (highlightingStyle.HasDefaultFormatting))
                return highlightingStyle;

            // A null dictionary selects inline styling, and a dictionary selects class-based
            // styling.
            if (classFormattingCollection == null) {
                // Wrap next highlighting style
                codeBuilder.Append("<span style=\"");
                AppendInlineCssFormatting(codeBuilder, highlightingStyle);
                codeBuilder.Append("\">");
            }
            else {
                // Write classification entry
                classEntry = FormatClassificationEntry(classFormattingCollection, classification.Key, highlightingStyle);

                // A null or empty classification key yields no class name. Setting the style to
                // null records that no span was opened, so the next style change writes no closing
                // tag.
                if (classEntry == null)
                    highlightingStyle = null;
                else
                    codeBuilder.AppendFormat("<span class=\"{0}\">", classEntry);
            }
        }

        return highlightingStyle;
    }

    /// <summary>
    /// Turns a classification key into CSS-safe names by keeping letters, digits and hyphens and
    /// writing every other character as its lowercase hex code. It builds two forms: for key "a.b"
    /// the first is "a2eb" and the second is "acls2e_b". Both are stored under the style, replacing
    /// any earlier entry for it, and the second is returned for the span's class attribute.
    /// </summary>
    private static string FormatClassificationEntry(Dictionary<IHighlightingStyle, string[]> classFormattingCollection, string key, IHighlightingStyle highlightingStyle) {
        if (string.IsNullOrEmpty(key))
            return null;

        StringBuilder cssClassBuilder = new StringBuilder();
        StringBuilder cssClassDefinitionBuilder = new StringBuilder();

        for (int index = 0; index < key.Length; ++index) {
            char chr = key[index];

            if ((chr >= 'a') && (chr <= 'z') || (chr >= 'A') && (chr <= 'Z') || (chr >= '0') && (chr <= '9')) {
                cssClassBuilder.Append(chr);
                cssClassDefinitionBuilder.Append(chr);
            }
            else if (chr == '-') {
                cssClassBuilder.Append(chr);
                cssClassDefinitionBuilder.Append(chr);
            }
            else {
                // The x2 format pads to at least two digits, so characters above 0xFF produce
                // longer codes.
                cssClassBuilder.Append(((int)chr).ToString("x2", CultureInfo.InvariantCulture));
                cssClassDefinitionBuilder.Append("cls" + ((int)chr).ToString("x2", CultureInfo.InvariantCulture) + "_");
            }

        }

        classFormattingCollection[highlightingStyle] = new string[] { cssClassBuilder.ToString(), cssClassDefinitionBuilder.ToString() };
        return cssClassDefinitionBuilder.ToString();
    }

    /// <summary>
    /// Throws for null arguments and returns null for an empty range collection. Ranges are
    /// exported in collection order and separated by a newline. A range with no tagger, or whose
    /// tagger returns null, is written as plain encoded text. Snapshot text is read with CRLF line
    /// terminators before the final terminator conversion.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public override string Export(ITextSnapshot snapshot, ICollection<TextRange> textRanges) {
        StringBuilder codeBuilder;
        ICodeDocument document;
        ITagger<ITokenTag> viewTaggerProvider;
        ITagger<IClassificationTag> taggerProvider;

        // Make sure a snapshot was specified
        if (snapshot == null)
            throw new ArgumentNullException("snapshot");

        // Make sure text ranges were specified
        if (textRanges == null)
            throw new ArgumentNullException("textRanges");
        if (textRanges.Count == 0)
            return null;

        // Create a code builder
        codeBuilder = new StringBuilder();

        // The tagger is looked up in the document's properties under the ITokenTag tagger type and
        // is used only if it also implements ITagger<IClassificationTag>. A snapshot whose
        // document is not an ICodeDocument exports as plain text.
        document = snapshot.Document as ICodeDocument;
        viewTaggerProvider = null;

        if (document != null)
            document.Properties.TryGetValue(typeof(ITagger<ITokenTag>), out viewTaggerProvider);
        taggerProvider = viewTaggerProvider as ITagger<IClassificationTag>;
        Dictionary<IHighlightingStyle, string[]> classFormattingCollection;

        // This dictionary also serves as the switch between class and inline styling in
        // FormatClassification.
        if (!ShouldEmitHeader)
            classFormattingCollection = null;
        else
            classFormattingCollection = new Dictionary<IHighlightingStyle, string[]>();

        foreach (TextRange textRange in textRanges) {
            TextRange normTextRange = textRange.NormalizedTextRange;
            IHighlightingStyle prevHighlightingStyle;
            IEnumerable<TagSnapshotRange<IClassificationTag>> taggedSnapshotRanges;
            int currOffset;

            // Separate consecutive ranges
            if (codeBuilder.Length > 0)
                AppendText(codeBuilder, "\n");

            // Get tags for the range
            if (taggerProvider != null) {
                // Tags are requested for this range alone, but a tag may still extend past either
                // end, which the loop below handles.
                taggedSnapshotRanges = taggerProvider.GetTags(new NormalizedTextSnapshotRangeCollection(new TextSnapshotRange[] { new TextSnapshotRange(snapshot, normTextRange) }), null);
            }
            else {
                taggedSnapshotRanges = null;
            }

            if (taggedSnapshotRanges == null) {
                AppendText(codeBuilder, snapshot.GetSubstring(normTextRange, LineTerminator.CarriageReturnNewline));
                continue;
            }

            currOffset = normTextRange.StartOffset;
            prevHighlightingStyle = null;

            foreach (TagSnapshotRange<IClassificationTag> taggedSnapshotRange in taggedSnapshotRanges) {

                // Is this tagged range ignored?
                if (taggedSnapshotRange.SnapshotRange.EndOffset <= normTextRange.StartOffset)
                    continue;
                if (taggedSnapshotRange.SnapshotRange.StartOffset >= normTextRange.EndOffset)
                    continue;

                // A gap before a tag closes the open span before its untagged text is written. For
                // example, with the range starting at 0 and a tag at 5..9, text 0..5 is written
                // unstyled and then the tag's span wraps 5..9.
                if (currOffset < taggedSnapshotRange.SnapshotRange.StartOffset) {
                    // Format any formatting leading up to this tag
                    prevHighlightingStyle = FormatClassification(codeBuilder, prevHighlightingStyle, null, classFormattingCollection);

                    // Append any text that preceded the tagged range
                    AppendText(codeBuilder, snapshot.GetSubstring(new TextRange(currOffset, taggedSnapshotRange.SnapshotRange.StartOffset), LineTerminator.CarriageReturnNewline) );

                    currOffset = taggedSnapshotRange.SnapshotRange.StartOffset;
                }

                // Format this tag
                prevHighlightingStyle = FormatClassification(codeBuilder, prevHighlightingStyle, taggedSnapshotRange.Tag, classFormattingCollection);

                // Append the tagged range
                AppendText(codeBuilder, snapshot.GetSubstring(new TextRange(currOffset, Math.Min(taggedSnapshotRange.SnapshotRange.EndOffset, normTextRange.EndOffset)), LineTerminator.CarriageReturnNewline) );
                // currOffset takes the unclipped tag end, so any text written later starts after
                // the whole tag.
                currOffset = taggedSnapshotRange.SnapshotRange.EndOffset;
            }

            // Unwrap previous highlighting style
            prevHighlightingStyle = FormatClassification(codeBuilder, prevHighlightingStyle, null, classFormattingCollection);

            // Append any remaining text that isn't part of a tag
            if (currOffset < normTextRange.LastOffset) {
                // Trailing text is written after the last span is closed, so it carries no
                // styling.
                AppendText(codeBuilder, snapshot.GetSubstring(new TextRange(currOffset, normTextRange.LastOffset), LineTerminator.CarriageReturnNewline) );
            }
        }

        // The wrapper, head and style block are built separately and inserted in front of the
        // exported markup, because the class names for the style block are known only after every
        // range has been formatted.
        if (!ShouldWrapBody) {
            StringBuilder sb = new StringBuilder();
            sb.Append("<html>");
            sb.Append("<head>");

            // A non-empty Title is encoded and placed in a div inside the head.
            if (!string.IsNullOrEmpty(Title)) {
                sb.Append("<div>");
                AppendText(sb, Title);
                sb.Append("</div>");
            }

            if (ShouldEmitHeader) {
                sb.Append("<style>");

                // Each recorded style becomes one rule named by its first stored form, with
                // declarations from AppendInlineCssFormatting.
                foreach (KeyValuePair<IHighlightingStyle, string[]> kvp in classFormattingCollection) {
                    string cssClassDefitionName = kvp.Value[0];

                    sb.Append("." + cssClassDefitionName + " { ");
                    AppendInlineCssFormatting(sb, kvp.Key);
                    sb.Append("}");
                }

                sb.Append("</style>");
            }

            sb.Append("</head>");
            sb.Append("<body>");
            sb.Append("<pre");
            sb.Append(" class=\"code\">");
            codeBuilder.Insert(0, sb.ToString());
            codeBuilder.Append("</pre>");
            codeBuilder.Append("</body></html>");
        }

        string result = codeBuilder.ToString();

        // Handle line terminators
        switch (LineTerminator) {
            // The conversion runs over the whole output, markup included. Newline turns every CR
            // into LF, CarriageReturn leaves the text as built, and any other value turns every LF
            // into CRLF.
            case LineTerminator.Newline:
                return result.Replace('\r', '\n');
            case LineTerminator.CarriageReturn:
                return result;
            default:
                return result.Replace("\n", "\r\n");
        }
    }

    /// <summary>
    /// Title is read only when the output is wrapped in a document.
    /// </summary>
    public string Title {
        get { return title; }
        set { title = value; }
    }

}

/// <summary>
/// Sets ShouldWrapBody false and emits no header, producing a complete html document whose spans
/// carry inline styles.
/// </summary>
internal class PlainHtmlExporter : HtmlExporterBase {

    public override string DataFormat {
        get { return "HTML Fragment (Inline CSS)"; }
    }

    protected override bool ShouldWrapBody {
        get { return false; }
    }

    protected override bool ShouldEmitHeader {
        get { return false; }
    }

}

/// <summary>
/// Sets ShouldWrapBody true, producing a bare fragment with inline-styled spans and no html, head,
/// body or pre wrapper.
/// </summary>
internal class FullHtmlExporter : HtmlExporterBase {

    public override string DataFormat {
        get { return "HTML Fragment (One line per column)"; }
    }

    protected override bool ShouldWrapBody {
        get { return true; }
    }

    protected override bool ShouldEmitHeader {
        get { return false; }
    }

}
