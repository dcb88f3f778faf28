/*
 * Holds the layout of one document line range as one TextViewLineLayout per formatted TextLine,
 * which supports lookup by offset, shifting after edits and disposal. The constructor lays the
 * TextLines out end to end by character offset and gives them a shared transform. The cache relies
 * on TextRange and ShiftOffset to keep its list sorted and aligned with the document.
 */
using System;
using QuaneniaSoftware.Text;
using System.Collections.Generic;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;
using System.Globalization;
using System.Windows.Media.TextFormatting;

internal class LineLayout : DisposableObject, ITextRangeProvider
{
	private TextRange textRange;

	private LineLayoutCollection lineLayouts = new LineLayoutCollection();

	internal LineLayout(double width, TextRange textRange, IList<TextLine> textLines, LineLayoutOptions options, IList<IntraTextSpacer> spacers)
	{
		// The stored range ends one past the given range. For example, [10,20) becomes [10,21), so
		// lookups at the line's end offset still fall inside this layout.
		this.textRange = new TextRange(textRange.StartOffset, textRange.EndOffset + 1);
		int characterOffset = 0;
		for (int i = 0; i < textLines.Count; i++)
		{
			TextViewLineLayout textViewLineLayout = new TextViewLineLayout(i, characterOffset, i == textLines.Count - 1, width, textRange, textLines[i], options, spacers);
			this.lineLayouts.Add(textViewLineLayout);
			// Each line's start is the sum of the character lengths of the lines before it.
			characterOffset += textViewLineLayout.TextSourceCharacterRange.Length;
		}
		// With no TextLines, one empty line marked as last is still added. This means LineLayouts
		// is not empty after construction.
		if (textLines.Count == 0)
		{
			TextViewLineLayout item = new TextViewLineLayout(0, characterOffset, true, width, textRange, null, options, spacers);
			this.lineLayouts.Add(item);
		}
		this.ApplyTransforms();
	}

	private void ApplyTransforms()
	{
		// Every line layout receives this same transform instance.
		TextViewLineTransform textViewLineTransform = new TextViewLineTransform(1, 0.5);
		foreach (TextViewLineLayout item in this.lineLayouts)
		{
			item.Transform = textViewLineTransform;
		}
	}

	/// <summary>
	/// The same binary search as the cache uses, over the line layouts. It returns a hit index or
	/// the complemented insertion index, and -1 when the offset is before the first item.
	/// </summary>
	private static int FindLineIndex(IIndexedTextRangeProviderCollection collection, int offset)
	{
		int result = 0;
		int left = 0;
		int right = collection.GetCount() - 1;
		while (left <= right)
		{
			result = (left + right) / 2;
			TextRange textRange = collection.GetItem(result).TextRange;
			if (textRange.Contains(offset))
			{
				return result;
			}
			TextRange textRange2 = collection.GetItem(result).TextRange;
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
		TextRange textRange3 = collection.GetItem(right).TextRange;
		if (offset >= textRange3.EndOffset)
		{
			return ~(right + 1);
		}
		return ~right;
	}

	public void ShiftOffset(int offsetDelta)
	{
		// Moves this layout's range and every line layout's range by the same delta, so offsets
		// stay consistent after an edit before this line.
		this.textRange = new TextRange(this.textRange.StartOffset + offsetDelta, this.textRange.EndOffset + offsetDelta);
		foreach (TextViewLineLayout item in this.lineLayouts)
		{
			item.ShiftRange(offsetDelta);
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Child line layouts are disposed and the list cleared only on an explicit dispose.
		if (disposing)
		{
			foreach (TextViewLineLayout item in this.lineLayouts)
			{
				item.Dispose();
			}
			this.lineLayouts.Clear();
		}
		base.Dispose(disposing);
	}

	public TextViewLineLayout GetLineLayoutAt(int offset)
	{
		int index = 0;
		// Binary search is used only past 15 lines, and a linear scan from the start is used below
		// that. Either way the scan continues forward from the chosen index.
		if (this.lineLayouts.Count > 15)
		{
			index = LineLayout.FindLineIndex(this.lineLayouts, offset);
			if (index < 0)
			{
				index = ~index;
			}
		}
		for (int lineIndex = index; lineIndex < this.lineLayouts.Count; lineIndex++)
		{
			TextViewLineLayout textViewLineLayout = this.lineLayouts[lineIndex];
			TextRange lineTextRange = textViewLineLayout.TextRange;
			if (lineTextRange.Contains(offset))
			{
				return textViewLineLayout;
			}
			// A zero-length line contains no offsets, so it matches only an offset equal to its
			// start.
			if (lineTextRange.IsZeroLength && (lineTextRange.StartOffset == offset))
			{
				return textViewLineLayout;
			}
		}
		// An offset not found in any line falls back to the last line layout.
		return this.lineLayouts[this.lineLayouts.Count - 1];
	}

	public IList<TextViewLineLayout> LineLayouts
	{
		get
		{
			return this.lineLayouts;
		}
	}

	public TextRange TextRange
	{
		get
		{
			return this.textRange;
		}
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.CurrentCulture, Module.a(";+*&/*123zb2\"bp<#;p", 2), this.textRange);
	}
}
