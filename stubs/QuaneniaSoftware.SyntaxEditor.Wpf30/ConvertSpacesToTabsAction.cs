// Stand-in for the syntax editor core's ConvertSpacesToTabsAction (QuaneniaSoftware.Windows.Controls.SyntaxEditor
// .EditActions), which 054's TabifySelectedLinesAction calls: runs of spaces that reach a tab stop become tabs.
using System;
using System.Text;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>Converts the spaces of the selected lines to tabs.</summary>
	public class ConvertSpacesToTabsAction : EditActionBase {

		/// <summary>
		/// Replaces, in each range, the runs of spaces (and tabs) that reach a tab stop by tabs; only the leading
		/// whitespace of each line when <paramref name="leadingOnly"/>. Returns whether the text changed.
		/// </summary>
		public static bool ConvertSpacesToTabsInRanges(ITextSnapshot snapshot, TextRange[] textRanges, ITextChangeOptions options, int tabSize, bool leadingOnly) {
			if (snapshot == null) throw new ArgumentNullException("snapshot");
			tabSize = Math.Max(1, tabSize);
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Indent, options);
			foreach (TextRange textRange in textRanges) {
				TextRange range = textRange.NormalizedTextRange;
				int firstLine = snapshot.Lines.IndexOf(range.StartOffset);
				int lastLine = snapshot.Lines.IndexOf(range.EndOffset);
				for (int lineIndex = firstLine; lineIndex <= lastLine; lineIndex++) {
					ITextSnapshotLine line = snapshot.Lines[lineIndex];
					string text = line.Text;
					int column = 0;
					int index = 0;
					while (index < text.Length) {
						char ch = text[index];
						if (ch != ' ' && ch != '\t') {
							if (leadingOnly)
								break;
							column++;
							index++;
							continue;
						}
						int runStart = index;
						int runStartColumn = column;
						while (index < text.Length && (text[index] == ' ' || text[index] == '\t')) {
							column = text[index] == '\t' ? (column / tabSize + 1) * tabSize : column + 1;
							index++;
						}
						string replacement = GetTabbedWhitespace(runStartColumn, column, tabSize);
						if (replacement != text.Substring(runStart, index - runStart))
							change.ReplaceText(line.StartOffset + runStart, index - runStart, replacement);
					}
				}
			}
			return change.Apply();
		}

		private static string GetTabbedWhitespace(int startColumn, int endColumn, int tabSize) {
			StringBuilder result = new StringBuilder();
			int column = startColumn;
			while ((column / tabSize + 1) * tabSize <= endColumn) {
				result.Append('\t');
				column = (column / tabSize + 1) * tabSize;
			}
			result.Append(' ', endColumn - column);
			return result.ToString();
		}

		public override void Execute(IEditorView view) {
			IEditorDocument document = view.SyntaxEditor.Document;
			ConvertSpacesToTabsInRanges(view.CurrentSnapshot, view.Selection.GetTextRanges(), new EditorViewTextChangeOptions(view) { CheckReadOnly = true, RetainSelection = true }, document.TabSize, false);
		}
	}
}
