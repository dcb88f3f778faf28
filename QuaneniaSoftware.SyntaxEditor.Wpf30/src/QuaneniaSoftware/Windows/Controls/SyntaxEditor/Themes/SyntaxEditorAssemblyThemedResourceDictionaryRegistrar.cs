/*
 * Registers this assembly's theme resource dictionaries with ThemeManager, pairing each common
 * theme name with a dictionary type under this assembly's name. A static flag makes every Register
 * call after the first do nothing, whichever instance makes it.
 */
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes {
	/// <summary>
	/// Represents a concrete implementation of the <see cref="AssemblyThemedResourceDictionaryRegistrar"/> type specific to this assembly.
	/// </summary>
	public class SyntaxEditorAssemblyThemedResourceDictionaryRegistrar : AssemblyThemedResourceDictionaryRegistrar {
		
		/// <summary>
		/// Static, so one flag is shared by all registrar instances in the AppDomain.
		/// </summary>
		private static bool isRegistered;

		/// <summary>
		/// Registers the themes.
		/// </summary>
		public override void Register() {
			if (!isRegistered) {
				// The flag is set before any registration, so if one of the calls below throws,
				// later Register calls will not retry.
				isRegistered = true;

				ThemeManager.Register(CommonThemeName.Aero.ToString(), GetAssemblyName(), typeof(SyntaxEditorAeroNormalColorDictionary));
				ThemeManager.Register(CommonThemeName.Classic.ToString(), GetAssemblyName(), typeof(SyntaxEditorClassicDictionary));
				// ExplorerClassic reuses the Classic dictionary type, so both theme names resolve
				// to the same resources.
				ThemeManager.Register(CommonThemeName.ExplorerClassic.ToString(), GetAssemblyName(), typeof(SyntaxEditorClassicDictionary));
				ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), GetAssemblyName(), typeof(SyntaxEditorLunaHomesteadDictionary));
				ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), GetAssemblyName(), typeof(SyntaxEditorLunaMetallicDictionary));
				ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), GetAssemblyName(), typeof(SyntaxEditorLunaNormalColorDictionary));
				ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), GetAssemblyName(), typeof(SyntaxEditorOffice2007BlackDictionary));
				ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), GetAssemblyName(), typeof(SyntaxEditorOffice2007BlueDictionary));
				ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), GetAssemblyName(), typeof(SyntaxEditorOffice2007SilverDictionary));
				ThemeManager.Register(CommonThemeName.RoyaleNormalColor.ToString(), GetAssemblyName(), typeof(SyntaxEditorRoyaleNormalColorDictionary));
			}
		}
		
	}

}
