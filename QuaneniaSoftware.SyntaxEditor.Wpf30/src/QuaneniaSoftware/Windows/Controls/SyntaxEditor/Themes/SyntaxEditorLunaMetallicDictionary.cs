using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides the "Luna Metallic" <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public sealed class SyntaxEditorLunaMetallicDictionary : SyntaxEditorCommonDictionary
	{
		private static SyntaxEditorLunaMetallicDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static SyntaxEditorLunaMetallicDictionary Instance {
			get {
				if (instance == null) instance = new SyntaxEditorLunaMetallicDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Returns the URI of the current theme dictionary.
		/// </summary>
		public override Uri LocationUri {
			get {
				#region CodeGeneration

				return new Uri(String.Format(CultureInfo.InvariantCulture, @"/{0};component/Themes/LunaMetallic.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative);

				#endregion // CodeGeneration
			}
		}

		/// <summary>
		/// Returns a user-friendly name that identifies the theme.
		/// </summary>
		public override string Theme {
			get { return CommonThemeName.LunaMetallic.ToString(); }
		}
	}
}
