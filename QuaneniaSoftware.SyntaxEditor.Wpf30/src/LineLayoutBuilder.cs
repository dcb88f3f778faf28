/*
 * Builds a LineLayout for one text range. It finds the parts hidden by collapsed regions and
 * gathers two kinds of intra-text spacer tags: those starting inside the range, and the one
 * covering each collapsed range. It sorts them by start offset and passes them, with the
 * classification tags, to the rendering cache to build layout options. A snapshot text source then
 * feeds a shared WPF TextFormatter line by line, wrapping to the viewport width when word wrap is
 * on. The result is null when the editor has no rendering cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.TextFormatting;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

internal static class LineLayoutBuilder {

  /// <summary>
  /// A single formatter is created once and reused by every call to CreateLineLayout.
  /// </summary>
  private static TextFormatter formatter = TextFormatter.Create();

  /// <summary>
  /// Creates a line layout.
  /// </summary>
  /// <param name="textView">The <see cref="ITextView"/> owning the text.</param>
  /// <param name="aggregator">The <see cref="ITagAggregator{T}"/> to use.</param>
  /// <param name="intraSpacerAggregator">The <see cref="ITagAggregator{T}"/> providing intra-text spacers.</param>
  /// <param name="range">The range of text to format.</param>
  /// <returns>The line layout if successful; otherwise, <see langword="null"/>.</returns>
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public static LineLayout CreateLineLayout(ITextView textView, ITagAggregator<IClassificationTag> aggregator, ITagAggregator<IIntraTextSpacerTag> intraSpacerAggregator, TextRange range) {
    TextSnapshotRange snapshotRange = new TextSnapshotRange(textView.CurrentSnapshot, range);
    NormalizedTextSnapshotRangeCollection collapsedRanges = null;
    ICollapsedRegionManager collapsedRegionManager = textView.CollapsedRegionManager;
    if (collapsedRegionManager != null) {
      collapsedRanges = collapsedRegionManager.GetCollapsedRanges(snapshotRange);
    }

    // The end is widened by one so the character at EndOffset is also covered; for a range 10 to
    // 20 the query range is 10 to 21, and the visible ranges are whatever part of it no collapsed
    // range hides.
    TextSnapshotRange lastCharRange = new TextSnapshotRange(textView.CurrentSnapshot, range.StartOffset, range.EndOffset + 1);   // expand to last char
    NormalizedTextSnapshotRangeCollection visibleRanges;
    if (collapsedRanges != null)
      visibleRanges = collapsedRanges.GetInverse(lastCharRange);
    else
      visibleRanges = new NormalizedTextSnapshotRangeCollection(new TextSnapshotRange[] { lastCharRange });

    // Cache the intra-text spacers that start within the range
    List<TagSnapshotRange<IIntraTextSpacerTag>> cachedSpacers = null;
    if (visibleRanges != null) {
      var tagRanges = intraSpacerAggregator.GetTags(visibleRanges, textView);
      if (tagRanges != null) {
        foreach (var tagRange in tagRanges) {
          TextSnapshotRange r = tagRange.SnapshotRange;
          // Only spacers whose start lies inside the range are kept, so a spacer that starts
          // before the range but reaches into it is dropped here.
          if (snapshotRange.Contains(r.StartOffset)) {
            if (cachedSpacers == null)
              cachedSpacers = new List<TagSnapshotRange<IIntraTextSpacerTag>>();
            cachedSpacers.Add(tagRange);
          }
        }

        // Add the spacer that exactly covers each collapsed range
        if (collapsedRanges != null) {
          foreach (TextSnapshotRange collapsedRange in collapsedRanges) {
            // A one-character query at the collapsed start finds candidates; only a tag whose
            // range equals the collapsed range exactly is kept, and the break stops after the
            // first such match.
            var collapsedTagRanges = intraSpacerAggregator.GetTags(new NormalizedTextSnapshotRangeCollection(new TextSnapshotRange[] { new TextSnapshotRange(collapsedRange.Snapshot, collapsedRange.StartOffset, collapsedRange.StartOffset + 1) }), textView);
            if (collapsedTagRanges != null) {
              foreach (var tagRange in collapsedTagRanges) {
                if (tagRange.SnapshotRange == collapsedRange) {
                  if (cachedSpacers == null)
                    cachedSpacers = new List<TagSnapshotRange<IIntraTextSpacerTag>>();
                  cachedSpacers.Add(tagRange);
                  break;
                }
              }
            }
          }
        }

        // Collapsed-range spacers are appended after the others, so sorting restores start-offset
        // order before the list is used to build options.
        if (cachedSpacers != null)
          cachedSpacers.Sort(IntraTextSpacerCollectionComparison);
      }
    }

    RenderingCache renderingCache = textView.SyntaxEditor.RenderingCache;
    if (renderingCache != null) {
      LineLayoutOptions options = RenderingCache.BuildSpacerList(aggregator, snapshotRange, collapsedRanges, cachedSpacers);
      LineLayoutOptions mergedOptions = RenderingCache.MergeAdjacentRanges(options);
      Size spaceSize = renderingCache.DefaultTextRunProperties.SpaceSize;
      // Tab width is the space width times the document tab size, for example a 7 pixel space and
      // tab size 4 give 28 pixels.
      double tabSize = spaceSize.Width * textView.SyntaxEditor.Document.TabSize;

      TextParagraphProperties paragraphProperties = new ParagraphProperties(renderingCache.DefaultTextRunProperties, tabSize);
      double lineHeight = paragraphProperties.LineHeight;

      SnapshotTextSource textSource = new SnapshotTextSource(textView.CurrentSnapshot, range.StartOffset, range.Length, options, renderingCache);
      IList<IntraTextSpacer> textRunSource = textSource.IntraTextSpacers;
      int realLenFromTextRunSource = textSource.GetSpacerLength();

      // Clamped to at least 1 so a zero or negative viewport width never reaches the formatter.
      double maxWidth = Math.Max(1, textView.TransformToTextArea(textView.TextAreaViewportBounds).Width);
      bool wrapped = textView.ViewLineFormattingOptions.WordWrapMode == WordWrapMode.Word;
      double paragraphWidth = wrapped ? maxWidth : 0;

      // Format all lines
      List<TextLine> lines = new List<TextLine>();
      int firstTextSourceIndex = 0;
      TextLineBreak previousLineBreak = null;
      // Characters taken up by spacers are subtracted from the loop bound; with a range length of
      // 50 and spacers of length 5, lines are formatted until the index reaches 45. Each line
      // starts where the previous one ended and receives its line break state.
      while (firstTextSourceIndex < range.Length - realLenFromTextRunSource) {
        var lineControl = formatter.FormatLine(textSource, firstTextSourceIndex, paragraphWidth, paragraphProperties, previousLineBreak);
        lines.Add(lineControl);
        previousLineBreak = lineControl.GetTextLineBreak();
        firstTextSourceIndex += lineControl.Length;
      }

      // Ensure there is always at least one line
      if (lines.Count == 0) {
        var emptyLine = formatter.FormatLine(textSource, firstTextSourceIndex, paragraphWidth, paragraphProperties, null);
        lines.Add(emptyLine);
      }

      return new LineLayout(lineHeight, range, lines, mergedOptions, textRunSource);
    }
    return null;
  }

  /// <summary>
  /// Null entries sort after all others; entries with the same start offset compare equal, so
  /// List.Sort may reorder them.
  /// </summary>
  static int IntraTextSpacerCollectionComparison(TagSnapshotRange<IIntraTextSpacerTag> x, TagSnapshotRange<IIntraTextSpacerTag> y) {
    if (x == null) {
      if (y == null)
        return 0;
      return 1;
    }
    if (y == null)
      return -1;

    TextSnapshotRange xs = x.SnapshotRange;
    TextSnapshotRange ys = y.SnapshotRange;
    return xs.StartOffset.CompareTo(ys.StartOffset);
  }

}
