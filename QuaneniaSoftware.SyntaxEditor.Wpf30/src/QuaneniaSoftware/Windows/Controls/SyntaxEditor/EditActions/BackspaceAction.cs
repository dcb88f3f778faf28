/*
 * Handles the backspace key in five cases, checked in order. A non-empty selection is deleted.
 * When both selection ends map to the same offset but are different positions, the start is moved
 * to the first position. At document offset zero there is nothing to do. A caret in virtual space
 * past the line end is moved left over that space. Otherwise the text just before the caret is
 * removed as a single Backspace change.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class BackspaceAction : EditActionBase
    {
        public override void Execute(IEditorView view)
        {
            TextRange normalizedTextRange = view.Selection.TextRange.NormalizedTextRange;
            if (normalizedTextRange.Length != 0)
            {
                view.DeleteSelectedText(TextChangeTypes.Delete, new EditorViewTextChangeOptions(view)
                {
                    CheckReadOnly = true
                });
                return;
            }
            if (!view.Selection.IsZeroLength)
            {
                view.Selection.StartPosition = view.Selection.FirstPosition;
                return;
            }
            // An empty range at offset 0 means the caret is at the very start of the document, so
            // there is nothing before it to remove.
            if (normalizedTextRange.EndOffset == 0)
            {
                return;
            }
            // A non-empty fill string means the caret sits in virtual space. Only the caret moves
            // and no text is deleted.
            string text = view.GetVirtualCharacterFillString(view.Selection.EndPosition, true);
            if (!string.IsNullOrEmpty(text))
            {
                int columnsToRemove = 1;
                // Fill ending in a space steps back one column; any other fill steps back a whole
                // TabSize. Example: column 12 with TabSize 4 moves to column 8. Math.Max keeps the
                // column at zero or above.
                if (!text.EndsWith(" ", StringComparison.OrdinalIgnoreCase))
                {
                    columnsToRemove = view.SyntaxEditor.Document.TabSize;
                }
                view.Selection.StartPosition = new TextPosition(view.Selection.EndPosition.Line, Math.Max(0, view.Selection.EndPosition.Character - columnsToRemove));
                return;
            }
            // Deletes from the offset returned by Helper.a up to the caret, and always at least
            // one character. Example: caret at offset 10 and a result of 8 gives length 2,
            // removing offsets 8 and 9. A result of 10 or more still gives length 1.
            int length = Math.Max(1, normalizedTextRange.EndOffset - Helper.a(view, new TextSnapshotOffset(view.CurrentSnapshot, normalizedTextRange.EndOffset - 1), true));
            view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Backspace, normalizedTextRange.EndOffset - length, length, new EditorViewTextChangeOptions(view)
            {
                CheckReadOnly = true
            });
        }
    }
}
