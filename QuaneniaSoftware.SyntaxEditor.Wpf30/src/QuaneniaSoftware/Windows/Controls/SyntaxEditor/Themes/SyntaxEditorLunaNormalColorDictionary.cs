using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides the "Luna Normal Color" <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public sealed class SyntaxEditorLunaNormalColorDictionary : SyntaxEditorCommonDictionary
	{
		private static SyntaxEditorLunaNormalColorDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static SyntaxEditorLunaNormalColorDictionary Instance {
			get {
				if (instance == null) instance = new SyntaxEditorLunaNormalColorDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Returns the URI of the current theme dictionary.
		/// </summary>
		public override Uri LocationUri {
			get {
				#region CodeGeneration

				return new Uri(String.Format(CultureInfo.InvariantCulture, @"/{0};component/Themes/LunaNormalColor.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative);

				#endregion // CodeGeneration
			}
		}

		/// <summary>
		/// Returns a user-friendly name that identifies the theme.
		/// </summary>
		public override string Theme {
			get { return CommonThemeName.LunaNormalColor.ToString(); }
		}
	}
}
