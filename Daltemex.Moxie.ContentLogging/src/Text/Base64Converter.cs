/*
 * Turns any text into a string usable in a file name, and back again. It Base64-encodes the UTF-8
 * bytes, then URL-encodes the result so that '/', '+' and '=' become percent escapes. The two
 * methods are inverses, and both reject null and blank input.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Web;
namespace Daltemex.Moxie.ContentLogging.Text
{
    public class Base64Converter
    {
        public string EncodeFileNameSafeString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Empty or whitespace", "text");
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            var encodedText = Convert.ToBase64String(bytes);
            // Example: "a" is the byte 0x61, which is "YQ==" in Base64 and "YQ%3d%3d" after URL
            // encoding.
            encodedText = HttpUtility.UrlEncode(encodedText);
            return encodedText;
        }

        public string DecodeFileNameSafeString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Empty or whitespace", "text");
            }
            // URL decoding must come first to restore the Base64 characters. Malformed Base64
            // makes FromBase64String throw FormatException.
            text = HttpUtility.UrlDecode(text);
            var output = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(output);
        }
    }
}
