/*
 * Converts passwords between SecureString and plain string. NetworkShareValidator uses
 * SecureStringToString to pass the stored password to the share login.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daltemex.Common
{
    public static class SecureHelper
    {
        public static string SecureStringToString(SecureString value)
        {
            return SecureStringToStringInternal(value);
        }

        public static SecureString ToSecureString(this string source)
        {
            return ToSecureStringInternal(source);
        }


        /// <summary>
        /// Copies the secret into unmanaged memory and builds a managed string from it. The finally
        /// block zeroes and frees that copy even if building the string throws, but the returned
        /// string is not cleared. A null input makes the Marshal call throw ArgumentNullException.
        /// </summary>
        private static string SecureStringToStringInternal(SecureString value)
        {
            var valuePtr = IntPtr.Zero;

            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only input such as "   " returns null, not an empty
        /// SecureString.
        /// </summary>
        private static SecureString ToSecureStringInternal(this string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return null;

            var result = new SecureString();
            foreach (var c in source.ToCharArray())
                result.AppendChar(c);
            return result;
        }
   }
}
