using QuaneniaSoftware.Text;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Changes the selected text to be capitalized.
	/// </summary>
	public class CapitalizeAction : ChangeCharacterCasingAction {
		protected override CharacterCasing Casing { get { return CharacterCasing.Proper; } }
	}

}
