/*
 * Template for hashing an object to a fixed-length byte array. TryComputeHash checks the arguments
 * and validates the object. It then asks the subclass for a string, uppercases it, converts it to
 * bytes and hands them to OnComputeHash. Subclasses supply the extra-info rule, argument test,
 * validator, string and digest. Argument faults throw, while validation failures and exceptions
 * inside the main block return false with messages. Each success adds to the hash-count and
 * hashing-time performance counters.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Daltemex.Common.Validation;
using Daltemex.Moxie.LogServer.PerformanceCounters;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class Hasher<T> : IHasher<T>
	{
		/// <summary>
		/// When true, callers must pass extra info; when false, they must pass null, and either
		/// mismatch throws before any hashing.
		/// </summary>
		protected abstract bool RequiresExtraInfo { get; }
		protected abstract void TestObjectArgument(T obj);
		protected abstract IObjectValidator<T> GetValidator();
		protected abstract string GetStringToHash(T obj, string extraInfoToHash);
		protected abstract byte[] OnComputeHash(byte[] value);

		/// <summary>
		/// requiredLength is the digest size the caller expects, for example 32 for SHA-256; if the
		/// digest has another size, the call returns false.
		/// </summary>
		public bool TryComputeHash(T obj, string extraInfoToHash, long requiredLength, out byte[] result, out string[] errors)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (RequiresExtraInfo)
			{
				if (extraInfoToHash == null)
				{
					var message = string.Format(CultureInfo.InvariantCulture,
						"Extra info required to hash object of type '{0}'.", typeof(T).Name);
					throw new ArgumentNullException("extraInfoToHash", message);
				}
			}
			else
			{
				if (extraInfoToHash != null)
				{
					var message = string.Format(CultureInfo.InvariantCulture,
						"Extra info was specified but is not required to hash object of type '{0}'.", typeof(T).Name);
					throw new ArgumentException(message, "extraInfoToHash");
				}
			}
			if (requiredLength <= 0)
			{
				throw new ArgumentOutOfRangeException("requiredLength", "Must be greater than 0.");
			}

			// Runs outside the try block, so exceptions from the subclass's own check reach the
			// caller instead of being caught.
			TestObjectArgument(obj);
			try
			{
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				var converter = new StringToByteConverter();
				var validator = GetValidator();
				string[] validationErrors = null;
				var isValid = validator.IsValid(obj, out validationErrors);
				if (isValid == false)
				{
					var suppliedObjectInvalid = string.Format(CultureInfo.InvariantCulture,
						"Object of type '{0}' is invalid.", typeof(T).Name);
					errors = new[] { suppliedObjectInvalid }.Concat(validationErrors).ToArray();
					result = null;
					return false;
				}

				var s = GetStringToHash(obj, extraInfoToHash);
				// These ArgumentExceptions are thrown inside the try block, so the catch below
				// turns them into a false result with messages.
				if (string.IsNullOrWhiteSpace(s))
				{
					var message = string.Format(CultureInfo.InvariantCulture, 
						"Object of type '{0}' computed to a null or empty string.", typeof(T).Name);
					throw new ArgumentException(message, "obj");
				}
				//The hash must always be uppercase so that when deserialized they can be compared.
				s = s.ToUpper(CultureInfo.InvariantCulture);
				// Because of the uppercasing, values that differ only in letter case, such as
				// "abc" and "ABC", give the same bytes and the same hash.
				var bytes = converter.ComputeBytes(s);
				if (bytes.Length == 0)
				{
					var message = string.Format(CultureInfo.InvariantCulture,
						"Object of type '{0}' computed to zero-bytes before being hashed.", typeof(T).Name);
					throw new ArgumentException(message, "obj");
				}

				result = OnComputeHash(bytes);
				if (result.Length == 0)
				{
					var message = string.Format(CultureInfo.InvariantCulture,
						"Object of type '{0}' computed to zero-bytes after being hashed.", typeof(T).Name);
					throw new ArgumentException(message, "obj");
				}
				// A SHA-256 digest has 32 bytes, so any other requiredLength always fails here.
				if (result.Length != requiredLength)
				{
					var message = string.Format(CultureInfo.InvariantCulture,
						"Object of type '{0}' computed to '{1}' bytes but the required length is '{2}'.",
						typeof(T).Name, result.Length, requiredLength);
					throw new ArgumentException(message, "obj");
				}
				// Only successful hashes are timed and counted; every failure path leaves before
				// the counters.
				stopwatch.Stop();

				var elapsed = stopwatch.Elapsed;
				LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.Hashes, 1);
				LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.TicksHashing, elapsed.Ticks);

				errors = null;
				return true;
			}
			catch (Exception ex)
			{
				var errorMessage = string.Format(CultureInfo.InvariantCulture,
					"Error while computing the hash of object of type '{0}'.", typeof(T).Name);
				// Only the exception's message is kept in errors, with the generic message first.
				errors = new[] { errorMessage, ex.Message };
				result = null;
				return false;
			}
		}
	}
}
