using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Themes
{
	/// <summary>
	/// Provides the "Office 2007 Blue" <see cref="ResourceDictionary"/> for styling the parent <see cref="SyntaxEditor"/>.
	/// </summary>
	public sealed class SyntaxEditorOffice2007BlueDictionary : SyntaxEditorCommonDictionary
	{
		private static SyntaxEditorOffice2007BlueDictionary instance;

		/// <summary>
		/// Returns the singleton instance of this class.
		/// </summary>
		public static SyntaxEditorOffice2007BlueDictionary Instance {
			get {
				if (instance == null) instance = new SyntaxEditorOffice2007BlueDictionary();
				return instance;
			}
		}

		/// <summary>
		/// Returns the URI of the current theme dictionary.
		/// </summary>
		public override Uri LocationUri {
			get {
				#region CodeGeneration

				return new Uri(String.Format(CultureInfo.InvariantCulture, @"/{0};component/Themes/Office2007Blue.xaml", Assembly.GetExecutingAssembly().GetName().Name), UriKind.Relative);

				#endregion // CodeGeneration
			}
		}

		/// <summary>
		/// Returns a user-friendly name that identifies the theme.
		/// </summary>
		public override string Theme {
			get { return CommonThemeName.Office2007Blue.ToString(); }
		}
	}
}
