/*
 * Validates an ink API key entered through a WPF binding. Empty or non-string input fails with the
 * empty-key message, and a key whose trimmed length is not 342 characters fails with the key
 * error.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Daltemex.SyncManager.Properties;
using Daltemex.Data;

namespace Daltemex.SyncManager
{
    public class InkApiKeyValidationRule : ValidationRule
    {
        #region Validate Method



        ///<summary>
        ///When overridden in a derived class, performs validation checks on a value.
        ///</summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string InkApi = value as string;

            if (string.IsNullOrEmpty(InkApi))
            {
                return new ValidationResult(false, Resources.InvalidApiKeyEmpty);
            }

            // Leading and trailing whitespace is ignored only for this length check, and the bound
            // value itself is not trimmed.
            if (InkApi.Trim().Length != 342)
            {
                return new ValidationResult(false, Resources.InvalidApiKeyError);
            }

            if (InkApi.Trim().Length == 342)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, Resources.InvalidDataServerPath);
            }
        }
        #endregion Validate Method
    }
}
