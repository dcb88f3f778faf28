// Stand-in for the syntax editor core's view services (QuaneniaSoftware.Windows.Controls.SyntaxEditor,
// .Implementation): hit-test results, the position finder and scroller of a view, the view's searcher, captured
// selections and the search options of the editor.
using System;
using System.Collections.Generic;
using System.Windows;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Searching;
using QuaneniaSoftware.Text.Tagging;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {

	/// <summary>The search options of the editor's find and replace: the search options plus the scope.</summary>
	public class EditorSearchOptions : SearchOptions, IEditorSearchOptions {

		private EditorSearchScope scope;

		public EditorSearchScope Scope {
			get { return scope; }
			set { scope = value; OnPropertyChanged("Scope"); }
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>What lies under a point of an editor view.</summary>
	internal sealed class ViewHitTestResult : IHitTestResult {

		internal ViewHitTestResult(HitTestResultType type, IEditorView view, IEditorViewLine viewLine, int offset, TextPosition position, TagSnapshotRange<IIntraTextSpacerTag> intraTextSpacerTag, Point location) {
			Type = type;
			View = view;
			ViewLine = viewLine;
			Offset = offset;
			Position = position;
			IntraTextSpacerTag = intraTextSpacerTag;
			Location = location;
		}

		public HitTestResultType Type { get; private set; }
		public IEditorView View { get; private set; }
		public IEditorViewLine ViewLine { get; private set; }
		public int Offset { get; private set; }
		public TextPosition Position { get; private set; }
		public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacerTag { get; private set; }
		public Point Location { get; private set; }
	}

	/// <summary>Finds the positions that caret moves go to, over the document's lines.</summary>
	internal sealed class PositionFinder : IEditorViewPositionFinder {

		private readonly IEditorView view;

		internal PositionFinder(IEditorView view) {
			this.view = view;
		}

		/// <summary>Moves <paramref name="delta"/> characters, into the next or previous line when allowed.</summary>
		public TextPosition GetPositionForCharacterDelta(TextPosition position, int delta, bool canMoveToOtherLines, bool allowVirtualSpace) {
			ITextSnapshot snapshot = view.CurrentSnapshot;
			int lineCount = snapshot.Lines.Count;
			int line = Math.Max(0, Math.Min(position.Line, lineCount - 1));
			int character = Math.Max(0, position.Character);
			bool virtualSpace = allowVirtualSpace || view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled;
			while (delta != 0) {
				int length = snapshot.Lines[line].Length;
				if (delta > 0) {
					if (character < length || virtualSpace) {
						character++;
					}
					else if (canMoveToOtherLines && line + 1 < lineCount) {
						line++;
						character = 0;
					}
					else
						break;
					delta--;
				}
				else {
					if (character > length && !virtualSpace)
						character = length;
					if (character > 0) {
						character--;
					}
					else if (canMoveToOtherLines && line > 0) {
						line--;
						character = snapshot.Lines[line].Length;
					}
					else
						break;
					delta++;
				}
			}
			return new TextPosition(line, character);
		}

		/// <summary>Moves <paramref name="delta"/> lines, keeping the preferred column when asked to.</summary>
		public TextPosition GetPositionForLineDelta(TextPosition position, int delta, bool keepHorizontalLocation, bool allowVirtualSpace) {
			ITextSnapshot snapshot = view.CurrentSnapshot;
			int lineCount = snapshot.Lines.Count;
			int line = Math.Max(0, Math.Min(position.Line + delta, lineCount - 1));
			int column = keepHorizontalLocation ? view.GetCharacterColumn(position) : position.Character;
			if (keepHorizontalLocation && view.Selection != null && view.SyntaxEditor.CharacterWidth > 0) {
				double preferred = view.Selection.PreferredHorizontalLocation + view.FirstVisibleX;
				if (preferred > 0)
					column = (int)Math.Round(preferred / view.SyntaxEditor.CharacterWidth);
			}
			int character = ColumnToCharacter(snapshot.Lines[line].Text, column);
			bool virtualSpace = allowVirtualSpace || view.SyntaxEditor.IsVirtualSpaceAtLineEndEnabled;
			if (!virtualSpace)
				character = Math.Min(character, snapshot.Lines[line].Length);
			return new TextPosition(line, character);
		}

		public TextPosition GetPositionForLineEnd(TextPosition position) {
			ITextSnapshot snapshot = view.CurrentSnapshot;
			int line = Math.Max(0, Math.Min(position.Line, snapshot.Lines.Count - 1));
			return new TextPosition(line, snapshot.Lines[line].Length);
		}

		private int ColumnToCharacter(string text, int column) {
			int tabSize = view.SyntaxEditor.Document != null ? Math.Max(1, view.SyntaxEditor.Document.TabSize) : 4;
			int current = 0;
			int index = 0;
			while (index < text.Length && current < column) {
				int next = text[index] == '\t' ? (current / tabSize + 1) * tabSize : current + 1;
				if (next > column && next - column > column - current)
					break;
				current = next;
				index++;
			}
			return index + Math.Max(0, column - current);
		}
	}

	/// <summary>Scrolls an editor view by lines and characters.</summary>
	internal sealed class Scroller : IEditorViewScroller {

		private readonly IEditorView view;

		internal Scroller(IEditorView view) {
			this.view = view;
		}

		public void ScrollVerticallyByLine(int lineDelta) {
			TextPosition first = view.FirstVisiblePosition;
			view.FirstVisiblePosition = new TextPosition(Math.Max(0, first.Line + lineDelta), 0);
		}

		public void ScrollHorizontallyByCharacter(int characterDelta) {
			view.FirstVisibleX = Math.Max(0, view.FirstVisibleX + (int)Math.Round(characterDelta * Math.Max(1, view.SyntaxEditor.CharacterWidth)));
		}

		public void ScrollToPosition(TextPosition position) {
			view.FirstVisiblePosition = position;
		}
	}

	/// <summary>Finds and replaces text in an editor view, from the caret, in the document or the selection.</summary>
	internal sealed class EditorViewSearcher : IEditorViewSearcher {

		private readonly IEditorView view;

		internal EditorViewSearcher(IEditorView view) {
			this.view = view;
		}

		private TextRange GetSearchRange(IEditorSearchOptions options) {
			if (options.Scope == EditorSearchScope.Selection && !view.Selection.IsZeroLength)
				return view.Selection.TextRange.NormalizedTextRange;
			return TextRange.Deleted;
		}

		/// <summary>Selects the next match after the selection (before it, searching up) and returns it.</summary>
		public ISearchResultSet FindNext(IEditorSearchOptions options) {
			if (options == null) throw new ArgumentNullException("options");
			TextRange selectionRange = view.Selection.TextRange.NormalizedTextRange;
			int startOffset = options.SearchUp ? selectionRange.StartOffset : selectionRange.EndOffset;
			TextRange searchRange = GetSearchRange(options);
			if (!searchRange.IsDeleted)
				startOffset = options.SearchUp ? searchRange.EndOffset : searchRange.StartOffset;
			ISearchResultSet resultSet = view.CurrentSnapshot.FindNext(options, startOffset, true, searchRange);
			if (resultSet.Results.Count > 0) {
				TextRange found = resultSet.Results[0].TextRange;
				view.Selection.SelectRange(options.SearchUp ? new TextRange(found.EndOffset, found.StartOffset) : found);
			}
			return resultSet;
		}

		/// <summary>Replaces the selection when it is a match, then finds the next match.</summary>
		public ISearchResultSet ReplaceNext(IEditorSearchOptions options) {
			if (options == null) throw new ArgumentNullException("options");
			SearchResultSet result = new SearchResultSet();
			TextRange selectionRange = view.Selection.TextRange.NormalizedTextRange;
			if (!selectionRange.IsZeroLength) {
				ISearchResultSet matches = TextSearcher.FindAll(view.CurrentSnapshot, options, selectionRange);
				foreach (ISearchResult match in matches.Results) {
					if (match.TextRange == selectionRange) {
						view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.TextReplacement, selectionRange, match.ReplaceText, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
						result.Results.Add(match);
						view.Selection.StartOffset = selectionRange.StartOffset + (match.ReplaceText ?? string.Empty).Length;
						break;
					}
				}
			}
			ISearchResultSet next = FindNext(options);
			if (result.Results.Count == 0)
				return next;
			return result;
		}

		/// <summary>Replaces every match in the document (or the selection) in one undoable change.</summary>
		public ISearchResultSet ReplaceAll(IEditorSearchOptions options) {
			if (options == null) throw new ArgumentNullException("options");
			ITextSnapshot snapshot = view.CurrentSnapshot;
			ISearchResultSet resultSet = TextSearcher.FindAll(snapshot, options, GetSearchRange(options));
			if (resultSet.Results.Count == 0)
				return resultSet;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.TextReplacement, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, OffsetDelta = TextChangeOffsetDelta.SequentialOnly });
			foreach (ISearchResult match in resultSet.Results)
				change.ReplaceText(match.TextRange, match.ReplaceText);
			change.Apply();
			return resultSet;
		}
	}

	/// <summary>A captured selection, put back by selecting the same range in the same mode.</summary>
	internal sealed class EditorViewSelectionState : IEditorViewSelectionState {

		private readonly IEditorView view;
		private readonly TextPositionRange positionRange;
		private readonly SelectionModes mode;

		internal EditorViewSelectionState(IEditorView view, TextRange textRange, int virtualLine, int virtualColumn, int lastVirtualLine, int lastVirtualColumn, SelectionModes mode) {
			this.view = view;
			this.mode = mode;
			TextPosition start = view.OffsetToPosition(textRange.StartOffset);
			TextPosition end = view.OffsetToPosition(textRange.EndOffset);
			int lineCount = view.CurrentSnapshot.Lines.Count;
			start = virtualLine > 0 ? new TextPosition(lineCount + virtualLine - 1, virtualColumn) : new TextPosition(start.Line, start.Character + virtualColumn);
			end = lastVirtualLine > 0 ? new TextPosition(lineCount + lastVirtualLine - 1, lastVirtualColumn) : new TextPosition(end.Line, end.Character + lastVirtualColumn);
			positionRange = new TextPositionRange(start, end);
		}

		public void Restore() {
			view.Selection.SelectRange(positionRange, mode);
		}
	}
}
