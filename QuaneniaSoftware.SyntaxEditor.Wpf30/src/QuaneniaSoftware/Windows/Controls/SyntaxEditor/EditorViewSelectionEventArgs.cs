#region Imports

using System.Diagnostics.CodeAnalysis;

#endregion

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>
	/// Provides information about a selection event in an <see cref="IEditorView"/>.
	/// </summary>
	public class EditorViewSelectionEventArgs : System.Windows.RoutedEventArgs {
		
		// Fields
		private int caretCharacterColumn;
		private QuaneniaSoftware.Text.TextPosition caretPosition;
		private QuaneniaSoftware.Text.TextPosition lastCaretPosition;
		private IEditorView view;

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewSelectionEventArgs"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> associated with the event.</param>
		/// <param name="lastCaretPosition">The active position of the caret before the event.</param>
		public EditorViewSelectionEventArgs(IEditorView view, QuaneniaSoftware.Text.TextPosition lastCaretPosition) {
			this.View = view;
			this.CaretPosition = view.Selection.EndPosition;
			this.CaretCharacterColumn = view.GetCharacterColumn(this.CaretPosition);
            this.LastCaretPosition = lastCaretPosition;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewSelectionEventArgs"/> class.
		/// </summary>
		/// <param name="args">The original event arguments.</param>
		internal EditorViewSelectionEventArgs(EditorViewSelectionEventArgs args) {
			this.View = args.View;
			this.CaretPosition = args.CaretPosition;
			this.CaretCharacterColumn = args.CaretCharacterColumn;
			this.LastCaretPosition = args.LastCaretPosition;
		}

		/// <summary>
		/// Gets the character column of the current caret position in the <see cref="QuaneniaSoftware.Text.ITextSnapshot"/>.
        /// </summary>
        /// <value>An integer value reflecting the zero-based character column of the current caret position in the <see cref="QuaneniaSoftware.Text.ITextSnapshot"/>.</value>
		/// <remarks>
		/// This value differs from <see cref="CaretPosition"/>'s <see cref="QuaneniaSoftware.Text.TextPosition.Character"/> because of tab characters and characters that have double width.
        /// </remarks>
		public int CaretCharacterColumn {
            get { return this.caretCharacterColumn; }
            private set { this.caretCharacterColumn = value; }
        }
		
		/// <summary>
		/// Gets the current display character column of the current caret position in the <see cref="IEditorView"/>.
		/// </summary>
        /// <value>An integer value reflecting the current display character column of the current caret position in the <see cref="IEditorView"/>.</value>
		/// <remarks>
		/// This value is a one-based index for display to the end user.  It should only be
		/// used for output to the end user as it differs from <see cref="CaretCharacterColumn"/> because of tab characters and characters that have double width.
        /// </remarks>
		public int CaretDisplayCharacterColumn {
            get { return this.CaretCharacterColumn + 1; }
        }

		/// <summary>
		/// Gets the current display position of the current caret position in the <see cref="IEditorView"/>.
		/// </summary>
        /// <value>A <see cref="QuaneniaSoftware.Text.TextPosition"/> reflecting the current display position of the current caret position in the <see cref="IEditorView"/>.</value>
		/// <remarks>
		/// This value is a one-based index for display to the end user.  It should only be
        /// used for display to the end user because it differs from <see cref="CaretPosition"/> because of tab characters and characters that have double width.
        /// </remarks>
		public QuaneniaSoftware.Text.TextPosition CaretDisplayPosition {
			get {
                return new QuaneniaSoftware.Text.TextPosition(this.CaretPosition.Line + 1, this.CaretPosition.Character + 1);
			}
		}

		/// <summary>
		/// Gets a <see cref="TextPosition"/> reflecting the current caret position.
		/// </summary>
        /// <value>An <see cref="QuaneniaSoftware.Text.TextPosition"/> reflecting the current caret position.</value>
		public QuaneniaSoftware.Text.TextPosition CaretPosition {
			get { return this.caretPosition; }
			private set { this.caretPosition = value;}
		}

		/// <summary>
		/// Returns a <see cref="TextPosition"/> reflecting the position of the caret before the event was fired.
		/// </summary>
        /// <value>An <see cref="QuaneniaSoftware.Text.TextPosition"/> reflecting the position of the caret before the event was fired.</value>
		public QuaneniaSoftware.Text.TextPosition LastCaretPosition {
			get { return this.lastCaretPosition; }
			private set { this.lastCaretPosition = value; }
		}

		/// <summary>
		/// Gets the associated <see cref="IEditorView"/>.
		/// </summary>
        /// <value>An <see cref="IEditorView"/> reflecting the associated <see cref="IEditorView"/>.</value>
		public IEditorView View {
            get { return this.view; }
            private set { this.view = value; }
        }
	}
}
