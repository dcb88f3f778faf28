/*
 * Validation rule that accepts any text WPF's BrushConverter can turn into a brush. It rejects the
 * rest with a localized invalid-colour message.
 */
#region Namespaces

using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Controls.Dialogs.Properties;
#endregion

namespace Daltemex.Controls.Dialogs
{
	public sealed class PaletteEditorValidationRule : ValidationRule
	{
		/// <summary>
		/// Validate method
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="cultureInfo">cultureInfo</param>
		/// <returns>ValidationResult</returns>
		public override ValidationResult Validate(
			 object value, CultureInfo cultureInfo)
		{
			string color = value as string;

			// Null, empty and non-string values are treated as valid.
			if(!string.IsNullOrEmpty(color))
			{
				bool isError = false;

				BrushConverter converter = new BrushConverter();

				try
				{
					// A null result or a FormatException marks the text invalid; other exception
					// types are not caught.
					isError = (converter.ConvertFromString(color) == null);
				}
				catch(System.FormatException)
				{
					isError = true;
				}

				if(isError)
				{
					return new ValidationResult(false, Daltemex.Controls.Dialogs.Properties.Resources.PaletteEditorDialog_InvalidColorLabel);
				}
			}

			return ValidationResult.ValidResult;
		}
	}
}
