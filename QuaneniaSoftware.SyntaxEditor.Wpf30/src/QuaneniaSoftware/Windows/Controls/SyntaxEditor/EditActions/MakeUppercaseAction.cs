using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Changes the selected text to be upper case.
	/// </summary>
	public class MakeUppercaseAction : ChangeCharacterCasingAction {
		protected override CharacterCasing Casing { get { return CharacterCasing.Upper; } }
	}

}
