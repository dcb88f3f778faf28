using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Globalization;
using System.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Changes the casing of the actively selected text.
	/// </summary>
	public abstract class ChangeCharacterCasingAction : EditActionBase {

		protected abstract CharacterCasing Casing { get; }

		/////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="view">The instance of <see cref="IEditorView" /> that is targeted for the edit action.</param>
		public override void Execute(IEditorView view) {

			var positionRange = view.Selection.PositionRange;
			SelectionModes selectionMode = view.Selection.Mode;

			// If there is no selection
			String newText;
			Boolean selected = false;
			if (view.Selection.Length == 0) {

				// Quit at the end of the document
				if (view.Selection.EndOffset == view.CurrentSnapshot.Length)
					return;
				if (view.IsVirtualCharacter(positionRange.EndPosition, false))
					return;

				// Select the next character
				view.Selection.SelectRange(new TextRange(view.Selection.EndOffset, view.Selection.EndOffset + 1));
			}
			else
				selected = true;

			// Change the selected text
			newText = view.SelectedText;
			switch (Casing) {
				case CharacterCasing.Lower:
					newText = newText.ToLower(CultureInfo.CurrentCulture);
					break;
				case CharacterCasing.Upper:
					newText = newText.ToUpper(CultureInfo.CurrentCulture);
					break;
				default: {
					// Get whether the character before the selection is a letter
					Boolean capitalizeNext = true;
					if (view.Selection.FirstOffset > 0)
						capitalizeNext = !Char.IsLetter(view.CurrentSnapshot[view.Selection.FirstOffset - 1]);

					// Capitalize the first letter of each word
					Char c;
					StringBuilder b = new StringBuilder();
					String text = newText;
					for (Int32 i = 0; i < text.Length; i++) {
						c = text[i];
						if (Char.IsLetter(c)) {
							if (capitalizeNext) {
								capitalizeNext = false;
								b.Append(Char.ToUpper(c, CultureInfo.CurrentCulture));
							}
							else
								b.Append(c);
						}
						else {
							capitalizeNext = true;
							b.Append(c);
						}
					}
					newText = b.ToString();
					break;
				}
			}

			view.SyntaxEditor.BeginUndoUnit();
			try {
				if (view.ReplaceSelectedText(TextChangeTypes.ChangeCase, newText, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false })) {

					// Look for a selection to restore
					if (selected) {
						view.Selection.SelectRange(positionRange, selectionMode);
					}
				}
			}
			finally {
				view.SyntaxEditor.EndUndoUnit();
			}
		}

	}

}
