/*
 * WPF validation rule that accepts a double, or a string of unsigned digits with an optional
 * fractional part. ModuleOptions reuses its pattern for font size text.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Daltemex.Script.Editor.Module
{
    public class NumericValidationRule : ValidationRule
    {
        /// <summary>
        /// Accepts "12" and "10.5"; rejects "-1", ".5", "12.", "1e3" and the empty string.
        /// </summary>
        public const string NumericPattern = "^[0-9]+([.][0-9]+)?$";

        /// <summary>
        /// Any value that is neither a double nor a string, null included, fails with "Unexpected
        /// input".
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is double)
                return new ValidationResult(true, null);

            if (value is string)
            {
                if (Regex.IsMatch(value as string, NumericPattern))
                    return new ValidationResult(true, null);
                else
                    return new ValidationResult(false, string.Format("Cannot convert {0} to a valid font size", value as string));
            }

            return new ValidationResult(false, "Unexpected input");
        }
    }
}
