namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Appends the selected text to the clipboard.
	/// </summary>
	public class CopyAndAppendToClipboardAction : CopyToClipboardAction {

		/////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Gets whether the copied text is appended to the text already on the clipboard.
		/// </summary>
		protected override bool Append {
			get { return true; }
		}

	}

}
