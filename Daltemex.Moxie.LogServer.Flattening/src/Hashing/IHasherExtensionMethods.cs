/*
 * Convenience wrappers over IHasher<T>.TryComputeHash. The Try overload fills in null extra
 * information, and both ComputeHash overloads turn a false result into an
 * InvalidOperationException whose message carries the hasher's errors joined with ", ".
 */
using System;
using System.Globalization;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
    public static class IHasherExtensionMethods
    {
        public static Boolean TryComputeHash<T>(this IHasher<T> hasher, T obj, Int64 requiredLength, out Byte[] result, out String[] errors)
        {
            if (hasher == null)
                throw new ArgumentNullException("hasher");

            return hasher.TryComputeHash(obj, null, requiredLength, out result, out errors);
        }

        public static Byte[] ComputeHash<T>(this IHasher<T> hasher, T obj, Int64 requiredLength)
        {
            // Delegates with null extra information, matching the Try overload above.
            return ComputeHash<T>(hasher, obj, null, requiredLength);
        }

        public static Byte[] ComputeHash<T>(this IHasher<T> hasher, T obj, String extraInfoToHash, Int64 requiredLength)
        {
            if (hasher == null)
                throw new ArgumentNullException("hasher");

            Byte[] result;
            String[] errors;
            Boolean tryResult = hasher.TryComputeHash(obj, extraInfoToHash, requiredLength, out result, out errors);

            if (!tryResult)
            {
                String exceptionMessage = String.Format(CultureInfo.InvariantCulture, "Failed to compute hash. {0}", GetErrorString(errors));
                throw new InvalidOperationException(exceptionMessage);
            }

            return result;
        }

        /// <summary>
        /// Null or empty errors produce an empty string, so the exception message ends with "Failed
        /// to compute hash. ".
        /// </summary>
        private static String GetErrorString(String[] errors)
        {
            if (errors == null || errors.Length == 0)
                return String.Empty;

            return String.Join(", ", errors);
        }
    }
}
