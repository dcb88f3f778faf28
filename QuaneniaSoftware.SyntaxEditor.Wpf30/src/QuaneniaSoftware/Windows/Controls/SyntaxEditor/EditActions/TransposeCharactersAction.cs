using System.Windows.Controls;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that swaps the current character and the previous character, swallowing whitespace.
	/// </summary>
	public class TransposeCharactersAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			ITextSnapshotReader reader = view.CurrentSnapshot.GetReader(view.Selection.EndOffset);

			if (!reader.IsAtSnapshotLineStart)
			{
				if (reader.IsAtSnapshotLineEnd)
				{
					reader.ReadCharacterReverse();
					if (reader.IsAtSnapshotLineStart)
						return;
				}
			}
			else
			{
				if (reader.IsAtSnapshotLineEnd)
					return;
				reader.ReadCharacter();
				if (reader.IsAtSnapshotLineEnd)
					return;
			}

			int offset = reader.Offset;
			view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.TransposeCharacters, offset - 1, 2, reader.Snapshot[offset].ToString() + reader.Snapshot[offset - 1].ToString(), new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
		}
	}
}
