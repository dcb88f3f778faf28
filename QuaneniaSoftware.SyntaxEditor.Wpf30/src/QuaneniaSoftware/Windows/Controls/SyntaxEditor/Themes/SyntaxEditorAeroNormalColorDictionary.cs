using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides the "Aero Normal Color" <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public sealed class SyntaxEditorAeroNormalColorDictionary : SyntaxEditorCommonDictionary
	{
		private static SyntaxEditorAeroNormalColorDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static SyntaxEditorAeroNormalColorDictionary Instance {
			get {
				if (instance == null) instance = new SyntaxEditorAeroNormalColorDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Returns the URI of the current theme dictionary.
		/// </summary>
		public override Uri LocationUri {
			get {
				#region CodeGeneration

				return new Uri(String.Format(CultureInfo.InvariantCulture, @"/{0};component/Themes/AeroNormalColor.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative);

				#endregion // CodeGeneration
			}
		}

		/// <summary>
		/// Returns a user-friendly name that identifies the theme.
		/// </summary>
		public override string Theme {
			get { return CommonThemeName.AeroNormalColor.ToString(); }
		}
	}
}
