/*
 * Removes horizontal whitespace, either inside every selected range or around the caret. With a
 * non-empty selection, Execute batches the work between BeginUpdate and EndUpdate and hands all
 * selected ranges to DeleteWhitespaceSegments. That method first scans the ranges. If any range
 * holds two adjacent whitespace characters, every range has its runs collapsed; otherwise every
 * non-newline whitespace character is deleted. All edits go into one text change, and the captured
 * selection is restored only when that change applies. With no selection, the whitespace run
 * around the caret on its line is removed, or trimmed to one character.
 */
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/// <summary>
	/// Deletes the horizontal whitespace surrounding the caret.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
	public class DeleteHorizontalWhitespaceAction : EditActionBase {

		/// <summary>
		/// Read has already advanced, so the character sits at reader.Offset - 1; for a range " a
		/// b" starting at 0, offsets 0 and 2 are queued.
		/// </summary>
		private static void DeleteAllWhitespace(ITextBufferReader reader, TextRange scopeRange, ITextChange change) {
			reader.Offset = scopeRange.StartOffset;
			while (reader.Offset < scopeRange.EndOffset) {
				char ch = reader.Read();
				if (ch == '\n')
					continue;

				if (char.IsWhiteSpace(ch))
					change.DeleteText(reader.Offset - 1, 1);
			}
		}

		private static bool DeleteWhitespaceSegments(ITextSnapshot snapshot, TextRange[] deleteRanges, ITextChangeOptions options) {
			options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
			ITextChange change = snapshot.CreateTextChange(TextChangeTypes.Delete, options);
			// One reader is shared by every helper, and each helper repositions it to its own
			// range start.
			ITextBufferReader bufferReader = snapshot.GetReader(0).BufferReader;
			bool hasConsecutiveWhitespace = false;

			// Look for runs of more than one whitespace character
			foreach (TextRange segmentRange in deleteRanges) {
				bufferReader.Offset = segmentRange.StartOffset;
				// Scanning stops at the first range with a run, and that answer decides the mode
				// for all ranges.
				hasConsecutiveWhitespace |= HasConsecutiveWhitespace(bufferReader, segmentRange);
				if (hasConsecutiveWhitespace)
					break;
			}

			if (hasConsecutiveWhitespace) {
				foreach (TextRange segmentRange in deleteRanges) {
					CollapseWhitespace(bufferReader, segmentRange, change);
				}
			}
			else {
				foreach (TextRange segmentRange in deleteRanges) {
					DeleteAllWhitespace(bufferReader, segmentRange, change);
				}
			}

			// Apply changes
			return change.Apply();
		}

		/// <summary>
		/// Either a newline or a non-whitespace character resets the flag, so "a \tb" returns true
		/// at the tab while "a \nb" returns false.
		/// </summary>
		private static bool HasConsecutiveWhitespace(ITextBufferReader reader, TextRange scopeRange) {
			reader.Offset = scopeRange.StartOffset;
			bool previousIsWhitespace = false;
			while (reader.Offset < scopeRange.EndOffset) {
				char ch = reader.Read();

				if (ch == '\n') {
					previousIsWhitespace = false;
					continue;
				}

				if (!char.IsWhiteSpace(ch)) {
					previousIsWhitespace = false;
					continue;
				}

				if (previousIsWhitespace)
					return true;

				previousIsWhitespace = true;
			}

			return false;
		}

		/// <summary>
		/// atLineStart begins true, so a run at the start of the range is handled like one at a
		/// line start. When a run ends, its length is (reader.Offset - 1) - startOffset; for "  a"
		/// starting at 0, reading 'a' gives 3 - 1 - 0 = 2, and offsets 0 to 2 are deleted.
		/// </summary>
		private static void CollapseWhitespace(ITextBufferReader reader, TextRange scopeRange, ITextChange change) {
			reader.Offset = scopeRange.StartOffset;
			bool inWhitespace = false;
			int startOffset = reader.Offset;
			bool atLineStart = true;

			while (reader.Offset < scopeRange.EndOffset) {
				char ch = reader.Read();

				if ((ch != '\n') && char.IsWhiteSpace(ch)) {
					inWhitespace = true;
					continue;
				}

				if (inWhitespace) {
					if (atLineStart || (ch == '\n')) {
						// Whitespace at the start or end of a line is deleted
						change.DeleteText(startOffset, (reader.Offset - 1) - startOffset);
					}
					else if (reader.GetSubstring(startOffset, 1) != "") {
						// Whitespace between other characters is replaced
						change.ReplaceText(startOffset, (reader.Offset - 1) - startOffset, " ");
					}
				}

				atLineStart = (ch == '\n');
				inWhitespace = false;
				startOffset = reader.Offset;
			}

			// A run that reaches the end of the range is deleted; reader.Offset is already past
			// its last character.
			if (inWhitespace)
				change.DeleteText(startOffset, reader.Offset - startOffset);
		}

		/// <summary>
		/// Executes the action on a specific view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> to execute the action on.</param>
		public override void Execute(IEditorView view) {
			if (view.Selection.Length > 0) {
				try {
					// EndUpdate is in the finally block, so the update batch is closed even if the
					// deletion throws.
					view.SyntaxEditor.BeginUpdate();

					// The state is captured before any edit so that it can be reapplied once the
					// change succeeds.
					IEditorViewSelectionState selectionState = view.Selection.CaptureState();
					if (DeleteWhitespaceSegments(view.CurrentSnapshot, view.Selection.GetTextRanges(), new EditorViewTextChangeOptions(view) { CheckReadOnly = true }))
						selectionState.Restore();
					return;
				}
				finally {
					view.SyntaxEditor.EndUpdate();
				}
			}

			int startOffset;
			int endOffset;

			endOffset = startOffset = view.Selection.EndOffset;

			ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(startOffset);

			// Move to the beginning of the scope
			while (!reader.IsAtSnapshotLineStart) {
				if (!char.IsWhiteSpace(reader.PeekCharacterReverse()))
					break;
				reader.ReadCharacterReverse();
				startOffset = reader.Offset;
			}
			bool atSnapshotLineStart = reader.IsAtSnapshotLineStart;

			// Move to the end of the scope
			reader.Offset = endOffset;
			while (!reader.IsAtSnapshotLineEnd) {
				if (!char.IsWhiteSpace(reader.PeekCharacter()))
					break;
				reader.ReadCharacter();
				endOffset = reader.Offset;
			}
			bool atSnapshotLineEnd = reader.IsAtSnapshotLineEnd;

			// Neither side had whitespace next to the caret.
			if (startOffset >= endOffset)
				return;

			if (atSnapshotLineStart || atSnapshotLineEnd) {
				TextRange deleteRange = new TextRange(startOffset, endOffset);
				view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, deleteRange.FirstOffset, deleteRange.AbsoluteLength, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
			}
			else {
				// An interior run of one character is left as is; for "a   b" with the caret at 2,
				// the run spans 1 to 4, and offsets 2 to 4 are deleted, leaving one space.
				if (endOffset - startOffset <= 1)
					return;

				// Leave a single whitespace character between the surrounding text
				TextRange deleteRange = new TextRange(startOffset + 1, endOffset);
				view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Delete, deleteRange.FirstOffset, deleteRange.AbsoluteLength, new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
			}
		}

	}

}
