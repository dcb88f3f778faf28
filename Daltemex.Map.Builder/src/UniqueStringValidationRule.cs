using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Daltemex.MapBuilder
{
    #region ValidationRule classes
    /// <summary>
    /// Validation rule for unique string values. Empty values
    /// and values found in ExistingNames are invalid.
    /// </summary>
    public class UniqueStringValidationRule : ValidationRule
    {
        /// <summary>
        /// Sequence of names to validate against. Values are case insensitive
        /// </summary>
        public IEnumerable<string> ExistingNames { set; get; }

        /// <summary>
        /// Rejects null, non-string and empty input first, so a missing value reports
        /// InvalidPointID, not a duplicate.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string newValue = value as string;

            if (String.IsNullOrEmpty(newValue))
                return new ValidationResult(false, Properties.Resources.InvalidPointID);

            // check for duplicates case insensitive        
            if (ExistingNames != null && ExistingNames.Contains(newValue, StringComparer.CurrentCultureIgnoreCase))
                return new ValidationResult(false, Properties.Resources.InvalidPIDDuplicate);


            return ValidationResult.ValidResult;
        }
    }
    #endregion
}
