/*
 * Inverts the letter casing of the selected text, or of the one character after the caret when
 * nothing is selected. It then replaces that text in one update batch and reselects the original
 * range and mode. Uppercase letters become lowercase, other letters become uppercase, and every
 * other character is copied unchanged, using the current culture.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Text;
using System.Globalization;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
	/// <summary>
	/// An edit action that toggles character casing.
	/// </summary>
	public class ToggleCharacterCasingAction : EditActionBase
	{
		/// <summary>
		/// Executes the edit action.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/>.</param>
		public override void Execute(IEditorView view)
		{
			// Saved before the empty-selection case widens the selection to one character, so a
			// bare caret is a bare caret again afterwards.
			TextPositionRange selectionPositionRange = view.Selection.PositionRange;
			SelectionModes selectionMode = view.Selection.Mode;

			bool selectInsertedText = false;
			if (view.Selection.Length != 0)
				selectInsertedText = true;
			else
			{
				// With no selection there is nothing to toggle at the end of the snapshot or on a
				// virtual character, so the method returns without editing.
				if ((view.Selection.EndOffset == view.CurrentSnapshot.Length) || (view.IsVirtualCharacter(view.Selection.EndPosition, false)))
					return;
				view.Selection.SelectRange(new TextRange(view.Selection.EndOffset, view.Selection.EndOffset + 1));
			}

			string selectedText = view.SelectedText;
			StringBuilder stringBuilder = new StringBuilder();
			foreach (char ch in selectedText)
			{
				char c;
				// For example, "aB1" becomes "Ab1": 'B' is upper and becomes 'b', 'a' is a
				// non-upper letter and becomes 'A', and '1' is copied.
				if (char.IsUpper(ch))
					c = char.ToLower(ch, CultureInfo.CurrentCulture);
				else
				{
					if (char.IsLetter(ch))
						c = char.ToUpper(ch, CultureInfo.CurrentCulture);
					else
					{
						stringBuilder.Append(ch);
						continue;
					}
				}
				stringBuilder.Append(c);
			}

			try
			{
				view.SyntaxEditor.BeginUpdate();

				if (view.ReplaceSelectedText(TextChangeTypes.ToggleCase, stringBuilder.ToString(),
					new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false, SelectInsertedText = selectInsertedText }))
				{
					// The original range and mode are reapplied only when the replace reports
					// success.
					view.Selection.SelectRange(selectionPositionRange, selectionMode);
				}
			}
			finally
			{
				view.SyntaxEditor.EndUpdate();
			}
		}
	}
}
