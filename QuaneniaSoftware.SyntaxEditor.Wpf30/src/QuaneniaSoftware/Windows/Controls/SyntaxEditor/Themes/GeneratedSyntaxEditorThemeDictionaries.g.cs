using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes {
	/// <summary>
	/// Represents the base class for color theme dictionaries.
	/// </summary>
	public abstract class SyntaxEditorBaseDictionary : QuaneniaSoftware.Windows.Themes.ThemedResourceDictionary {
		public const string GroupName = "SyntaxEditor";
		public override string Group {
			get {
				return SyntaxEditorBaseDictionary.GroupName;
			}
		}
	}
}
