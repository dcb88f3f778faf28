using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides the "Royale Normal Color" <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public sealed class SyntaxEditorRoyaleNormalColorDictionary : SyntaxEditorCommonDictionary
	{
		private static SyntaxEditorRoyaleNormalColorDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static SyntaxEditorRoyaleNormalColorDictionary Instance {
			get {
				if (instance == null) instance = new SyntaxEditorRoyaleNormalColorDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Returns the URI of the current theme dictionary.
		/// </summary>
		public override Uri LocationUri {
			get {
				#region CodeGeneration

				return new Uri(String.Format(CultureInfo.InvariantCulture, @"/{0};component/Themes/RoyaleNormalColor.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative);

				#endregion // CodeGeneration
			}
		}

		/// <summary>
		/// Returns a user-friendly name that identifies the theme.
		/// </summary>
		public override string Theme {
			get { return CommonThemeName.RoyaleNormalColor.ToString(); }
		}
	}
}
