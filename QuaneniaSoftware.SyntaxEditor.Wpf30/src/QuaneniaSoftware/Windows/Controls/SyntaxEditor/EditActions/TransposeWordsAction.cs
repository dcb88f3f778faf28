/*
 * Swaps the word at or before the caret with the next word after it. A snapshot reader first walks
 * back to the nearest word whose first character is a letter or digit and records its range. It
 * then walks forward to the next such word, and returns without editing if either search finds
 * none. Both swaps are built as one text change on the same snapshot and applied inside an update
 * batch.
 */
using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that swaps the current word and next word.
	/// </summary>
	public class TransposeWordsAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			TextRange currentWordRange;
			TextRange nextWordRange;

			ITextSnapshotReader snapshotReader = view.CurrentSnapshot.GetReader(view.Selection.EndOffset);

			// If the caret's word starts with punctuation or whitespace, the loop steps back word
			// by word until a word starts with a letter or digit, or the snapshot start is
			// reached.
			snapshotReader.GoToCurrentWordStart();
			if (!char.IsLetterOrDigit(snapshotReader.Character))
			{
				while (!snapshotReader.IsAtSnapshotStart)
				{
					snapshotReader.GoToPreviousWordStart();
					if (char.IsLetterOrDigit(snapshotReader.Character))
						break;
				}
			}

			// Checked again because the loop can stop at the snapshot start on a non-word
			// character.
			if (!char.IsLetterOrDigit(snapshotReader.Character))
				return;
			int offset = snapshotReader.Offset;
			snapshotReader.GoToCurrentWordEnd();
			currentWordRange = new TextRange(offset, snapshotReader.Offset);
			snapshotReader.GoToNextWordStart();

			// Mirrors the backward search, stepping forward until a word starting with a letter or
			// digit is found or the snapshot end is reached.
			if (!char.IsLetterOrDigit(snapshotReader.Character))
			{
				while (!snapshotReader.IsAtSnapshotEnd)
				{
					snapshotReader.GoToNextWordStart();
					if (char.IsLetterOrDigit(snapshotReader.Character))
						break;
				}
			}

			if (!char.IsLetterOrDigit(snapshotReader.Character))
				return;
			offset = snapshotReader.Offset;
			snapshotReader.GoToCurrentWordEnd();
			nextWordRange = new TextRange(offset, snapshotReader.Offset);

			try
			{
				view.SyntaxEditor.BeginUpdate();

				EditorViewTextChangeOptions options;
				ITextChange change = snapshotReader.Snapshot.CreateTextChange(TextChangeTypes.TransposeWords,
					options = new EditorViewTextChangeOptions(view) { CheckReadOnly = true });

				// The replace shifts later text by the length difference, so the insert offset
				// adds it. For "ab cde", current is [0,2) and next is [3,6). Deleting gives "ab ",
				// replacing gives "cde ", and inserting "ab" at 3+(3-2)=4 gives "cde ab".
				change.DeleteText(nextWordRange);
				change.ReplaceText(currentWordRange, snapshotReader.Snapshot.GetSubstring(nextWordRange, LineTerminator.CarriageReturnNewline));
				change.InsertText(nextWordRange.StartOffset + (nextWordRange.Length - currentWordRange.Length), snapshotReader.Snapshot.GetSubstring(currentWordRange, LineTerminator.CarriageReturnNewline));

				change.Apply();
			}
			finally
			{
				// EndUpdate runs in finally so the batch is closed even if building or applying
				// the change throws.
				view.SyntaxEditor.EndUpdate();
			}
		}
	}
}
