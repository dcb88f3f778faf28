/*
 * Caches laid-out document lines as a list of LineLayout objects, sorted by start offset and
 * without overlaps, so that views can reuse layouts instead of rebuilding them. GetLayoutAt and
 * GetLayoutsForRange first work out the text range each visual line needs, with collapsed regions
 * merged into one range. GetOrCreateLayout then returns a cached layout at that range's start, or
 * builds one, inserts it in order, and drops any following layouts it overlaps.
 * InvalidateLayoutsIn removes layouts hit by an edit and shifts the later ones. TrimLayoutCache
 * clears the whole cache once it grows past its limit.
 */
using System;
using System.Collections.Generic;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;
using QuaneniaSoftware.Text;

internal class LayoutCache
{
	private List<LineLayout> layouts = new List<LineLayout>();

	/// <summary>
	/// Binary search by offset. It returns the index of the layout containing the offset, or the
	/// bitwise complement of the insertion index. With layouts [0,10) and [10,20), offset 25 gives
	/// ~2 and offset 5 gives 5's index 0. With only [10,20), offset 5 gives -1, which is ~0.
	/// </summary>
	private int FindLayoutIndex(int offset)
	{
		int result = 0;
		int left = 0;
		int right = this.layouts.Count - 1;
		while (left <= right)
		{
			result = (left + right) / 2;
			TextRange textRange = this.layouts[result].TextRange;
			if (textRange.Contains(offset))
			{
				return result;
			}
			TextRange textRange2 = this.layouts[result].TextRange;
			if (textRange2.EndOffset <= offset)
			{
				left = result + 1;
			}
			else
			{
				right = result - 1;
			}
		}
		if (right < 0)
		{
			return -1;
		}
		// The loop ended without a hit, so right is the last layout probed below the offset's
		// position. Insert after it if the offset lies past its end.
		TextRange textRange3 = this.layouts[right].TextRange;
		if (offset >= textRange3.EndOffset)
		{
			return ~(right + 1);
		}
		return ~right;
	}

	private LineLayout GetOrCreateLayout(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraTextSpacerTag> spacerTagAggregator, TextRange textRange)
	{
		int offset = textRange.StartOffset;
		LineLayout layout = null;
		int index = this.FindLayoutIndex(offset);
		if (index < 0)
		{
			// A miss gives the complement of the insertion point, and this turns it back into a
			// plain index.
			index = ~index;
		}
		if ((index < this.layouts.Count) && this.layouts[index].TextRange.Contains(offset))
		{
			layout = this.layouts[index];
		}
		if (layout != null)
		{
			return layout;
		}

		layout = LineLayoutBuilder.CreateLineLayout(view, classificationTagAggregator, spacerTagAggregator, textRange);
		// The builder can return a layout that starts elsewhere than the requested offset. The
		// insertion index is then moved forward or back so the list stays sorted by start offset.
		if (layout.TextRange.StartOffset != offset)
		{
			offset = layout.TextRange.StartOffset;
			if ((index < this.layouts.Count) && (offset >= this.layouts[index].TextRange.EndOffset))
			{
				int nextIndex = index + 1;
				while ((nextIndex < this.layouts.Count) && (offset >= this.layouts[nextIndex].TextRange.StartOffset))
				{
					index = nextIndex;
					nextIndex++;
				}
			}
			else
			{
				int previousIndex = index - 1;
				while ((previousIndex >= 0) && (offset < this.layouts[previousIndex].TextRange.EndOffset))
				{
					index = previousIndex;
					previousIndex--;
				}
			}
		}
		// Inserting first and then pruning the layouts that follow keeps the invariant that no two
		// cached layouts overlap.
		this.layouts.Insert(index, layout);

		offset = layout.TextRange.EndOffset;
		index++;
		// Removes every later layout that starts before the new layout's end, because the new
		// layout supersedes them.
		while ((index < this.layouts.Count) && (this.layouts[index].TextRange.StartOffset < offset))
		{
			this.layouts.RemoveAt(index);
		}
		return layout;
	}

	public void ClearLayouts()
	{
		this.layouts.Clear();
	}

	public LineLayout GetLayoutAt(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraTextSpacerTag> spacerTagAggregator, int offset)
	{
		// Zero heights make GetLineRanges produce a single range. It returns none when the
		// offset's line is past the last line, and then this returns null.
		IList<TextRange> list = this.GetLineRanges(view, offset, 0d, 0d);
		if (list.Count == 1)
		{
			return this.GetOrCreateLayout(view, classificationTagAggregator, spacerTagAggregator, list[0]);
		}
		return null;
	}

	public IList<LineLayout> GetLayoutsForRange(ITextView view, ITagAggregator<IClassificationTag> classificationTagAggregator, ITagAggregator<IIntraTextSpacerTag> spacerTagAggregator, int offset, double availableHeight, double lineHeight)
	{
		List<LineLayout> list = new List<LineLayout>();
		// Each range becomes one layout, and cached layouts are reused where their start matches.
		IList<TextRange> ranges = this.GetLineRanges(view, offset, availableHeight, lineHeight);
		if (ranges.Count > 0)
		{
			foreach (TextRange textRange in ranges)
			{
				list.Add(this.GetOrCreateLayout(view, classificationTagAggregator, spacerTagAggregator, textRange));
			}
		}
		return list;
	}

	public void InvalidateLayoutsIn(TextRange textRange, int offsetDelta)
	{
		// The search starts at the first layout at or after the edit. It removes the overlapped
		// layouts before shifting, so only layouts past the edit get moved by offsetDelta.
		int index = this.FindLayoutIndex(textRange.FirstOffset);
		if (index < 0)
		{
			index = ~index;
		}
		this.RemoveOverlappingLayouts(textRange, index);
		if (offsetDelta == 0)
		{
			return;
		}
		while (index < this.layouts.Count)
		{
			this.layouts[index].ShiftOffset(offsetDelta);
			index++;
		}
	}

	public void TrimLayoutCache()
	{
		// More than 200 cached layouts drops everything rather than evicting selectively, and
		// later requests rebuild what they need.
		if (this.layouts.Count > 200)
		{
			this.ClearLayouts();
		}
	}

	/// <summary>
	/// Removes consecutive layouts starting at index while they overlap the range. It stops at the
	/// first one that does not.
	/// </summary>
	private void RemoveOverlappingLayouts(TextRange textRange, int index)
	{
		while (true)
		{
			if (index >= this.layouts.Count)
			{
				return;
			}
			TextRange layoutTextRange = this.layouts[index].TextRange;
			if (!layoutTextRange.OverlapsWith(textRange))
			{
				break;
			}
			this.layouts.RemoveAt(index);
		}
	}

	private IList<TextRange> GetLineRanges(ITextView view, int offset, double availableHeight, double lineHeight)
	{
		List<TextRange> list = new List<TextRange>();
		int count;
		// With word wrap only one line is gathered. Otherwise the count is the number of whole
		// lines that fit, at least 1. For example, availableHeight 100 and lineHeight 16 give 6.
		if (view.SyntaxEditor.IsWordWrapEnabled)
		{
			count = 1;
		}
		else
		{
			count = Math.Max(1, (int)(Math.Max(0d, availableHeight) / Math.Max(1d, lineHeight)));
		}

		// When several lines are wanted, the first cached layout at or after the offset marks
		// where gathering can stop.
		LineLayout nextLayout = null;
		if (count > 1)
		{
			int index = this.FindLayoutIndex(offset);
			if (index < 0)
			{
				index = ~index;
			}
			if (index < this.layouts.Count)
			{
				nextLayout = this.layouts[index];
			}
		}

		ICollapsedRegionManager collapsedRegionManager = view.CollapsedRegionManager;
		TextPosition textPosition = view.OffsetToPosition(offset);
		int lineIndex = textPosition.Line;
		ITextSnapshotLineCollection lines = view.CurrentSnapshot.Lines;
		while (count-- > 0)
		{
			if (lineIndex >= lines.Count)
			{
				break;
			}
			TextRange textRange = lines.GetLineTextRange(lineIndex++);
			// A range that starts just after or ends inside a collapsed region is widened to the
			// full lines of that region, so the region renders within one layout. IsDeleted on the
			// returned range signals that there is no collapsed region there.
			if (collapsedRegionManager != null)
			{
				ITextSnapshot snapshot = view.CurrentSnapshot;
				while (textRange.StartOffset > 0)
				{
					TextSnapshotRange collapsedRange = collapsedRegionManager.GetCollapsedRange(new TextSnapshotOffset(snapshot, textRange.StartOffset - 1));
					if (collapsedRange.IsDeleted)
					{
						break;
					}
					TextRange lineTextRange = lines.GetLineTextRange(lines.IndexOf(collapsedRange.StartOffset));
					textRange = new TextRange(lineTextRange.StartOffset, textRange.EndOffset);
				}
				while (textRange.EndOffset < snapshot.Length)
				{
					TextSnapshotRange collapsedRange = collapsedRegionManager.GetCollapsedRange(new TextSnapshotOffset(snapshot, textRange.EndOffset));
					if (collapsedRange.IsDeleted)
					{
						break;
					}
					lineIndex = lines.IndexOf(collapsedRange.EndOffset);
					TextRange lineTextRange = lines.GetLineTextRange(lineIndex);
					textRange = new TextRange(textRange.StartOffset, lineTextRange.EndOffset);
					// lineIndex moves past the collapsed region's last line so those lines are not
					// gathered again.
					lineIndex++;
				}
			}
			list.Add(textRange);
			// Stops once this range reaches the next cached layout, since the layouts from there
			// on already exist.
			if ((nextLayout != null) && (textRange.EndOffset + 1 >= nextLayout.TextRange.StartOffset))
			{
				break;
			}
		}
		return list;
	}

	public int LayoutCount
	{
		get
		{
			return this.layouts.Count;
		}
	}
}
