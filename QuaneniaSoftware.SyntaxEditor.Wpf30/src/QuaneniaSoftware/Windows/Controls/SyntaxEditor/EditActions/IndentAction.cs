using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Indents the selected lines.
	/// </summary>
	public class IndentAction : EditActionBase {

		/////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Gets the whitespace for an indent.
		/// </summary>
		/// <param name="view">A reference to the editor view.</param>
		/// <param name="offset">The offset at which the indent is inserted, or <c>-1</c> for a whole indent.</param>
		/// <returns>The whitespace to insert to indent or pad an entire line.</returns>
		internal static string GetIndentString(IEditorView view, int offset) {
			if (view == null) return new string('\t', 1);

			// Use spaces when tabs are converted
			if (view.SyntaxEditor.Document.AutoConvertTabsToSpaces) {
				// Pad up to the next tab stop
				if (offset != -1) {
					var position = view.OffsetToPosition(offset);
					return new string(' ', view.SyntaxEditor.Document.TabSize - view.GetCharacterColumn(position) % view.SyntaxEditor.Document.TabSize);
				} else {
					// A whole tab of spaces
					return new string(' ', view.SyntaxEditor.Document.TabSize);
				}
			}

			// Default indent
			return "\t";
		}

		#region ApplyDocumentChange --------------------------------------------
		private static Boolean ApplyDocumentChange(ITextSnapshot snapshot, TextRange[] ranges, ITextChangeOptions options, String addText) {

			// Create a change
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Indent, options);
			ITextBufferReader reader = snapshot.GetReader(0).BufferReader;

			// Add the indent before each non-empty line
			foreach (TextRange range in ranges) {

				reader.Offset = range.StartOffset;
				while (reader.Offset < range.EndOffset) {
					if (reader.Peek() != '\n')
						change.InsertText(reader.Offset, addText);
					reader.ReadThrough('\n', range.EndOffset);
				}
			}
			return change.Apply();
		}
		#endregion
		#region Execute --------------------------------------------------------
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		public override void Execute(IEditorView view) {

			List<TextRange> ranges = new List<TextRange>();
			String addText = GetIndentString(view, -1);

			Boolean blockMode = false;
			if (view.Selection.Mode == SelectionModes.Block) {
				TextPositionRange positionRange = view.Selection.PositionRange;
				if (positionRange.Lines > 1) {
					// Indent each range of the block
					ranges.AddRange(view.Selection.GetTextRanges());
					blockMode = true;
				}
			}

			if (!blockMode) {
				TextPosition firstPosition = view.Selection.FirstPosition;
				TextPosition lastPosition = view.Selection.LastPosition;

				// Lines are indented when they are totally selected
				if ((firstPosition.Line < lastPosition.Line) && (lastPosition.Character == 0)) {

					// Make the last position be on the prior line
					lastPosition = new TextPosition(lastPosition.Line - 1, 0);
				}

				TextRange range = new TextRange(view.GetViewLine(firstPosition).StartOffset, view.GetViewLine(lastPosition).EndOffset);
				ranges.Add(range);
			}

			// See if we need to modify the document
			if (ranges.Count > 0) {
				view.SyntaxEditor.BeginUndoUnit();
				try {
					IEditorViewSelectionState selectionState = view.Selection.CaptureState();

					// Create the document change
					if (ApplyDocumentChange(view.CurrentSnapshot, ranges.ToArray(), new EditorViewTextChangeOptions(view) { CheckReadOnly = true }, addText)) {
						// Restore the selection after the change
						selectionState.Restore();
					}
				} finally {
					view.SyntaxEditor.EndUndoUnit();
				}
			}
		}
		#endregion
	}
}
