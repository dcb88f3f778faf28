/*
 * Checks every entry of a key-value pair collection with ContentLogKeyValuePairValidator and
 * gathers the results. It keeps going after an invalid entry, so errors holds a header naming each
 * failing index, followed by that entry's own messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace Daltemex.Moxie.ContentLogging.Validation
{
    public class ContentLogKeyValuePairCollectionValidator : IContentLogKeyValuePairCollectionValidator
    {
        /// <summary>
        /// A null collection throws instead of returning false. An empty one returns true with an
        /// empty, non-null errors array.
        /// </summary>
        public bool IsValid(IContentLogKeyValuePairCollection obj, out string[] errors)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            var allErrors = new List<string>();
            var isValid = true;
            var entryValidator = new ContentLogKeyValuePairValidator();
            // Uses Count and the indexer so each failure message can name the entry's zero-based
            // position.
            for (int i = 0; i < obj.Count; i++)
            {
                var keyValuePair = obj[i];
                string[] localErrors = null;
                bool localResult = entryValidator.IsValid(keyValuePair, out localErrors);
                if (!localResult)
                {
                    var tempMessage = string.Format(CultureInfo.InvariantCulture,
                        "IContentLogKeyValuePair object at index '{0}' is invalid.",
                        i);
                    allErrors.Add(tempMessage);
                    allErrors.AddRange(localErrors);
                    isValid = false;
                }
            }
            errors = allErrors.ToArray();
            // isValid is false when any entry is invalid; errors lists the details of each failure.
            return isValid;
        }
    }
}
