/*
 * Checks one key-value entry: the name must be present and not blank, and the data type must not
 * be Unknown. The collection validator calls it for each entry and puts the entry's index before
 * its messages.
 */
using System;
using System.Collections.Generic;
namespace Daltemex.Moxie.ContentLogging.Validation
{
    public class ContentLogKeyValuePairValidator : IContentLogKeyValuePairValidator
    {
        /// <summary>
        /// Collects every problem found instead of stopping at the first one.
        /// </summary>
        public bool IsValid(IContentLogKeyValuePair obj, out string[] errors)
        {
            // A null entry throws instead of returning false.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            var allErrors = new List<string>();
            var isValid = true;
            // The else-if gives at most one name message. For example, a Name of "  " with
            // DataType Unknown gives two messages and false.
            if (obj.Name == null)
            {
                allErrors.Add("Name is null.");
                isValid = false;
            }
            else if (string.IsNullOrWhiteSpace(obj.Name))
            {
                allErrors.Add("Name is blank.");
                isValid = false;
            }
            // The Unknown data type is treated as invalid.
            if (obj.DataType == LogKeyValuePairDataType.Unknown)
            {
                allErrors.Add("DataType property has a value of 'Unknown'.");
                isValid = false;
            }
            // On success errors is an empty array, not null.
            errors = allErrors.ToArray();
            return isValid;
        }
    }
}
