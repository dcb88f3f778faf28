/*
 * Builds WPF outline geometries that highlight a span of text in an editor view by turning each
 * line's text bounds into pixel-aligned rectangles, bridging vertically adjacent lines, and
 * outlining the union. The two range builders share one pipeline: copy the visible lines plus one
 * neighbour above and below, collect per-line TextBounds, and add a RectangleGeometry for each
 * bound with a valid Y. They then pass the collected bounds to CombineRectsIntoPolygons, which
 * repositions an invalid first or last line and adds bridging rectangles before the path is frozen
 * and outlined. The height builder instead returns one wide band.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation
{
	internal static class SpanGeometryBuilder
	{
		internal static Geometry CreatePositionRangeGeometry(IEditorView view, TextPositionRange range)
		{
			// Normalizing puts the earlier position first, so FirstPosition and StartPosition
			// below are the top-left end of the range.
			range.Normalize();
			if (range.IsZeroLength)
			{
				return null;
			}
			IList<IEditorViewLine> visibleViewLines = new List<IEditorViewLine>(view.VisibleViewLines);
			if (visibleViewLines.Count == 0)
			{
				return null;
			}
			// One extra line above and below the viewport is added so shapes that run past the
			// visible edges still get a neighbour to join with.
			IEditorViewLine editorViewLine = visibleViewLines[0].PreviousLine;
			if (editorViewLine != null)
			{
				visibleViewLines.Insert(0, editorViewLine);
			}
			editorViewLine = visibleViewLines[visibleViewLines.Count - 1].NextLine;
			if (editorViewLine != null)
			{
				visibleViewLines.Add(editorViewLine);
			}
			PathGeometry pathGeometry = new PathGeometry();
			pathGeometry.FillRule = FillRule.Nonzero;
			IList<IList<TextBounds>> boundsList = new List<IList<TextBounds>>();
			TextPosition firstPosition = range.FirstPosition;
			TextPosition lastPosition = range.LastPosition;
			IEditorViewLine firstViewLine = view.GetViewLine(firstPosition);
			IEditorViewLine lastViewLine = view.GetViewLine(lastPosition);
			TextBounds firstCharacterBounds = firstViewLine.GetCharacterBounds(firstPosition);
			TextBounds lastCharacterBounds = lastViewLine.GetCharacterBounds(lastPosition);
			// The caret-side edge of a character depends on flow direction: Left for left-to-right
			// text, Right otherwise; rounding to int keeps column edges on whole pixels.
			int firstX = (int)Math.Round(firstCharacterBounds.IsLeftToRight ? firstCharacterBounds.Left : firstCharacterBounds.Right);
			int lastX = (int)Math.Round(lastCharacterBounds.IsLeftToRight ? lastCharacterBounds.Left : lastCharacterBounds.Right);
			Range xRange = new Range(firstX, lastX);
			xRange.Normalize();
			// When both ends share an x coordinate, the column has no width, so a fixed range
			// starting at zero is used instead.
			if (xRange.Length == 0)
			{
				xRange = new Range(0, 3578000);
			}
			foreach (IEditorViewLine visibleLine in visibleViewLines)
			{
				// Lines outside the range are skipped, except a line ending in a hard break on the
				// start line whose end lies before the start character; it is still drawn, clipped
				// to the x range.
				if (!range.IntersectsWith(new TextPositionRange(visibleLine.StartPosition, visibleLine.EndPosition)))
				{
					if (!visibleLine.HasHardLineBreak)
					{
						continue;
					}
					TextPosition endPosition = visibleLine.EndPosition;
					if (endPosition.Line != range.StartPosition.Line || endPosition.Character >= range.StartPosition.Character)
					{
						continue;
					}
				}
				// Each line is clipped to the same x range, so every line gets the same horizontal
				// extent and the result forms a column.
				TextPositionRange lineRange = new TextPositionRange(visibleLine.LocationToPosition(xRange.Min, LocationToPositionAlgorithm.BestFit, true), visibleLine.LocationToPosition(xRange.Max, LocationToPositionAlgorithm.BestFit, true));
				IList<TextBounds> lineBounds = visibleLine.GetTextBounds(lineRange);
				if (lineBounds.Count > 0)
				{
					boundsList.Add(lineBounds);
					foreach (TextBounds bounds in lineBounds)
					{
						if (bounds.IsYValid)
						{
							// Rounding and adding 0.5 puts edges on half-pixel coordinates, and
							// width and height lose one pixel; e.g. Left 10.3, Right 50.6, Top 20,
							// Height 16 gives Rect(10.5, 20.5, 40, 15).
							Rect rect = new Rect(Math.Round(bounds.Left) + 0.5, Math.Round(bounds.Top) + 0.5, Math.Max(0.0, Math.Round(bounds.Right) - Math.Round(bounds.Left) - 1.0), Math.Max(0.0, Math.Round(bounds.Height - 1.0)));
							RectangleGeometry rectangleGeometry = new RectangleGeometry();
							rectangleGeometry.Rect = rect;
							rectangleGeometry.Freeze();
							pathGeometry.AddGeometry(rectangleGeometry);
						}
					}
				}
			}
			// The collected bounds still include lines whose Y is invalid; they are only used to
			// build bridges, since they added no rectangle above.
			SpanGeometryBuilder.CombineRectsIntoPolygons(pathGeometry, boundsList);
			pathGeometry.Freeze();
			// Nonzero fill unions overlapping rectangles, and GetOutlinedPathGeometry reduces them
			// to a single outline.
			return pathGeometry.GetOutlinedPathGeometry();
		}

		internal static Geometry CreateTextRangeGeometry(IEditorView view, ITextRangeProvider range, bool extendToEdgesOfSingleLine)
		{
			if (range == null)
			{
				throw new ArgumentNullException(nameof(range));
			}
			TextRange textRange = range.TextRange;
			if (textRange.IsZeroLength)
			{
				return null;
			}
			IList<IEditorViewLine> visibleViewLines = new List<IEditorViewLine>(view.VisibleViewLines);
			if (visibleViewLines.Count == 0)
			{
				return null;
			}
			IEditorViewLine editorViewLine = visibleViewLines[0].PreviousLine;
			if (editorViewLine != null)
			{
				visibleViewLines.Insert(0, editorViewLine);
			}
			editorViewLine = visibleViewLines[visibleViewLines.Count - 1].NextLine;
			if (editorViewLine != null)
			{
				visibleViewLines.Add(editorViewLine);
			}
			PathGeometry pathGeometry = new PathGeometry();
			pathGeometry.FillRule = FillRule.Nonzero;
			IList<IList<TextBounds>> boundsList = new List<IList<TextBounds>>();
			foreach (IEditorViewLine visibleLine in visibleViewLines)
			{
				if (textRange.IntersectsWith(visibleLine.TextRange))
				{
					IList<TextBounds> lineBounds = visibleLine.GetTextBounds(textRange);
					if (lineBounds.Count > 0)
					{
						if (extendToEdgesOfSingleLine)
						{
							TextBounds textBounds = lineBounds[0];
							// A range that starts on an earlier line and whose first bound begins
							// at x 0 is pushed one pixel left, so the left border sits outside the
							// view.
							if (textBounds.Left == 0.0 && textRange.StartOffset < visibleLine.StartOffset)
							{
								textBounds = new TextBounds(-1.0, textBounds.Top, textBounds.Width + 1.0, textBounds.Height, textBounds.FlowDirection);
								lineBounds[0] = textBounds;
							}
							// When the range continues past this line's end, the shape is
							// stretched to a fixed far right edge: a single bound is widened in
							// place, otherwise a new bound is added from the line-end character.
							if (textRange.EndOffset > visibleLine.EndOffset)
							{
								if (lineBounds.Count == 1)
								{
									lineBounds[0] = new TextBounds(textBounds.Left, textBounds.Top, 1000000.0 - textBounds.Left, textBounds.Height, textBounds.FlowDirection);
								}
								else
								{
									TextBounds characterBounds = visibleLine.GetCharacterBounds(visibleLine.EndOffset);
									lineBounds.Add(new TextBounds(characterBounds.Left, characterBounds.Top, 1000000.0 - characterBounds.Left, characterBounds.Height, characterBounds.FlowDirection));
								}
							}
						}
						boundsList.Add(lineBounds);
						foreach (TextBounds bounds in lineBounds)
						{
							if (bounds.IsYValid)
							{
								Rect rect = new Rect(Math.Round(bounds.Left) + 0.5, Math.Round(bounds.Top) + 0.5, Math.Max(0.0, Math.Round(bounds.Right) - Math.Round(bounds.Left) - 1.0), Math.Max(0.0, Math.Round(bounds.Height - 1.0)));
								RectangleGeometry rectangleGeometry = new RectangleGeometry();
								rectangleGeometry.Rect = rect;
								rectangleGeometry.Freeze();
								pathGeometry.AddGeometry(rectangleGeometry);
							}
						}
					}
				}
			}
			SpanGeometryBuilder.CombineRectsIntoPolygons(pathGeometry, boundsList);
			pathGeometry.Freeze();
			return pathGeometry.GetOutlinedPathGeometry();
		}

		internal static Geometry CreateTextRangeHeightGeometry(IEditorView view, ITextRangeProvider range)
		{
			if (range == null)
			{
				throw new ArgumentNullException(nameof(range));
			}
			TextRange textRange = range.TextRange;
			if (textRange.IsZeroLength)
			{
				return null;
			}
			IList<IEditorViewLine> visibleViewLines = new List<IEditorViewLine>(view.VisibleViewLines);
			if (visibleViewLines.Count == 0)
			{
				return null;
			}
			// Infinite seeds let Min and Max take the first intersecting line's edges; if none
			// intersect, both stay infinite and null is returned.
			double top = double.PositiveInfinity;
			double bottom = double.NegativeInfinity;
			foreach (IEditorViewLine editorViewLine in visibleViewLines)
			{
				if (textRange.IntersectsWith(editorViewLine.TextRange))
				{
					Rect bounds = editorViewLine.Bounds;
					top = Math.Min(top, bounds.Top);
					bottom = Math.Max(bottom, bounds.Bottom);
				}
			}
			if (double.IsInfinity(top) || double.IsInfinity(bottom))
			{
				return null;
			}
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			// The band starts at -1 and spans every intersecting line; lines from 0 to 16 and 16
			// to 32 give Rect(-1, 0.5, 1000000, 31).
			rectangleGeometry.Rect = new Rect(-1.0, top + 0.5, 1000000.0, bottom - top - 1.0);
			rectangleGeometry.Freeze();
			return rectangleGeometry.GetOutlinedPathGeometry();
		}

		private static void CombineRectsIntoPolygons(PathGeometry pathGeometry, IList<IList<TextBounds>> boundsList)
		{
			SpanGeometryBuilder.TrimLinesToEnds(boundsList);
			SpanGeometryBuilder.TrimLinesToBeginnings(boundsList);
			// Bridges need at least two lines, so zero or one line is left as is.
			if (boundsList.Count <= 1)
			{
				return;
			}
			int i = 1;
			while (i < boundsList.Count)
			{
				IList<TextBounds> lineBounds = boundsList[i];
				IList<TextBounds> previousLineBounds = boundsList[i - 1];
				// Lines are joined only when the previous line's first bound ends exactly where
				// this line's first bound begins.
				if (previousLineBounds != null && previousLineBounds[0].Bottom == lineBounds[0].Top)
				{
					int previousIndex = 0;
					int j = 0;
					// Both lines' bounds are walked in order of their Right edges, like a merge:
					// the bound that ends first is advanced, and both when they end together.
					while (previousIndex < previousLineBounds.Count && j < lineBounds.Count)
					{
						Rect previousRect = previousLineBounds[previousIndex].Rect;
						if (previousRect.IntersectsWith(lineBounds[j].Rect))
						{
							Rect rect = DispatcherHelper.IntersectRects(previousLineBounds[previousIndex].Rect, lineBounds[j].Rect);
							// The overlap is snapped like the main rectangles, then grown one
							// pixel up and one down so it covers the gap left by each line's
							// one-pixel-shorter rectangle.
							rect.Width = Math.Max(0.0, Math.Round(rect.Right) - Math.Round(rect.Left) - 1.0);
							rect.Height += 2.0;
							rect.X = Math.Round(rect.X) + 0.5;
							rect.Y -= 1.0;
							RectangleGeometry rectangleGeometry = new RectangleGeometry();
							rectangleGeometry.Rect = rect;
							rectangleGeometry.Freeze();
							pathGeometry.AddGeometry(rectangleGeometry);
						}
						if (lineBounds[j].Right == previousLineBounds[previousIndex].Right)
						{
							previousIndex++;
							j++;
						}
						else if (lineBounds[j].Right > previousLineBounds[previousIndex].Right)
						{
							previousIndex++;
						}
						else
						{
							j++;
						}
					}
				}
				i++;
			}
		}

		private static void TrimLinesToBeginnings(IList<IList<TextBounds>> lineBoundsList)
		{
			// Only a last line whose first bound has an invalid Y is moved, and only when the line
			// before it has a valid Y.
			if (lineBoundsList.Count <= 0 || lineBoundsList[lineBoundsList.Count - 1].Count <= 0 || lineBoundsList[lineBoundsList.Count - 1][0].IsYValid)
			{
				return;
			}
			IList<TextBounds> list = lineBoundsList[lineBoundsList.Count - 1];
			lineBoundsList.RemoveAt(lineBoundsList.Count - 1);
			double num = double.NaN;
			if (lineBoundsList.Count > 0 && lineBoundsList[lineBoundsList.Count - 1].Count > 0 && lineBoundsList[lineBoundsList.Count - 1][0].IsYValid)
			{
				num = lineBoundsList[lineBoundsList.Count - 1][0].Bottom;
			}
			if (double.IsNaN(num))
			{
				return;
			}
			for (int i = list.Count - 1; i >= 0; i--)
			{
				TextBounds textBounds = list[i];
				Rect rect = textBounds.Rect;
				// Each bound keeps its x and height but starts at the previous line's bottom,
				// placing it directly below that line.
				rect.Y = num;
				list[i] = new TextBounds(rect, textBounds.FlowDirection);
			}
			lineBoundsList.Add(list);
		}

		private static void TrimLinesToEnds(IList<IList<TextBounds>> lineBoundsList)
		{
			// Mirror of TrimLinesToBeginnings for the first line: it is moved only when its Y is
			// invalid and the next line's Y is valid.
			if (lineBoundsList.Count <= 0 || lineBoundsList[0].Count <= 0 || lineBoundsList[0][0].IsYValid)
			{
				return;
			}
			IList<TextBounds> list = lineBoundsList[0];
			lineBoundsList.RemoveAt(0);
			double num = double.NaN;
			if (lineBoundsList.Count > 0 && lineBoundsList[0].Count > 0 && lineBoundsList[0][0].IsYValid)
			{
				// The new top is the next line's Y minus this line's height; e.g. a next line at Y
				// 32 and height 16 gives 16, directly above it.
				num = lineBoundsList[0][0].Y - list[0].Height;
			}
			if (double.IsNaN(num))
			{
				return;
			}
			for (int i = list.Count - 1; i >= 0; i--)
			{
				TextBounds textBounds = list[i];
				Rect rect = textBounds.Rect;
				rect.Y = num;
				list[i] = new TextBounds(rect, textBounds.FlowDirection);
			}
			lineBoundsList.Insert(0, list);
		}
	}
}
