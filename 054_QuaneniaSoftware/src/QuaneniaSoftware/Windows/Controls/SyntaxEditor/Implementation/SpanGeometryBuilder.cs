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
			IList<IList<TextBounds>> list = new List<IList<TextBounds>>();
			TextPosition firstPosition = range.FirstPosition;
			TextPosition lastPosition = range.LastPosition;
			IEditorViewLine viewLine = view.GetViewLine(firstPosition);
			IEditorViewLine viewLine2 = view.GetViewLine(lastPosition);
			TextBounds characterBounds = viewLine.GetCharacterBounds(firstPosition);
			TextBounds textBounds = viewLine2.GetCharacterBounds(lastPosition);
			int num = (int)Math.Round(characterBounds.IsLeftToRight ? characterBounds.Left : characterBounds.Right);
			int num2 = (int)Math.Round(textBounds.IsLeftToRight ? textBounds.Left : textBounds.Right);
			Range range2 = new Range(num, num2);
			range2.Normalize();
			bool flag = range2.Length == 0;
			if (flag)
			{
				range2 = new Range(0, 3578000);
			}
			foreach (IEditorViewLine editorViewLine2 in visibleViewLines)
			{
				if (!range.IntersectsWith(new TextPositionRange(editorViewLine2.StartPosition, editorViewLine2.EndPosition)))
				{
					if (!editorViewLine2.HasHardLineBreak)
					{
						continue;
					}
					TextPosition endPosition = editorViewLine2.EndPosition;
					if (endPosition.Line != range.StartPosition.Line || endPosition.Character >= range.StartPosition.Character)
					{
						continue;
					}
				}
				TextPositionRange range3 = new TextPositionRange(editorViewLine2.LocationToPosition((double)range2.Min, LocationToPositionAlgorithm.BestFit, true), editorViewLine2.LocationToPosition((double)range2.Max, LocationToPositionAlgorithm.BestFit, true));
				IList<TextBounds> textBounds2 = editorViewLine2.GetTextBounds(range3);
				if (textBounds2.Count > 0)
				{
					list.Add(textBounds2);
					foreach (TextBounds textBounds3 in textBounds2)
					{
						if (textBounds3.IsYValid)
						{
							Rect rect = new Rect(Math.Round(textBounds3.Left) + 0.5, Math.Round(textBounds3.Top) + 0.5, Math.Max(0.0, Math.Round(textBounds3.Right) - Math.Round(textBounds3.Left) - 1.0), Math.Max(0.0, Math.Round(textBounds3.Height - 1.0)));
							RectangleGeometry rectangleGeometry = new RectangleGeometry();
							rectangleGeometry.Rect = rect;
							RectangleGeometry rectangleGeometry2 = rectangleGeometry;
							rectangleGeometry2.Freeze();
							pathGeometry.AddGeometry(rectangleGeometry2);
						}
					}
				}
			}
			SpanGeometryBuilder.CombineRectsIntoPolygons(pathGeometry, list);
			pathGeometry.Freeze();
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
			IList<IList<TextBounds>> list = new List<IList<TextBounds>>();
			foreach (IEditorViewLine editorViewLine2 in visibleViewLines)
			{
				if (textRange.IntersectsWith(editorViewLine2.TextRange))
				{
					IList<TextBounds> list2 = editorViewLine2.GetTextBounds(textRange);
					if (list2.Count > 0)
					{
						if (extendToEdgesOfSingleLine)
						{
							TextBounds textBounds = list2[0];
							if (textBounds.Left == 0.0 && textRange.StartOffset < editorViewLine2.StartOffset)
							{
								textBounds = new TextBounds(-1.0, textBounds.Top, textBounds.Width + 1.0, textBounds.Height, textBounds.FlowDirection);
								list2[0] = textBounds;
							}
							if (textRange.EndOffset > editorViewLine2.EndOffset)
							{
								if (list2.Count == 1)
								{
									list2[0] = new TextBounds(textBounds.Left, textBounds.Top, 1000000.0 - textBounds.Left, textBounds.Height, textBounds.FlowDirection);
								}
								else
								{
									TextBounds characterBounds = editorViewLine2.GetCharacterBounds(editorViewLine2.EndOffset);
									list2.Add(new TextBounds(characterBounds.Left, characterBounds.Top, 1000000.0 - characterBounds.Left, characterBounds.Height, characterBounds.FlowDirection));
								}
							}
						}
						list.Add(list2);
						foreach (TextBounds textBounds2 in list2)
						{
							if (textBounds2.IsYValid)
							{
								Rect rect = new Rect(Math.Round(textBounds2.Left) + 0.5, Math.Round(textBounds2.Top) + 0.5, Math.Max(0.0, Math.Round(textBounds2.Right) - Math.Round(textBounds2.Left) - 1.0), Math.Max(0.0, Math.Round(textBounds2.Height - 1.0)));
								RectangleGeometry rectangleGeometry = new RectangleGeometry();
								rectangleGeometry.Rect = rect;
								RectangleGeometry rectangleGeometry2 = rectangleGeometry;
								rectangleGeometry2.Freeze();
								pathGeometry.AddGeometry(rectangleGeometry2);
							}
						}
					}
				}
			}
			SpanGeometryBuilder.CombineRectsIntoPolygons(pathGeometry, list);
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
			double num = double.PositiveInfinity;
			double num2 = double.NegativeInfinity;
			foreach (IEditorViewLine editorViewLine in visibleViewLines)
			{
				if (textRange.IntersectsWith(editorViewLine.TextRange))
				{
					Rect bounds = editorViewLine.Bounds;
					num = Math.Min(num, bounds.Top);
					num2 = Math.Max(num2, bounds.Bottom);
				}
			}
			if (double.IsInfinity(num) || double.IsInfinity(num2))
			{
				return null;
			}
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			rectangleGeometry.Rect = new Rect(-1.0, num + 0.5, 1000000.0, num2 - num - 1.0);
			RectangleGeometry rectangleGeometry2 = rectangleGeometry;
			rectangleGeometry2.Freeze();
			return rectangleGeometry2.GetOutlinedPathGeometry();
		}

		private static void CombineRectsIntoPolygons(PathGeometry pathGeometry, IList<IList<TextBounds>> boundsList)
		{
			SpanGeometryBuilder.TrimLinesToEnds(boundsList);
			SpanGeometryBuilder.TrimLinesToBeginnings(boundsList);
			if (boundsList.Count <= 1)
			{
				return;
			}
			int i = 1;
			while (i < boundsList.Count)
			{
				IList<TextBounds> list = boundsList[i];
				IList<TextBounds> list2 = boundsList[i - 1];
				if (list2 != null && list2[0].Bottom == list[0].Top)
				{
					int num = 0;
					int j = 0;
					while (num < list2.Count && j < list.Count)
					{
						Rect previousRect = list2[num].Rect;
						if (previousRect.IntersectsWith(list[j].Rect))
						{
							Rect rect = DispatcherHelper.IntersectRects(list2[num].Rect, list[j].Rect);
							rect.Width = Math.Max(0.0, Math.Round(rect.Right) - Math.Round(rect.Left) - 1.0);
							rect.Height += 2.0;
							rect.X = Math.Round(rect.X) + 0.5;
							rect.Y -= 1.0;
							RectangleGeometry rectangleGeometry = new RectangleGeometry();
							rectangleGeometry.Rect = rect;
							RectangleGeometry rectangleGeometry2 = rectangleGeometry;
							rectangleGeometry2.Freeze();
							pathGeometry.AddGeometry(rectangleGeometry2);
						}
						if (list[j].Right == list2[num].Right)
						{
							num++;
							j++;
						}
						else if (list[j].Right > list2[num].Right)
						{
							num++;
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
				rect.Y = num;
				list[i] = new TextBounds(rect, textBounds.FlowDirection);
			}
			lineBoundsList.Add(list);
		}

		private static void TrimLinesToEnds(IList<IList<TextBounds>> lineBoundsList)
		{
			if (lineBoundsList.Count <= 0 || lineBoundsList[0].Count <= 0 || lineBoundsList[0][0].IsYValid)
			{
				return;
			}
			IList<TextBounds> list = lineBoundsList[0];
			lineBoundsList.RemoveAt(0);
			double num = double.NaN;
			if (lineBoundsList.Count > 0 && lineBoundsList[0].Count > 0 && lineBoundsList[0][0].IsYValid)
			{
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
