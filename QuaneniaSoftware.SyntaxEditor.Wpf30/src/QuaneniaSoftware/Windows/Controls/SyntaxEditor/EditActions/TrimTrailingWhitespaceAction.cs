/*
 * Removes whitespace that comes before a newline or runs to the end of a scanned range. It works
 * on every range of a non-empty selection, or on the caret's line when the selection is empty. A
 * private helper scans each range with one buffer reader and records deletions into a single text
 * change, which the other overload creates and applies. For a selection, the selection state is
 * captured and restored when the change applies; for a caret, RetainSelection is set instead.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that trims trailing whitespace.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Whitespace")]
	public class TrimTrailingWhitespaceAction : EditActionBase
	{
		/// <summary>
		/// Tracks where the current whitespace run starts; a newline or non-whitespace character
		/// resets it, deleting the run first when a newline ends it. For "ab  \ncd", the run starts
		/// at 2, reading '\n' at 4 leaves Offset at 5, and 5-1-2=2 characters are deleted at 2.
		/// </summary>
		private static void FindAndTrimTrailingWhitespace(ITextBufferReader reader, TextRange textRange, ITextChange textChange)
		{
			char ch;
			bool hasTrailingWhitespace;
			int whitespaceStartOffset;
			reader.Offset = textRange.StartOffset;
			hasTrailingWhitespace = false;
			whitespaceStartOffset = reader.Offset;

			while (reader.Offset < textRange.EndOffset)
			{
				ch = reader.Read();
				// '\n' is tested first because Char.IsWhiteSpace('\n') is true; without it,
				// newlines would join the run and be deleted.
				if ((ch == '\n') || (!Char.IsWhiteSpace(ch)))
				{
					if ((hasTrailingWhitespace) && (ch == '\n'))
						textChange.DeleteText(whitespaceStartOffset, reader.Offset - 1 - whitespaceStartOffset);
					hasTrailingWhitespace = false;
					whitespaceStartOffset = reader.Offset;
				}
				else
					hasTrailingWhitespace = true;
			}

			// A run that lasts to the range end is trimmed as well, which covers a range with no
			// '\n' inside it, such as a line's text range.
			if (hasTrailingWhitespace)
				textChange.DeleteText(whitespaceStartOffset, reader.Offset - whitespaceStartOffset);
		}

		private static bool FindAndTrimTrailingWhitespace(ITextSnapshot snapshot, TextRange[] textRanges, ITextChangeOptions origTextChangeOptions)
		{
			#region Prepare TextChangeOptions
			
			// This sets the property on the caller's options object itself, so the caller's
			// options change too.
			origTextChangeOptions.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;

			#endregion

			var textChange = snapshot.CreateTextChange(TextChangeTypes.TrimTrailingWhitespace, origTextChangeOptions);
			// One reader serves every range; the helper resets its Offset to each range's start.
			var searchReader = snapshot.GetReader(0).BufferReader;

			foreach (var textRange in textRanges)
				FindAndTrimTrailingWhitespace(searchReader, textRange, textChange);

			// The result tells the caller whether the change was applied, which decides whether
			// the selection is restored.
			return textChange.Apply();
		}

		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			if (view.Selection.Length > 0)
			{
				try
				{
					view.SyntaxEditor.BeginUpdate();
					var initialSelection = view.Selection.CaptureState();

					var snapshot = view.CurrentSnapshot;
					var textRanges = view.Selection.GetTextRanges();

					// Prepare options
					var options = new EditorViewTextChangeOptions(view);
					options.CheckReadOnly = true;

					if (FindAndTrimTrailingWhitespace(snapshot, textRanges, options))
						initialSelection.Restore();
				}
				finally
				{
					view.SyntaxEditor.EndUpdate();
				}
			}
			else
			{
				// Access the line containing the caret
				var line = view.CurrentSnapshot.Lines[view.CurrentSnapshot.Lines.IndexOf(view.Selection.EndOffset)];

				// An empty line has nothing to trim, so no change is created.
				if (line.Length > 0)
				{
					// Prepare options
					var snapshot = view.CurrentSnapshot;
					var textRanges = new[] { line.TextRange };
					var options = new EditorViewTextChangeOptions(view);
					options.CheckReadOnly = true;
					// RetainSelection keeps the caret in place here instead of capturing and
					// restoring a selection state.
					options.RetainSelection = true;

					FindAndTrimTrailingWhitespace(snapshot, textRanges, options);
				}
			}
		}
	}
}
