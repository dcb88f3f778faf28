using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {

	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Changes the selected text to be lower case.
	/// </summary>
	public class MakeLowercaseAction : ChangeCharacterCasingAction {
		protected override CharacterCasing Casing { get { return CharacterCasing.Lower; } }
	}

}
