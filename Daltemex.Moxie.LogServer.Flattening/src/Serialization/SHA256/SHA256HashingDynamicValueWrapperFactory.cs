/*
 * Turns dynamic values into wrappers carrying a SHA-256 hash, with the log type hashed along with
 * each value as extra info. GetWrappers validates and hashes each item in order, hex-encodes the
 * 32-byte digest and returns a new collection. GetWrapper sends a single value through the same
 * path. An invalid or unhashable item throws with its index, so no partial collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.LogServer.Flattening.Hashing.SHA256;
using Daltemex.Moxie.LogServer.Flattening.Serialization;

namespace Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256
{
	public class SHA256HashingDynamicValueWrapperFactory
	{
		private readonly SHA256CryptoServiceProvider _Provider;

		public SHA256HashingDynamicValueWrapperFactory(SHA256CryptoServiceProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			_Provider = provider;
		}

		public SHA256HashingContentLogKeyValuePairWrapper GetWrapper(IContentLogKeyValuePair dynamicValue, string logType)
		{
			if (dynamicValue == null)
			{
				throw new ArgumentNullException("dynamicValue");
			}
			if (logType == null)
			{
				throw new ArgumentNullException("logType");
			}
			if (string.IsNullOrWhiteSpace(logType))
			{
				throw new ArgumentException("Empty or whitespace.", "logType");
			}
			// Reusing GetWrappers gives a single value the same validation, hashing and wrapping
			// as a batch.
			var wrappers = GetWrappers(new[] { dynamicValue }, logType);
			if (wrappers.Count != 1)
			{
				var message = string.Format(CultureInfo.InvariantCulture, "Expected 1 wrapper but got '{0}'.", wrappers.Count);
				throw new InvalidOperationException(message);
			}
			return wrappers.First();
		}

		public SHA256HashingContentLogKeyValuePairWrapperCollection GetWrappers(IEnumerable<IContentLogKeyValuePair> dynamicValues, string logType)
		{
			if (dynamicValues == null)
			{
				throw new ArgumentNullException("dynamicValues");
			}
			if (logType == null)
			{
				throw new ArgumentNullException("logType");
			}
			if (string.IsNullOrWhiteSpace(logType))
			{
				throw new ArgumentException("Empty or whitespace.", "logType");
			}

			// Materializing once enumerates the source a single time and lets the loop report each
			// item's index.
			var dvArray = dynamicValues.ToArray();
			var temp = new List<SHA256HashingContentLogKeyValuePairWrapper>();
			var validator = new ContentLogKeyValuePairValidator();
			// One hasher over the stored provider serves the whole batch.
			var hasher = new SHA256DynamicValueHasher(_Provider);
			var hexConverter = new HexStringConverter();
			for (var i = 0; i < dvArray.Length; i++)
			{
				var dv = dvArray[i];
				string[] errors = null;
				// Validating here makes a failure throw with the item index; TryComputeHash
				// validates again but would only return false.
				var isValid = validator.IsValid(dv, out errors);
				if (isValid == false)
				{
					var joinedErrors = string.Empty;
					if (errors != null && errors.Length > 0)
					{
						joinedErrors = string.Join("\r\n", errors);
					}
					var message = string.Format(CultureInfo.InvariantCulture, 
						"Item at index '{0}' did not pass validation.\r\n{1}", i, joinedErrors);
					throw new InvalidOperationException(message);
				}
				byte[] hash = null;
				// The log type becomes the prefix: "web" puts ":WEB" after uppercasing in front of
				// the pair's text, so equal values under different log types hash differently.
				var extraInfoToHash = logType;
				// 32 is the SHA-256 digest length; any other value would make every item fail.
				isValid = hasher.TryComputeHash(dv, extraInfoToHash, 32, out hash, out errors);
				if (isValid == false)
				{
					var joinedErrors = string.Empty;
					if (errors != null && errors.Length > 0)
					{
						joinedErrors = string.Join("\r\n", errors);
					}
					var message = string.Format(CultureInfo.InvariantCulture,
						"Could not compute hash for item at index '{0}'.\r\n{1}", i, joinedErrors);
					throw new InvalidOperationException(message);
				}
				// The 64-character hex text meets the wrapper constructor's length rule.
				var hashString = hexConverter.GetHexString(hash);
				var wrapper = new SHA256HashingContentLogKeyValuePairWrapper(dv.Name, dv.Value, dv.DataType, hash, hashString);
				temp.Add(wrapper);
			}

			var collection = new SHA256HashingContentLogKeyValuePairWrapperCollection();
			collection.AddRange(temp);
			return collection;
		}
	}
}
