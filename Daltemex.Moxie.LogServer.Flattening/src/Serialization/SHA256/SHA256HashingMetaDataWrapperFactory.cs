/*
 * Turns metadata key-value pairs into wrappers holding each pair's name, value, data type, a
 * 32-byte hash and that hash as a hex string. GetWrappers validates and hashes every item in order
 * with one hasher taken from the subclass's GetHasher, and throws InvalidOperationException naming
 * the first index that fails, so it never returns a partial collection. GetWrapper runs
 * GetWrappers on a single item and checks that exactly one wrapper came back.
 */
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
    public abstract class SHA256HashingMetaDataWrapperFactory
    {
        /// <summary>
        /// Subclasses decide which hasher, and thus which hashing scheme, the wrappers carry.
        /// </summary>
        protected abstract ContentLogKeyValuePairHasher GetHasher();

        /// <summary>
        /// Provides a single <see cref="SHA256HashingContentLogKeyValuePairWrapper" /> for a given <see cref="IContentLogKeyValuePair" />.
        /// </summary>
        public SHA256HashingContentLogKeyValuePairWrapper GetWrapper(IContentLogKeyValuePair metaDataValue)
        {
            if (metaDataValue == null)
                throw new ArgumentNullException("metaDataValue");

            // Routing one item through GetWrappers keeps validation and hashing identical for
            // single and batch use.
            var wrapperCollection = GetWrappers(new IContentLogKeyValuePair[] { metaDataValue });

            if (wrapperCollection.Count != 1)
            {
                String errorMessage = String.Format(CultureInfo.InvariantCulture, "Expected 1 wrapper but got '{0}'.", wrapperCollection.Count);
                throw new InvalidOperationException(errorMessage);
            }

            var wrapper = wrapperCollection[0];

            return wrapper;
        }

        public SHA256HashingContentLogKeyValuePairWrapperCollection GetWrappers(IEnumerable<IContentLogKeyValuePair> metaDataValues)
        {
            if (metaDataValues == null)
                throw new ArgumentNullException("metaDataValues");

            // The sequence is enumerated once into an array, so a lazy source is not re-evaluated;
            // an empty input yields an empty collection.
            IContentLogKeyValuePair[] metaDataValuesArray = metaDataValues.ToArray();
            var results = new List<SHA256HashingContentLogKeyValuePairWrapper>();

            var validator = new ContentLogKeyValuePairValidator();
            // One hasher and one converter serve every item in this call.
            var hasher = GetHasher();
            var hexStringConverter = new HexStringConverter();

            for (int i = 0; i < metaDataValuesArray.Length; i++)
            {
                var item = metaDataValuesArray[i];

                //  VALIDATE
                String[] itemValidationErrors = null;
                // Validation errors are joined with CRLF under a message naming the index; for
                // example the third item failing reports index '2'.
                if (!validator.IsValid(item, out itemValidationErrors))
                {
                    String itemValidationErrorString = String.Empty;
                    if (itemValidationErrors != null && itemValidationErrors.Length > 0)
                        itemValidationErrorString = String.Join("\r\n", itemValidationErrors);

                    String errorMessage = String.Format(CultureInfo.InvariantCulture, "Item at index '{0}' did not pass validation.\r\n{1}", i, itemValidationErrorString);
                    throw new InvalidOperationException(errorMessage);
                }

                //  HASH
                Byte[] hash = null;
                // The hash step reuses the itemValidationErrors variable for the hasher's errors
                // and reports them the same way.
                if (!hasher.TryComputeHash(item, null, 32, out hash, out itemValidationErrors))
                {
                    String itemValidationErrorString = String.Empty;
                    if (itemValidationErrors != null && itemValidationErrors.Length > 0)
                        itemValidationErrorString = String.Join("\r\n", itemValidationErrors);

                    String errorMessage = String.Format(CultureInfo.InvariantCulture, "Could not compute hash for item at index '{0}'.\r\n{1}", i, itemValidationErrorString);
                    throw new InvalidOperationException(errorMessage);
                }

                String hexString = hexStringConverter.GetHexString(hash);

                // The wrapper carries both the raw hash bytes and their hex text, so serializers
                // need not convert the hash themselves.
                var newWrapper = new SHA256HashingContentLogKeyValuePairWrapper(item.Name, item.Value, item.DataType, hash, hexString);
                results.Add(newWrapper);
            }

            // The collection is built only after every item succeeded.
            var collection = new SHA256HashingContentLogKeyValuePairWrapperCollection();
            collection.AddRange(results);

            return collection;
        }
    }
}
