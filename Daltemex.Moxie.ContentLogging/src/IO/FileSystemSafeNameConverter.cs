/*
 * Escapes a string into a form usable as a folder name and reverses that escaping. Characters are
 * written as "&#x", then uppercase hex, then ";". Ampersand, space and backslash are always
 * escaped, as is any character in Path.GetInvalidPathChars. TryGetOriginalFolderName finds those
 * sequences with a regular expression and turns each back into its character.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Daltemex.Moxie.ContentLogging.IO
{
    public class FileSystemSafeNameConverter
    {
        public bool TryGetSafeFolderName(
            string s
            , out string safe, out string[] errors)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            if (s.Length == 0)
            {
                throw new ArgumentException("Cannot be empty.", "s");
            }

            try
            {
                // The ampersand is escaped first; if it were done later, it would re-escape the
                // ampersands of the sequences just inserted and turn a space into "&#x26;#x20;".
                s = s.Replace("&", "&#x26;");
                s = s.Replace(" ", "&#x20;");

                s = s.Replace("\\", "&#x5C;");

                StringBuilder ret = new StringBuilder();

                char[] invalid = Path.GetInvalidPathChars();

                // Each remaining character is checked against the invalid path characters, and a
                // match is replaced by its escaped form.
                foreach (char c in s)
                {
                    bool found = false;

                    for (int i = 0; i < invalid.Length; i++)
                    {
                        if (c == invalid[i])
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        ret.Append(c);
                    }
                    else
                    {
                        ret.Append(GetEscapedString(c));
                    }
                }

                safe = ret.ToString();

                // errors is null on success here, unlike the empty array used by
                // ActiveDirectoryFileNameConverter.
                errors = null;
                return true;
            }
            catch (Exception ex)
            {
                safe = null;
                errors = new string[] { ex.Message };
                return false;
            }
        }

        public bool TryGetOriginalFolderName(
            string s
            , out string original, out string[] errors)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            if (string.IsNullOrWhiteSpace(s))
            {
                throw new ArgumentException("Empty or whitespace.", "s");
            }

            try
            {
                // The pattern requires whole pairs of hex digits. Matches are sorted by position
                // and applied from last to first, and each Replace swaps every occurrence of that
                // sequence, so "a&#x20;b" becomes "a b".
                Match[] matches
                    = Regex.Matches(s, @"&#x(?<Hex>(?:[0-9A-Fa-f]{2})+);", RegexOptions.IgnoreCase)
                        .OfType<Match>()
                        .OrderBy(m => m.Index)
                        .ToArray();

                string ret = s;

                for (int i = matches.Length - 1; i >= 0; i--)
                {
                    Match m = matches[i];
                    string hexWithoutWrapper = m.Groups["Hex"].Value;
                    char chewk = GetChar(hexWithoutWrapper);
                    ret = ret.Replace(m.Value, chewk.ToString());
                }

                original = ret;
                errors = null;
                return true;
            }
            catch (Exception ex)
            {
                original = null;
                errors = new string[] { ex.Message };
                return false;
            }
        }

        /// <summary>
        /// X2 pads to at least two uppercase hex digits: '\' (0x5C) gives "&amp;#x5C;", and a
        /// character 0x07 gives "&amp;#x07;".
        /// </summary>
        internal string GetEscapedString(char c)
        {
            // &#x5C;
            return "&#x" + Convert.ToUInt32(c).ToString("X2", CultureInfo.InvariantCulture) + ";";
        }

        /// <summary>
        /// Parses the hex in base 16; more than eight digits overflow UInt32 and throw, which
        /// TryGetOriginalFolderName catches and reports as an error.
        /// </summary>
        internal char GetChar(string hex)
        {
            uint decValue = Convert.ToUInt32(hex, 16);
            char c = (char)decValue;

            return c;
        }
    }
}
