using QuaneniaSoftware.Windows.Themes;
using System;
using System.Globalization;
using System.Reflection;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes {
	/// <summary>
	/// Represents a base, inherited theme resource dictionary.
	/// </summary>
	public sealed class SyntaxEditorClassicDictionary : SyntaxEditorCommonDictionary {
		
		private static SyntaxEditorClassicDictionary instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>The singleton instance.</value>
		public static SyntaxEditorClassicDictionary Instance {
			get {
				if (instance == null)
					instance = new SyntaxEditorClassicDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Gets the location <see cref="Uri"/> of the assembly-linked resource.
		/// </summary>
		/// <value>The location <see cref="Uri"/> of the assembly-linked resource.</value>
		public override Uri LocationUri {
			get { return new Uri(String.Format(CultureInfo.InvariantCulture, "/{0};component/Themes/Classic/Default.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative); }
		}

		/// <summary>
		/// Gets the name of the theme.
		/// </summary>
		/// <value>The name of the theme.</value>
		public override string Theme {
			get { return CommonThemeName.Classic.ToString(); }
		}

	}

}
