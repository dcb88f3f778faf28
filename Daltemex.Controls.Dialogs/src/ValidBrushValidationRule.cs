/*
 * Validation rule that accepts any text WPF's BrushConverter can turn into a brush and rejects the
 * rest. The error content is a fixed string rather than a resource.
 */
#region Namespaces

using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Controls.Dialogs.Properties;

#endregion

namespace Daltemex.Controls.Dialogs
{
	#region ValidBrushValidationRule
	public sealed class ValidBrushValidationRule : ValidationRule
	{
		#region Validate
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
					// A null result or a FormatException marks the text invalid; other exceptions
					// propagate.
					isError = (converter.ConvertFromString(color) == null);
				}
				catch(System.FormatException)
				{
					isError = true;
				}

				if(isError)
				{
					// The error content is the literal text, not a localized resource lookup.
					return new ValidationResult(false, "UnableToConvertToAValidBrush");
				}
			}

			return ValidationResult.ValidResult;
		}
		#endregion
	}
	#endregion
}
