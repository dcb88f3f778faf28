/*
 * Decides which completion item the typed text selects, and which parts of an item's text to
 * highlight. Every matcher derives from CompletionItemMatcherBase. The acronym and shorthand
 * matchers share RegexCompletionItemMatcherBase, which builds one regex per typed text, caches it,
 * and scans the items with it. Each of those two only acts when its flag is set in the session's
 * MatchOptions. The prefix matcher retries with ever shorter prefixes, and
 * TypedTextCompletionFilter asks every matcher in the session about one item at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

internal class TypedTextCompletionFilter : ICompletionFilter
{
    public TypedTextCompletionFilter() => IsActive = true;

    /// <summary>
    /// Returns false when the session, the item, the typed text or the matcher collection is
    /// missing, or when any matcher yields a selection for the item. It returns true only when
    /// matchers exist and none of them matches.
    /// </summary>
    public bool Filter(ICompletionSession session, ICompletionItem item)
    {
        string target;
        ICompletionItemMatcherCollection items;
        ICompletionItemMatcher matcher;
        IEnumerator<ICompletionItemMatcher> enumerator;
        if (session != null)
        {
            if (item != null)
            {
                target = session.TypedText;
                if (!string.IsNullOrEmpty(target))
                {
                    items = session.ItemMatchers;
                    if (items != null)
                    {
                        enumerator = ((IEnumerable<ICompletionItemMatcher>)items).GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                matcher = enumerator.Current;
                                // The item is wrapped in a one-element array, so a matcher judges
                                // it alone. With uniqueFullMatchOnly set, a regex matcher returns
                                // Full whenever its regex matches, while the prefix matcher always
                                // returns null.
                                if (matcher.Match(session, new[] { item }, target, true) != null)
                                    return false;
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                                enumerator.Dispose();
                        }
                        // This is also reached when the collection is empty, because the loop body
                        // never runs.
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// The getter is constant, so the value assigned in the constructor, or by any caller, is
    /// discarded and this always reads true.
    /// </summary>
    public bool IsActive { get => true; set { } } 

    public string Key => nameof(TypedTextCompletionFilter);
}

/// <summary>
/// Matches typed text as an acronym of item text, but only when the session's MatchOptions include
/// UseAcronyms.
/// </summary>
internal class AcronymCompletionItemMatcher : RegexCompletionItemMatcherBase
{
    public override IEnumerable<TextRange> GetHighlightedTextRanges(ICompletionSession session, ICompletionItem item, string text)
    {
        if (session != null)
        {
            // When the flag is absent, no ranges are produced, so the base regex is neither built
            // nor cached.
            if ((session.MatchOptions & CompletionMatchOptions.UseAcronyms) != CompletionMatchOptions.UseAcronyms)
                return null;
            return base.GetHighlightedTextRanges(session,item,text);
        }
        return null;
    }

    /// <summary>
    /// Returns null for null or empty text; the base caches that null and then treats every item as
    /// unmatched. The text is upper-cased before the pattern is built.
    /// </summary>
    protected override Regex GetRegex(string text)
    {
        StringBuilder patternBuilder;
        int index;
        if (!string.IsNullOrEmpty(text))
        {
            text = text.ToUpperInvariant();
            patternBuilder = new StringBuilder();
            if (!char.IsLetter(text[0]))
            {
                patternBuilder.Append("(?<1>"+Regex.Escape(text[0].ToString())+")");
            }
            else
            {
                patternBuilder.Append("(?<" + Regex.Escape(char.ToLowerInvariant(text[0]).ToString()) + Regex.Escape(char.ToUpperInvariant(text[0]).ToString()) + "");
            }
            for (index = 1; index < text.Length; index++)
            {
                patternBuilder.Append("(?<");
                patternBuilder.Append("" + Regex.Escape(text[index].ToString()) + "");
            }
            return new Regex(patternBuilder.ToString(), RegexOptions.Singleline);
        }
        return null;
    }

    public override string Key => nameof(AcronymCompletionItemMatcher);

    /// <summary>
    /// A null session yields null here instead of the ArgumentNullException the base would throw.
    /// </summary>
    public override CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly)
    {
        if (session != null)
        {
            if ((session.MatchOptions & CompletionMatchOptions.UseAcronyms) != CompletionMatchOptions.UseAcronyms)
                return null;
            return base.Match(session, items, text, uniqueFullMatchOnly);
        }
        return null;
    }
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>
    /// Base for matchers that turn the typed text into a regex. Highlighting and matching share one
    /// cached regex per instance.
    /// </summary>
    public abstract class RegexCompletionItemMatcherBase : CompletionItemMatcherBase
    {
        /// <summary>
        /// This holds the regex built from LastText. It may be null when GetRegex returned null for
        /// that text.
        /// </summary>
        internal Regex CachedRegex;

        /// <summary>
        /// Starts null, so the first call with any non-null text always builds a regex.
        /// </summary>
        internal string LastText;

        protected abstract Regex GetRegex(string text);

        public override IEnumerable<TextRange> GetHighlightedTextRanges(ICompletionSession session, ICompletionItem item, string text)
        {
            string itemText;
            Regex regex;
            Match match;
            List<TextRange> ranges;
            int groupIndex;
            if (session != null)
            {
                if (item != null)
                {
                    if (text != null)
                    {
                        // Highlighting always uses the display Text, even though Match may target
                        // AutoCompletePreText.
                        itemText = item.Text;
                        if (itemText == null)
                            itemText = string.Empty;
                        // The regex is rebuilt only when the text changes. Repeated calls with the
                        // same text reuse it, including a cached null.
                        if (text != LastText)
                        {
                            LastText = text;
                            CachedRegex = GetRegex(text);
                        }
                        regex = CachedRegex;
                        if (regex == null)
                            return null;
                        match = regex.Match(itemText);
                        // Group 0 is the whole match, so at least one explicit group is needed to
                        // produce a range.
                        if (match.Groups.Count <= 1)
                            return null;
                        ranges = new List<TextRange>();
                        // This adds one range per explicit group, in group-number order, from that
                        // group's index and length in the item text.
                        for (groupIndex = 1; groupIndex < match.Groups.Count; groupIndex++)
                            ranges.Add(TextRange.FromSpan(match.Groups[groupIndex].Index, match.Groups[groupIndex].Length));
                        return ranges;
                    }
                    throw new ArgumentNullException(nameof(text));
                }
                throw new ArgumentNullException(nameof(item));
            }
            throw new ArgumentNullException(nameof(session));
        }

        /// <summary>
        /// Scans the items in order and tests each item's text against the cached regex. Without
        /// uniqueFullMatchOnly, the first hit returns Full at once. With it, the scan continues: a
        /// second hit returns Partial for the first item, and a lone hit returns Full. For example,
        /// if "Foo" and "Foobar" both match and uniqueness is required, the result is Partial(Foo).
        /// If no item matches, the result is null.
        /// </summary>
        public override CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly)
        {
            bool matchDisplayText;
            ICompletionItem completionItem;
            bool requireUnique;
            IEnumerator enumerator;
            ICompletionItem currentItem;
            string itemText;
            Regex regex;
            if (session != null)
            {
                if (items != null)
                {
                    if (text != null)
                    {
                        if (text != LastText)
                        {
                            LastText = text;
                            CachedRegex = GetRegex(text);
                        }
                        regex = CachedRegex;
                        if (regex == null)
                            return null;
                        // TargetsDisplayText chooses the display Text. Otherwise
                        // AutoCompletePreText is used, falling back to Text, and a null text
                        // becomes empty.
                        matchDisplayText = (session.MatchOptions & CompletionMatchOptions.TargetsDisplayText) == CompletionMatchOptions.TargetsDisplayText;
                        completionItem = null;
                        requireUnique = false;
                        enumerator = items.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                currentItem = (ICompletionItem)enumerator.Current;
                                if (matchDisplayText)
                                {
                                    itemText = currentItem.Text;
                                }
                                else
                                {
                                    itemText = currentItem.AutoCompletePreText;
                                    if (itemText == null)
                                        itemText = currentItem.Text;
                                }
                                if (itemText == null)
                                    itemText = string.Empty;
                                if (regex.IsMatch(itemText))
                                {
                                    // Only set after a first hit with uniqueFullMatchOnly, so any
                                    // later hit proves the match is not unique.
                                    if (requireUnique)
                                        return new CompletionSelection(completionItem, CompletionSelectionState.Partial);
                                    if (completionItem == null)
                                    {
                                        completionItem = currentItem;
                                        // Without the uniqueness requirement, the first hit is
                                        // enough and scanning stops.
                                        requireUnique = uniqueFullMatchOnly;
                                        if (!requireUnique)
                                            break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The non-generic enumerator is disposed only if it happens to
                            // implement IDisposable.
                            if (enumerator is IDisposable disposable)
                                disposable.Dispose();
                        }
                        if (completionItem != null)
                            return new CompletionSelection(completionItem, CompletionSelectionState.Full);
                        return null;
                    }
                    throw new ArgumentNullException(nameof(text));
                }
                throw new ArgumentNullException(nameof(items));
            }
            throw new ArgumentNullException(nameof(session));
        }

        protected RegexCompletionItemMatcherBase()
        {
        }
    }
}

/// <summary>
/// Holds the session's matchers, which TypedTextCompletionFilter enumerates in collection order.
/// </summary>
internal class CompletionItemMatcherCollection : KeyedObservableCollection<ICompletionItemMatcher>, ICompletionItemMatcherCollection
{
}

/// <summary>
/// Regex matcher gated by the UseShorthand flag in the session's MatchOptions. Like the acronym
/// matcher, it returns null for a null session.
/// </summary>
internal class ShorthandCompletionItemMatcher : RegexCompletionItemMatcherBase
{
    public override IEnumerable<TextRange> GetHighlightedTextRanges(ICompletionSession session, ICompletionItem item, string text)
    {
        if (session != null)
        {
            if ((session.MatchOptions & CompletionMatchOptions.UseShorthand) != CompletionMatchOptions.UseShorthand)
                return null;
            return base.GetHighlightedTextRanges(session,item,text);
        }
        return null;
    }

    /// <summary>
    /// There is no null check here, because the base only calls this with non-null text. Each typed
    /// character is escaped, and the pattern is case-insensitive.
    /// </summary>
    protected override Regex GetRegex(string text)
    {
                StringBuilder sb;
                int index2;
                sb = new StringBuilder();
                sb.Append("((?<s>");
                for (index2 = 0; index2 < text.Length; index2++)
                {
                    if (index2 > 0)
                        sb.Append("|^");
                    sb.Append("" + Regex.Escape(text[index2].ToString()) + "\\w+");
                }
                return new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    public override string Key => nameof(ShorthandCompletionItemMatcher);

    public override CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly)
    {
        if (session != null)
        {
            if ((session.MatchOptions & CompletionMatchOptions.UseShorthand) != CompletionMatchOptions.UseShorthand)
                return null;
            return base.Match(session,items,text,uniqueFullMatchOnly);
        }
        return null;
    }
}

/// <summary>
/// Finds an item whose text begins with a shortened form of the typed text. Its result is never
/// better than Partial.
/// </summary>
internal class PrefixCompletionItemMatcher : CompletionItemMatcherBase
{
    public override string Key => nameof(PrefixCompletionItemMatcher);

    public override CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly)
    {
        bool matchTargetsDisplayText;
        ICompletionItem completionItem;
        int prefixLength;
        ICompletionItem matchedItem;
        string prefix;
        IEnumerator enumerator;
        string itemText;
        // Returning null here means TypedTextCompletionFilter never sees a selection from this
        // matcher.
        if (uniqueFullMatchOnly)
            return null;
        if (session != null)
        {
            if (items != null)
            {
                if (text != null)
                {
                    matchTargetsDisplayText = (session.MatchOptions & CompletionMatchOptions.TargetsDisplayText) == CompletionMatchOptions.TargetsDisplayText;
                    prefixLength = text.Length;
                    matchedItem = null;
                    // The full typed text is never tried; each pass drops one trailing character
                    // before searching. For "Strx", the passes try "Str", then "St", then "S",
                    // stopping at the first item that matches. Text of length 0 or 1 runs no pass
                    // and returns null. The items are enumerated again on every pass.
                    while (prefixLength > 1)
                    {
                        text = text.Substring(0, text.Length - 1);
                        prefixLength = text.Length;
                        enumerator = items.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                completionItem = (ICompletionItem)enumerator.Current;
                                if (matchTargetsDisplayText)
                                {
                                    itemText = completionItem.Text;
                                }
                                else
                                {
                                    itemText = completionItem.AutoCompletePreText;
                                    if (itemText == null)
                                        itemText = completionItem.Text;
                                }
                                if (itemText == null)
                                    itemText = string.Empty;
                                prefix = itemText;
                                // Compares the first prefixLength characters, ignoring case. An
                                // item text shorter than the prefix compares unequal, so "St" does
                                // not match item "S".
                                if (string.Compare(text, 0, prefix, 0, prefixLength, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    matchedItem = completionItem;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator is IDisposable disposable)
                                disposable.Dispose();
                        }
                        if (matchedItem != null)
                            break;
                    }
                    // The first item found for the longest matching prefix wins, returned as
                    // Partial.
                    if (matchedItem != null)
                        return new CompletionSelection(matchedItem, CompletionSelectionState.Partial);
                    return null;
                }
                throw new ArgumentNullException(nameof(text));
            }
            throw new ArgumentNullException(nameof(items));
        }
        throw new ArgumentNullException(nameof(session));
    }
}

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>
    /// Root of every matcher here. Subclasses supply the Key and the matching logic.
    /// </summary>
    public abstract class CompletionItemMatcherBase : ICompletionItemMatcher
    {
        public abstract string Key { get; }

        public abstract CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly);

        /// <summary>
        /// By default no ranges are highlighted, which is what the prefix matcher inherits.
        /// </summary>
        public virtual IEnumerable<TextRange> GetHighlightedTextRanges(ICompletionSession session, ICompletionItem item, string text) => null;

        protected CompletionItemMatcherBase()
        {
        }
    }
}
