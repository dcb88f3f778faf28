/*
 * Turns a PascalCase or camelCase name into spaced words, optionally in sentence case; the
 * single-argument overload keeps the original casing.
 */
using System;
using System.Text.RegularExpressions;

namespace Daltemex.Script.PropertyWindowHelper
{
    /// <summary>
    /// Splits PascalCase-derived and CamelCase-derived words into separate words.
    /// </summary>
    public static class PascalCaseWordSplitter
    {
        public static string Split(string original)
        {
            return Split(original, CaseType.Title);
        }

        public static string Split(string original, CaseType caseType)
        {
            var matches = Regex.Matches(original, "[a-z][A-Z]");
            // Inserting from the last match backwards keeps the earlier match indexes valid; only
            // a lowercase letter followed by an uppercase one counts, so "AutoHTMLMode" becomes
            // "Auto HTMLMode".
            for (int x = matches.Count - 1; x>=0; x--)
            {
                var match = matches[x];
                original = original.Insert(match.Index + 1, " ");
            }

            if (caseType == CaseType.Sentence)
            {
                // For example "ShowGrid" becomes "Show Grid" and then "Show grid".
                original = original.Substring(0, 1).ToUpper() + original.Substring(1, original.Length - 1).ToLower();
            }

            return original;
        }
    }
}
