#region Using Directives

using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>
	/// Provides helpful methods for working with regular expressions.
	/// </summary>
	internal static partial class RegexHelper {

		/// <summary>
		/// Escapes the input string by replacing characters that have special meaning in regular expressions
		/// with escape sequences.  This method is preferable over <see cref="Regex.Escape"/> because it
		/// isn't as aggressive.
		/// </summary>
		/// <param name="input">The input string.</param>
		/// <returns>The escaped string.</returns>
		public static string Escape(string input) {
			return input.Replace("\\", "\\\\");
		}

		/// <summary>
		/// Escapes the input string by replacing characters that have special meaning in regular expressions
		/// with escape sequences.  This method is preferable over <see cref="Regex.Escape"/> because it
		/// isn't as aggressive.
		/// </summary>
		/// <param name="input">The input string.</param>
		/// <returns>The escaped string.</returns>
		public static string EscapeInput(string input) {
			StringBuilder builder = new StringBuilder();
			string inputValue = input;
			
			int length = inputValue.Length;
			for (int index = 0; index < length; index++) {
				char currentChar = inputValue[index];
				
				switch (currentChar) {
					case '$':
					case '(':
					case ')':
					case '*':
					case '+':
					case '.':
					case '?':
					case '[':
					case '\\':
					case '^':
					case '{':
					case '|':
						builder.Append('\\');
						builder.Append(currentChar);
						break;
					default:
						builder.Append(currentChar);
						break;
				}
			}
			
			return builder.ToString();
		}
	}
}
