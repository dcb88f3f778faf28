/*
 * Accepts a bound value as a selector when it is empty, starts with the double-bar prefix, or
 * parses as an absolute URI. Anything else fails with a localized format message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Daltemex.Playlists.Builder.Properties;

namespace Daltemex.Playlists.Builder
{
    public sealed class ValidSelectorValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value becomes null here and therefore passes as valid.
            var result = value as string;
            if (string.IsNullOrEmpty(result))
            {
                return ValidationResult.ValidResult;
            }

            const string Prefix = "||";
            if (result.StartsWith(Prefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return ValidationResult.ValidResult;
            }

            Uri resultUri;
            // For example, a relative path such as "clips/a.mp4" fails.
            return Uri.TryCreate(result, UriKind.Absolute, out resultUri)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, Resources.IncorrectInputStringFormat);
        }
    }
}
