using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Controls.Properties;

namespace Daltemex.Controls
{
    /// <summary>
    /// Sets the Palette Editor specific validation rules on the specified cell editor.
    /// </summary>
    public sealed class ValidBrushValidationRule : ValidationRule
    {
        /// <summary>
        /// Validate the inputted value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="cultureInfo">Not used.</param>
        /// <returns>Validation result</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Same check as PaletteEditorValidationRule, but the error text is a fixed key string
            // rather than a resource.
            string validationString = value as string;
            if (!string.IsNullOrEmpty(validationString))
            {
                bool error = false;
                BrushConverter bc = new BrushConverter();

                try
                {
                    error = bc.ConvertFromString(validationString) == null;
                }
                catch (FormatException)
                {
                    // Only FormatException is caught; other exceptions from the converter
                    // propagate.
                    error = true;
                }

                if (error)
                {
                    return new ValidationResult(false, "UnableToConvertToAValidBrush");
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
