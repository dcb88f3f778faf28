using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Implements a rendering cache for a <see cref="SyntaxEditor"/> instance's rendering operations.
	/// </summary>
	internal class RenderingCache {

		// Fields
		private Dictionary<IHighlightingStyle, TextFormattingRunProperties> textPropertyWrappersCache = new Dictionary<IHighlightingStyle, TextFormattingRunProperties>();
		private TextFormattingRunProperties defaultTextRunProperties;

		private System.Windows.Media.Brush indicatorMarginBackground;
		private System.Windows.Media.Brush lineNumberMarginBackground;
		private System.Windows.Media.FontFamily lineNumberMarginFontFamily;
		private double lineNumberMarginFontSize;
		private System.Windows.Media.Brush lineNumberMarginForeground;
		private System.Windows.Media.Brush plainTextBackground;
		private System.Windows.Media.FontFamily plainTextFontFamily;
		private double plainTextFontSize;
		private System.Windows.Media.Brush plainTextForeground;
		private System.Windows.Media.Brush visibleWhitespaceForeground;


		/// <summary>
		/// Initializes a new instance of the <see cref="RenderingCache"/> class.
		/// </summary>
		/// <param name="editor">The associated <see cref="SyntaxEditor"/>.</param>
		public RenderingCache(SyntaxEditor editor) {
			// The margin and plain-text fields are still unset here, so the defaults come entirely
			// from the editor.
			this.Initialize(editor);
		}

		/// <summary>
		/// Returns a copy of the specified ranges where styled ranges that intersect their predecessor are merged.
		/// </summary>
		/// <param name="ranges">The ranges to examine.</param>
		/// <returns>The merged ranges.</returns>
		internal static LineLayoutOptions MergeAdjacentRanges(LineLayoutOptions ranges) {
			// Initialize
			LineLayoutOptions results = new LineLayoutOptions();
			if (ranges == null)
				return results;

			// Iterate the ranges
			ITextRangeHighlighting previousRange = null;
			// Ranges with no highlighting style are dropped, but they still become previousRange.
			// A styled range is merged only with a styled predecessor, which is the last recorded
			// result.
			foreach (ITextRangeHighlighting range in ranges) {
				if (range.IsHighlightingStyleSet) {
					// If there is a previous range, see if these two can be consolidated
					if ((previousRange != null) && previousRange.IsHighlightingStyleSet && (previousRange.Intersects(range))) {
						ITextRangeHighlighting lastRange = results[results.Count - 1];
						// Growing the last result covers both ranges: 0..5 followed by 4..9 yields
						// 0..9.
						lastRange.TextRange = new TextRange(results[results.Count - 1].TextRange.StartOffset, range.TextRange.EndOffset);
					}
					else {
						// Record the range
						results.Add(range);
					}
				}
				previousRange = range;
			}

			return results;
		}

		/// <summary>
		/// Returns a configuration of ranges that include classification highlighting and intra-text spacers.
		/// </summary>
		/// <param name="aggregator">The <see cref="ITagAggregator{IClassificationTag}"/> for which highlighting is queried.</param>
		/// <param name="mainRange">The <see cref="TextSnapshotRange"/> under which all content must lie.</param>
		/// <param name="contentRangeCollection">A collection of ranges representing the content.</param>
		/// <param name="spacerTagRanges">A collection of intra-text spacer tag ranges.</param>
		/// <returns>The resulting ranges.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static LineLayoutOptions BuildSpacerList(ITagAggregator<IClassificationTag> aggregator, TextSnapshotRange mainRange, NormalizedTextSnapshotRangeCollection contentRangeCollection, List<TagSnapshotRange<IIntraTextSpacerTag>> spacerTagRanges) {
			// Initialize
			LineLayoutOptions results = new LineLayoutOptions();

			int i = 0; // Tracks the current content range
			// An absent or empty collection is represented by TextSnapshotRange.Deleted, and -1
			// marks "no more spacers".
			TextSnapshotRange contentRange = ((contentRangeCollection != null) && (i < contentRangeCollection.Count) ? contentRangeCollection[i++] : TextSnapshotRange.Deleted);
			int spacerIndex = 0; // Tracks the current spacer tag range
			int spacerOffset = ((spacerTagRanges != null) && (spacerIndex < spacerTagRanges.Count) ? spacerTagRanges[spacerIndex].SnapshotRange.StartOffset : -1);
			int endContentOffset = mainRange.StartOffset;

			// Iterate until the main range has been covered
			while (endContentOffset < mainRange.EndOffset) {

				// Record a content range
				if (!contentRange.IsDeleted && contentRange.Contains(endContentOffset)) {
					TagSnapshotRange<IIntraTextSpacerTag> spacerTagRange = null;
					// A spacer is attached to a content range only when its tag range equals that
					// content range exactly. Otherwise it is inserted later as a SpacerByOffset.
					if ((spacerOffset != -1) && (spacerOffset == endContentOffset) && (spacerTagRanges[spacerIndex].SnapshotRange == contentRange)) {
						spacerTagRange = spacerTagRanges[spacerIndex];
						spacerOffset = ((spacerTagRanges != null) && (++spacerIndex < spacerTagRanges.Count) ? spacerTagRanges[spacerIndex].SnapshotRange.StartOffset : -1);
					}
					results.Add(new SpacerByRange((TextRange)contentRange, spacerTagRange));
					endContentOffset = contentRange.EndOffset;
					// contentRangeCollection is non-null here, because a non-deleted content range
					// could only have come from it.
					contentRange = (i < contentRangeCollection.Count ? contentRangeCollection[i++] : TextSnapshotRange.Deleted);

					if (endContentOffset >= mainRange.EndOffset)
						break;
					// Back-to-back content ranges are emitted directly, with no classification
					// query for a zero-length gap between them.
					if (!contentRange.IsDeleted && (contentRange.StartOffset == endContentOffset))
						continue;
				}

				// Skip spacers that lie before the current offset
				while ((spacerOffset != -1) && (spacerOffset < endContentOffset))
					spacerOffset = ((spacerTagRanges != null) && (++spacerIndex < spacerTagRanges.Count) ? spacerTagRanges[spacerIndex].SnapshotRange.StartOffset : -1);

				// Determine the range to format
				TextSnapshotRange formatRange = new TextSnapshotRange(mainRange.Snapshot, endContentOffset, (!(contentRange.IsDeleted || contentRange.StartOffset <= endContentOffset) ? contentRange.StartOffset : mainRange.EndOffset));
				endContentOffset = formatRange.EndOffset;

				// Query classification tag ranges
				IEnumerable<TagSnapshotRange<IClassificationTag>> classificationTagRanges = aggregator.GetTags(new NormalizedTextSnapshotRangeCollection(new TextSnapshotRange[] { formatRange }), mainRange);
				if (classificationTagRanges != null) {

					// Starting at int.MaxValue makes the first tag always reset the hint to -1.
					int previousEndOffset = int.MaxValue;
					int lineTransitionIndex = -1;

					// Iterate the classification tags
					foreach (TagSnapshotRange<IClassificationTag> classificationTagRange in classificationTagRanges) {
						IClassificationTag tag = classificationTagRange.Tag;
						if (tag == null)
							continue;

						IClassificationType classificationType = tag.ClassificationType;
						if (classificationType == null)
							continue;

						if (classificationTagRange.SnapshotRange.IsZeroLength || !formatRange.OverlapsWith(classificationTagRange.SnapshotRange))
							continue;

						// A tag that starts before the previous tag's end overlaps it or is out of
						// order. The index hint is then unreliable, so it is dropped and
						// InsertFormattingUnit falls back to a binary search.
						if (classificationTagRange.SnapshotRange.StartOffset < previousEndOffset)
							lineTransitionIndex = -1;

						IHighlightingStyle style = AmbientHighlightingStyleRegistry.ResolveStyle(tag, classificationType);
						if ((style == null) || (style.HasDefaultFormatting))
							continue;

						TextSnapshotRange classificationOverlapRange = classificationTagRange.SnapshotRange;
						// Clip the tag to the format range, so a tag spanning 5..30 over a format
						// range of 10..20 becomes 10..20.
						if ((classificationOverlapRange.StartOffset < formatRange.StartOffset) || (classificationOverlapRange.EndOffset > formatRange.EndOffset))
							classificationOverlapRange = new TextSnapshotRange(classificationOverlapRange.Snapshot, Math.Max(classificationOverlapRange.StartOffset, formatRange.StartOffset), Math.Min(classificationOverlapRange.EndOffset, formatRange.EndOffset));

						// The returned index becomes the hint for the next tag. In-order tags can
						// then be placed without a binary search.
						lineTransitionIndex = InsertFormattingUnit(results, lineTransitionIndex, classificationOverlapRange, style, true);
						previousEndOffset = classificationTagRange.SnapshotRange.EndOffset;
					}
				}

				// Insert the spacers that lie within the formatted range
				while ((spacerOffset != -1) && (spacerOffset < endContentOffset)) {
					InsertContentUnit(results, -1, spacerOffset, spacerTagRanges[spacerIndex]);
					spacerOffset = ((spacerTagRanges != null) && (++spacerIndex < spacerTagRanges.Count) ? spacerTagRanges[spacerIndex].SnapshotRange.StartOffset : -1);
				}
			}

			// Insert the spacers that lie at the end of the main range
			while ((spacerOffset != -1) && (spacerOffset == endContentOffset)) {
				InsertContentUnit(results, -1, spacerOffset, spacerTagRanges[spacerIndex]);
				spacerOffset = ((spacerTagRanges != null) && (++spacerIndex < spacerTagRanges.Count) ? spacerTagRanges[spacerIndex].SnapshotRange.StartOffset : -1);
			}

			// Remove ranges that are contained by their predecessor
			for (int k = results.Count - 1; k > 0; k--) {
				if (results[k - 1].Contains(results[k]))
					results.RemoveAt(k);
			}

			return results;
		}

		/// <summary>
		/// Inserts a formatted range.
		/// </summary>
		/// <param name="results">The <see cref="LineLayoutOptions"/> to which the items will be added.</param>
		/// <param name="lineTransitionIndex">The index of the item after which the range is expected, or <c>-1</c>.</param>
		/// <param name="textSnapshotRange">The <see cref="TextSnapshotRange"/> of the text to which the style applies.</param>
		/// <param name="style">The <see cref="IHighlightingStyle"/> to apply.</param>
		/// <param name="overwrite">Whether or not the style should be applied over an existing style.</param>
		/// <returns>The inserted or updated index of the formatting unit.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static int InsertFormattingUnit(LineLayoutOptions results, int lineTransitionIndex, TextSnapshotRange textSnapshotRange, IHighlightingStyle style, bool overwrite) {
			// Initialize
			int result = -1;
			int index = -1;

			// Try to use the index hint
			if ((lineTransitionIndex >= 0) && (lineTransitionIndex < results.Count) && (textSnapshotRange.StartOffset >= results[lineTransitionIndex].TextRange.EndOffset)) {
				if (lineTransitionIndex + 1 == results.Count)
					index = results.Count;
				else if (textSnapshotRange.StartOffset <= results[lineTransitionIndex + 1].TextRange.StartOffset)
					index = lineTransitionIndex + 1;
			}

			// Locate the index
			if (index == -1) {
				// BinarySearch returns the complement of the insertion point when no item matches,
				// so ~index recovers that position.
				index = results.BinarySearch(textSnapshotRange.StartOffset);
				if (index < 0)
					index = ~index;
			}

			if (index >= results.Count) {
				results.Add(new StyleRange((TextRange)textSnapshotRange, style));
				return results.Count - 1;
			}

			// Split the items that lie across the range boundaries
			for (int i = index; i < results.Count; i++) {
				ITextRangeHighlighting transition = results[i];
				if (textSnapshotRange.EndOffset <= transition.TextRange.StartOffset)
					break;
				if (!transition.TextRange.OverlapsWith((TextRange)textSnapshotRange))
					continue;

				// A range that starts inside an existing item splits that item at the start. It
				// may also end inside the item, and the later pass handles that tail.
				if (textSnapshotRange.StartOffset > transition.TextRange.StartOffset) {
					results.Insert(i + 1, transition.GetSubRange(textSnapshotRange.StartOffset));
					result = i + 1;
				}
				else if (transition.TextRange.Contains(textSnapshotRange.EndOffset)) {
					results.Insert(i + 1, transition.GetSubRange(textSnapshotRange.EndOffset));
					result = i + 1;
				}
			}

			// Apply the style to the items and fill the gaps
			int textSnapshotRangeStart = textSnapshotRange.StartOffset;
			for (int i = index; i < results.Count; i++) {
				ITextRangeHighlighting transition = results[i];
				// Parts of the target not covered by any item are filled with new StyleRange
				// items. Given items 2..4 and 6..8 and a target 0..10, the fills are 0..2, 4..6
				// and 8..10, and the two existing items receive the style.
				if (textSnapshotRangeStart < transition.TextRange.StartOffset) {
					if (textSnapshotRange.EndOffset < transition.TextRange.StartOffset) {
						// The remainder of the target lies before the item
						results.Insert(i, new StyleRange((TextRange)new TextSnapshotRange(textSnapshotRange.Snapshot, textSnapshotRangeStart, textSnapshotRange.EndOffset), style));
						result = i;
						textSnapshotRangeStart = textSnapshotRange.EndOffset;
						break;
					}

					// Fill the gap before the item
					results.Insert(i, new StyleRange((TextRange)new TextSnapshotRange(textSnapshotRange.Snapshot, textSnapshotRangeStart, transition.TextRange.StartOffset), style));
					result = i;
					textSnapshotRangeStart = transition.TextRange.StartOffset;
					continue;
				}

				textSnapshotRangeStart = transition.TextRange.EndOffset;
				if (textSnapshotRange.EndOffset <= transition.TextRange.StartOffset)
					break;

				if (transition.TextRange.OverlapsWith((TextRange)textSnapshotRange)) {
					// The item is part of the target range
					transition.SetHighlightingStyle(style, overwrite);
					result = i;
				}
			}

			// Any remainder past the last item is appended at the end of the list.
			if (textSnapshotRangeStart < textSnapshotRange.EndOffset) {
				results.Add(new StyleRange((TextRange)new TextSnapshotRange(textSnapshotRange.Snapshot, textSnapshotRangeStart, textSnapshotRange.EndOffset), style));
				result = results.Count - 1;
			}

			return result;
		}

		/// <summary>
		/// Inserts an intra-text spacer at an offset.
		/// </summary>
		/// <param name="results">The <see cref="LineLayoutOptions"/> to which the items will be added.</param>
		/// <param name="lineTransitionIndex">The index of the item after which the spacer is expected, or <c>-1</c>.</param>
		/// <param name="offset">The text offset at which the spacer will be inserted.</param>
		/// <param name="transitionMarkerTagRange">The <see cref="TagSnapshotRange{IIntraTextSpacerTag}"/> defining the tag.</param>
		/// <returns>The index of the inserted spacer.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static int InsertContentUnit(LineLayoutOptions results, int lineTransitionIndex, int offset, TagSnapshotRange<IIntraTextSpacerTag> transitionMarkerTagRange) {
			// Initialize
			int index = -1;

			// Try to use the index hint
			if ((lineTransitionIndex >= 0) && (lineTransitionIndex < results.Count) && (offset >= results[lineTransitionIndex].TextRange.EndOffset)) {
				if (lineTransitionIndex + 1 == results.Count)
					index = results.Count;
				else if (offset <= results[lineTransitionIndex + 1].TextRange.StartOffset)
					index = lineTransitionIndex + 1;
			}

			// Locate the index
			if (index == -1) {
				index = results.BinarySearch(offset);
				if (index < 0)
					index = ~index;
			}

			for (int i = index; i < results.Count; i++) {
				ITextRangeHighlighting unit = results[i];
				// A spacer at or before an item's start is inserted in front of that item. This
				// keeps spacers ordered by offset.
				if (offset <= unit.TextRange.StartOffset) {
					results.Insert(i, new SpacerByOffset(offset, transitionMarkerTagRange));
					return i;
				}
				// A spacer inside an item splits the item in two. The order becomes head, spacer,
				// tail, and the spacer's index is returned.
				if (offset < unit.TextRange.EndOffset) {
					ITextRangeHighlighting tail = unit.GetSubRange(offset);
					results.Insert(i + 1, new SpacerByOffset(offset, transitionMarkerTagRange));
					results.Insert(i + 2, tail);
					return i + 1;
				}
			}

			results.Add(new SpacerByOffset(offset, transitionMarkerTagRange));
			return results.Count - 1;
		}

		/// <summary>
		/// Clears the text property wrapper cache.
		/// </summary>
		internal void ClearStyleCache() {
			this.textPropertyWrappersCache.Clear();
		}

		/// <summary>
		/// Updates the cache for the specified <see cref="SyntaxEditor"/>.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/> to process.</param>
		internal void Initialize(SyntaxEditor editor) {
			// Initialize default text run properties
			defaultTextRunProperties = new TextFormattingRunProperties(
				new Typeface(this.PlainTextFontFamily ?? editor.FontFamily, editor.FontStyle, editor.FontWeight, editor.FontStretch),
				this.PlainTextFontSize > 0d ? this.PlainTextFontSize : editor.FontSize,
				this.PlainTextForeground ?? editor.Foreground ?? Brushes.Black,
				null,
				null
			);

			// Clear the property wrapper cache since everything may have changed
			this.ClearStyleCache();
		}

		/// <summary>
		/// Gets the default text run properties.
		/// </summary>
		/// <value>The default <see cref="QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting.TextFormattingRunProperties"/>.</value>
		internal TextFormattingRunProperties DefaultTextRunProperties {
			get { return defaultTextRunProperties; }
		}

		/// <summary>
		/// Returns the <see cref="TextFormattingRunProperties"/> for the specified range.
		/// </summary>
		/// <param name="range">The <see cref="ITextRangeHighlighting"/>.</param>
		/// <returns>A <see cref="TextFormattingRunProperties"/> instance.</returns>
		internal TextFormattingRunProperties GetRunProperties(ITextRangeHighlighting range) {
			// Ranges without a style share the single default properties instance.
			IHighlightingStyle style = range.HighlightingStyle;
			if (style == null)
				return defaultTextRunProperties;

			TextFormattingRunProperties result;
			// The cache is keyed by style alone. Whatever the first range seen for a style
			// produces, including its text decorations, is reused for every later range with that
			// style.
			if (textPropertyWrappersCache.TryGetValue(style, out result))
				return result;

			result = new TextFormattingRunProperties(
				new Typeface(
					(style.FontFamilyName != null ? new FontFamily(style.FontFamilyName) : this.DefaultTextRunProperties.Typeface.FontFamily),
					style.Italic.HasValue		? (style.Italic.Value ? FontStyles.Italic : FontStyles.Normal) : this.DefaultTextRunProperties.Typeface.Style,
					style.Bold.HasValue			? (style.Bold.Value ? FontWeights.Bold : FontWeights.Normal) : this.DefaultTextRunProperties.Typeface.Weight,
					this.DefaultTextRunProperties.Typeface.Stretch
				),
				style.FontSize > 0d ? style.FontSize * 96d / 72d : this.DefaultTextRunProperties.FontRenderingEmSize,
				style.Foreground ?? this.DefaultTextRunProperties.ForegroundBrush,
				null,
				range.TextDecorations
			);

			// Cache the text property wrapper
			this.textPropertyWrappersCache[style] = result;

			// Return the text property wrapper
			return result;
		}

		/// <summary>
		/// Gets the cached indicator margin background brush.
		/// </summary>
		/// <value>The indicator margin background <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush IndicatorMarginBackground {
			get { return indicatorMarginBackground; }
			private set { indicatorMarginBackground = value; }
		}

		/// <summary>
		/// Updates the brushes and fonts based upon any changed highlighting classifications.
		/// </summary>
		/// <returns><see langword="true"/> if one or more rendering properties pertinent to the plain text area have changed; otherwise <see langword="false"/>.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal bool UpdateFromStyles() {
			// Initialize
			bool contentChanged = false;

			// Get the highlighting style for the indicator margin
			IHighlightingStyle style = AmbientHighlightingStyleRegistry.Instance[DisplayItemClassificationTypes.IndicatorMargin];

			// Update the indicator margin background brush
			Brush brush = (style != null ? style.Background ?? null : null);
			if (IndicatorMarginBackground != brush) {
				IndicatorMarginBackground = brush;
				contentChanged = true;
			}

			// Get the highlighting style for the line number margin
			style = AmbientHighlightingStyleRegistry.Instance[DisplayItemClassificationTypes.LineNumbers];

			// Update the line number margin background brush
			brush = (style != null ? style.Background ?? null : null);
			if (LineNumberMarginBackground != brush) {
				LineNumberMarginBackground = brush;
				contentChanged = true;
			}

			// Update the line number margin font family
			string sourceFontFamilyName = (style != null ? style.FontFamilyName : null);
			// Only an installed system family whose Source matches the style's name exactly, case
			// included, is used. Otherwise the value is null, and Initialize then falls back to
			// the editor's font.
			FontFamily fontFamily = null;
			foreach (FontFamily installedFontFamily in Fonts.SystemFontFamilies) {
				if (string.CompareOrdinal(installedFontFamily.Source, sourceFontFamilyName) == 0) {
					fontFamily = installedFontFamily;
					break;
				}
			}
			if (LineNumberMarginFontFamily != fontFamily) {
				LineNumberMarginFontFamily = fontFamily;
				contentChanged = true;
			}

			// Update the line number margin font size
			double d = (style == null ? 0d : style.FontSize * 96d / 72d); // Convert from points to pixels
			if (this.LineNumberMarginFontSize != d) {
				this.LineNumberMarginFontSize = d;
				contentChanged = true;
			}

			// Update the line number margin foreground brush
			brush = (style != null ? style.Foreground ?? null : null);
			if (LineNumberMarginForeground != brush) {
				LineNumberMarginForeground = brush;
				contentChanged = true;
			}

			// Get the highlighting style for the plain text
			style = AmbientHighlightingStyleRegistry.Instance[DisplayItemClassificationTypes.PlainText];

			// Update the plain text background brush
			brush = (style != null ? style.Background ?? null : null);
			if (PlainTextBackground != brush) {
				PlainTextBackground = brush;
				contentChanged = true;
			}

			// Update the plain text font family
			sourceFontFamilyName = (style != null ? style.FontFamilyName : null);
			fontFamily = null;
			foreach (FontFamily installedFontFamily in Fonts.SystemFontFamilies) {
				if (string.CompareOrdinal(installedFontFamily.Source, sourceFontFamilyName) == 0) {
					fontFamily = installedFontFamily;
					break;
				}
			}
			if (PlainTextFontFamily != fontFamily) {
				PlainTextFontFamily = fontFamily;
				contentChanged = true;
			}

			// Update the plain text font size
			d = (style == null ? 0d : style.FontSize * 96d / 72d); // Convert from points to pixels
			if (this.PlainTextFontSize != d) {
				this.PlainTextFontSize = d;
				contentChanged = true;
			}

			// Update the plain text foreground brush
			brush = (style != null ? style.Foreground ?? null : null);
			if (PlainTextForeground != brush) {
				PlainTextForeground = brush;
				contentChanged = true;
			}

			// Get the highlighting style for the visible whitespace
			style = AmbientHighlightingStyleRegistry.Instance[DisplayItemClassificationTypes.VisibleWhitespace];

			// Update the visible whitespace foreground brush
			brush = (style != null ? style.Foreground ?? null : null);
			if (VisibleWhitespaceForeground != brush) {
				VisibleWhitespaceForeground = brush;
				contentChanged = true;
			}

			// Clear the cache
			this.ClearStyleCache();

			// Only the return value reports a change. Initialize must still be called to rebuild
			// defaultTextRunProperties from the new values.
			return contentChanged;
		}

		/// <summary>
		/// Gets the cached line number margin background brush.
		/// </summary>
		/// <value>The line number margin background <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush LineNumberMarginBackground {
			get { return lineNumberMarginBackground; }
			private set { lineNumberMarginBackground = value; }
		}

		/// <summary>
		/// Gets the cached line number margin font family.
		/// </summary>
		/// <value>The line number margin <see cref="System.Windows.Media.FontFamily"/>.</value>
		internal FontFamily LineNumberMarginFontFamily {
			get { return this.lineNumberMarginFontFamily; }
			private set { this.lineNumberMarginFontFamily = value; }
		}

		/// <summary>
		/// Gets the cached line number margin font size.
		/// </summary>
		/// <value>The line number margin font size.</value>
		internal double LineNumberMarginFontSize {
			get { return this.lineNumberMarginFontSize; }
			private set { this.lineNumberMarginFontSize = value; }
		}

		/// <summary>
		/// Gets the cached line number margin foreground brush.
		/// </summary>
		/// <value>The line number margin foreground <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush LineNumberMarginForeground {
			get { return lineNumberMarginForeground; }
			private set { lineNumberMarginForeground = value; }
		}

		/// <summary>
		/// Gets the cached plain text background brush.
		/// </summary>
		/// <value>The plain text background <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush PlainTextBackground {
			get { return plainTextBackground; }
			private set { plainTextBackground = value; }
		}

		/// <summary>
		/// Gets the cached plain text font family.
		/// </summary>
		/// <value>The plain text <see cref="System.Windows.Media.FontFamily"/>.</value>
		internal FontFamily PlainTextFontFamily {
			get { return this.plainTextFontFamily; }
			private set { this.plainTextFontFamily = value; }
		}

		/// <summary>
		/// Gets the cached plain text font size.
		/// </summary>
		/// <value>The plain text font size.</value>
		internal double PlainTextFontSize {
			get { return this.plainTextFontSize; }
			private set { this.plainTextFontSize = value; }
		}

		/// <summary>
		/// Gets the cached plain text foreground brush.
		/// </summary>
		/// <value>The plain text foreground <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush PlainTextForeground {
			get { return plainTextForeground; }
			private set { plainTextForeground = value; }
		}

		/// <summary>
		/// Gets the cached visible whitespace foreground brush.
		/// </summary>
		/// <value>The visible whitespace foreground <see cref="System.Windows.Media.Brush"/>.</value>
		internal Brush VisibleWhitespaceForeground {
			get { return visibleWhitespaceForeground; }
			private set { visibleWhitespaceForeground = value; }
		}
	}
}
