/*
 * Picks the completion item whose text is the typed text followed only by non-whitespace. Items
 * are first screened with a cached case-insensitive regex. In case-sensitive mode the first
 * exact-case match is preferred over the first case-insensitive one. When a unique match is
 * required, a second item that passes the screen downgrades the result to partial.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
	internal class CompletionItemMatcher : RegexCompletionItemMatcherBase
	{
		public override string Key => "PrefixRegexMatcher";

		public override CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly)
		{
			if (session is null)
			{
				throw new ArgumentNullException("session");
			}
			if (items is null)
			{
				throw new ArgumentNullException("items");
			}
			if (text is null)
			{
				return null;
			}
			bool isCaseSensitive = (session.MatchOptions & CompletionMatchOptions.IsCaseInsensitive) == 0;
			bool targetsDisplayText = (session.MatchOptions & CompletionMatchOptions.TargetsDisplayText) == CompletionMatchOptions.TargetsDisplayText;
			ICompletionItem completionItem = null;
			bool requireUnique = false;
			Regex regex = CreatePrefixRegex(text, ignoreCase: false);
			if (regex == null)
			{
				return null;
			}
			// The case-insensitive regex is rebuilt only when the text differs from the previous
			// call's text.
			if (text != base.LastText)
			{
				base.LastText = text;
				base.CachedRegex = GetRegex(text);
			}
			Regex lastGeneratedRegex = base.CachedRegex;
			if (lastGeneratedRegex == null)
			{
				return null;
			}
			foreach (ICompletionItem item in items)
			{
				// Matches against the display text, or else against the auto-complete text with
				// the display text as fallback; a null result becomes an empty string.
				string itemText = ((!targetsDisplayText) ? (item.AutoCompletePreText ?? item.Text) : item.Text);
				if (itemText is null)
				{
					itemText = string.Empty;
				}
				string input = itemText;
				if (!lastGeneratedRegex.IsMatch(input))
				{
					continue;
				}
				// A second case-insensitive match after a first one under uniqueFullMatchOnly
				// makes the result partial, keeping the earlier item.
				if (requireUnique)
				{
					return new CompletionSelection(completionItem, CompletionSelectionState.Partial);
				}
				if (completionItem == null)
				{
					completionItem = item;
					requireUnique = uniqueFullMatchOnly;
				}
				// Example: with text "ab" and items "Abc" then "abd", case-insensitive mode stops
				// at "Abc", while case-sensitive mode keeps "Abc" as a fallback and then takes
				// "abd".
				if (!isCaseSensitive && !requireUnique)
				{
					break;
				}
				if (!regex.IsMatch(input))
				{
					continue;
				}
				completionItem = item;
				if (!requireUnique)
				{
					break;
				}
			}
			if (completionItem == null)
			{
				return null;
			}
			return new CompletionSelection(completionItem, CompletionSelectionState.Full);
		}

		private static Regex CreatePrefixRegex(string text, bool ignoreCase)
		{
			// With empty text the pattern accepts any item text without whitespace, including an
			// empty one.
			string pattern = "^" + Regex.Escape(text) + "[\\S]*$";
			RegexOptions regexOptions = RegexOptions.Singleline;
			if (ignoreCase)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			return new Regex(pattern, regexOptions);
		}

		protected override Regex GetRegex(string text)
		{
			return CreatePrefixRegex(text, ignoreCase: true);
		}
	}
}
