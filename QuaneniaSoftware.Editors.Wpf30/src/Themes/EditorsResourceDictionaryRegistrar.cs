namespace QuaneniaSoftware.Windows.Controls.Editors.Themes {

	using QuaneniaSoftware.Windows.Themes;

	/// <summary>
	/// Registers the themed resource dictionaries of the Editors assembly with the <see cref="ThemeManager"/>.
	/// </summary>
	public class EditorsAssemblyThemedResourceDictionaryRegistrar : AssemblyThemedResourceDictionaryRegistrar {

		private static bool isRegistered;

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorsAssemblyThemedResourceDictionaryRegistrar"/> class.
		/// </summary>
		public EditorsAssemblyThemedResourceDictionaryRegistrar() {
		}

		/// <summary>
		/// Registers the themed resource dictionaries, once per application.
		/// </summary>
		public override void Register() {
			if (isRegistered)
				return;

			isRegistered = true;

			ThemeManager.Register(CommonThemeName.AeroNormalColor.ToString(), "", typeof(EditorsAeroNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Classic.ToString(), "", typeof(EditorsClassicDictionary));
			ThemeManager.Register(CommonThemeName.Generic.ToString(), "", typeof(EditorsClassicDictionary));
			ThemeManager.Register(CommonThemeName.LunaHomestead.ToString(), "", typeof(EditorsLunaHomesteadDictionary));
			ThemeManager.Register(CommonThemeName.LunaMetallic.ToString(), "", typeof(EditorsLunaMetallicDictionary));
			ThemeManager.Register(CommonThemeName.LunaNormalColor.ToString(), "", typeof(EditorsLunaNormalColorDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Black.ToString(), "", typeof(EditorsOffice2007BlackDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Blue.ToString(), "", typeof(EditorsOffice2007BlueDictionary));
			ThemeManager.Register(CommonThemeName.Office2007Silver.ToString(), "", typeof(EditorsOffice2007SilverDictionary));
			ThemeManager.Register(CommonThemeName.RoyaleNormalColor.ToString(), "", typeof(EditorsRoyaleNormalColorDictionary));
		}

	}

	/// <summary>
	/// Provides the base class for the themed resource dictionaries of the Editors assembly.
	/// </summary>
	public abstract class EditorsBaseDictionary : ThemedResourceDictionary {

		/// <summary>
		/// The name of the group of the Editors dictionaries.
		/// </summary>
		public const string GroupName = "Editors";

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorsBaseDictionary"/> class.
		/// </summary>
		protected EditorsBaseDictionary() {
		}

		/// <summary>
		/// Gets the name of the group to which this dictionary belongs.
		/// </summary>
		public override string Group {
			get {
				return EditorsBaseDictionary.GroupName;
			}
		}

	}

}
