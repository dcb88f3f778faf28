// Stand-in for the vendor text model's search (QuaneniaSoftware.Text.Searching): search options, the pattern
// providers that turn the find text into a regular expression, and the search over a snapshot.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Text.Searching {

	/// <summary>Turns the find text into a regular expression.</summary>
	public interface ISearchPatternProvider : IKeyedObject {
		string Description { get; }
		string GetFindPattern(string findText);
		/// <summary>Returns the replacement pattern of <see cref="Regex.Replace(string, string)"/> for the replace text.</summary>
		string GetReplacePattern(string replaceText);
	}

	/// <summary>What to search for and how.</summary>
	public interface ISearchOptions {
		string FindText { get; set; }
		string ReplaceText { get; set; }
		bool MatchCase { get; set; }
		bool MatchWholeWord { get; set; }
		bool SearchUp { get; set; }
		ISearchPatternProvider PatternProvider { get; set; }
	}

	/// <summary>One match of a search, and the text that replaced it.</summary>
	public interface ISearchResult {
		TextRange TextRange { get; }
		string ReplaceText { get; }
	}

	/// <summary>The matches of one search.</summary>
	public interface ISearchResultSet {
		IList<ISearchResult> Results { get; }
		bool PastDocumentEnd { get; }
	}

	/// <summary>The search options, observable so that a window can bind to them.</summary>
	public class SearchOptions : ISearchOptions, INotifyPropertyChanged {

		private string findText = string.Empty;
		private string replaceText = string.Empty;
		private bool matchCase;
		private bool matchWholeWord;
		private bool searchUp;
		private ISearchPatternProvider patternProvider = SearchPatternProviders.Normal;

		public event PropertyChangedEventHandler PropertyChanged;

		public string FindText {
			get { return findText; }
			set { findText = value ?? string.Empty; OnPropertyChanged("FindText"); }
		}

		public string ReplaceText {
			get { return replaceText; }
			set { replaceText = value ?? string.Empty; OnPropertyChanged("ReplaceText"); }
		}

		public bool MatchCase {
			get { return matchCase; }
			set { matchCase = value; OnPropertyChanged("MatchCase"); }
		}

		public bool MatchWholeWord {
			get { return matchWholeWord; }
			set { matchWholeWord = value; OnPropertyChanged("MatchWholeWord"); }
		}

		public bool SearchUp {
			get { return searchUp; }
			set { searchUp = value; OnPropertyChanged("SearchUp"); }
		}

		public ISearchPatternProvider PatternProvider {
			get { return patternProvider; }
			set { patternProvider = value ?? SearchPatternProviders.Normal; OnPropertyChanged("PatternProvider"); }
		}

		protected virtual void OnPropertyChanged(string propertyName) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>The pattern providers of the search window's search types.</summary>
	public static class SearchPatternProviders {

		/// <summary>Finds the text as it is written.</summary>
		public static readonly ISearchPatternProvider Normal = new DelegatePatternProvider("Normal", "Normal", Regex.Escape, EscapeReplacement);

		/// <summary>Finds a word whose capitals (or first letters) are the find text, "GMC" finds "GetMyClass".</summary>
		public static readonly ISearchPatternProvider Acronym = new DelegatePatternProvider("Acronym", "Acronym", GetAcronymPattern, EscapeReplacement);

		/// <summary>The find and replace text are regular expressions.</summary>
		public static readonly ISearchPatternProvider RegularExpression = new DelegatePatternProvider("RegularExpression", "Regular expression", delegate(string text) { return text; }, delegate(string text) { return text; });

		/// <summary>Finds a word that holds the characters of the find text in their order, "fnd" finds "FindNext".</summary>
		public static readonly ISearchPatternProvider Shorthand = new DelegatePatternProvider("Shorthand", "Shorthand", GetShorthandPattern, EscapeReplacement);

		/// <summary>"*" stands for any characters, "?" for one, "#" for a digit.</summary>
		public static readonly ISearchPatternProvider Wildcard = new DelegatePatternProvider("Wildcard", "Wildcard", GetWildcardPattern, EscapeReplacement);

		private static string EscapeReplacement(string text) {
			return (text ?? string.Empty).Replace("$", "$$");
		}

		private static string GetAcronymPattern(string text) {
			StringBuilder pattern = new StringBuilder(@"\b");
			for (int index = 0; index < text.Length; index++) {
				if (index > 0)
					pattern.Append(@"[\p{Ll}\d_]*");
				pattern.Append(Regex.Escape(text[index].ToString()));
			}
			pattern.Append(@"[\p{Ll}\d_]*\b");
			return pattern.ToString();
		}

		private static string GetShorthandPattern(string text) {
			StringBuilder pattern = new StringBuilder(@"\b\w*?");
			foreach (char ch in text) {
				pattern.Append(Regex.Escape(ch.ToString()));
				pattern.Append(@"\w*?");
			}
			pattern.Append(@"\b");
			return pattern.ToString();
		}

		private static string GetWildcardPattern(string text) {
			StringBuilder pattern = new StringBuilder();
			foreach (char ch in text) {
				switch (ch) {
					case '*': pattern.Append(".*?"); break;
					case '?': pattern.Append('.'); break;
					case '#': pattern.Append(@"\d"); break;
					default: pattern.Append(Regex.Escape(ch.ToString())); break;
				}
			}
			return pattern.ToString();
		}

		private sealed class DelegatePatternProvider : ISearchPatternProvider {

			private readonly Func<string, string> findPattern;
			private readonly Func<string, string> replacePattern;

			internal DelegatePatternProvider(string key, string description, Func<string, string> findPattern, Func<string, string> replacePattern) {
				Key = key;
				Description = description;
				this.findPattern = findPattern;
				this.replacePattern = replacePattern;
			}

			public string Key { get; private set; }

			public string Description { get; private set; }

			public string GetFindPattern(string findText) {
				return findPattern(findText ?? string.Empty);
			}

			public string GetReplacePattern(string replaceText) {
				return replacePattern(replaceText ?? string.Empty);
			}

			public override string ToString() {
				return Description;
			}
		}
	}

	/// <summary>A match and its replacement text.</summary>
	public class SearchResult : ISearchResult {

		public SearchResult(TextRange textRange, string replaceText) {
			TextRange = textRange;
			ReplaceText = replaceText;
		}

		public TextRange TextRange { get; private set; }

		public string ReplaceText { get; private set; }
	}

	/// <summary>The matches of one search.</summary>
	public class SearchResultSet : ISearchResultSet {

		private readonly List<ISearchResult> results = new List<ISearchResult>();

		public IList<ISearchResult> Results {
			get { return results; }
		}

		public bool PastDocumentEnd { get; set; }
	}

	/// <summary>Searches the text of a snapshot.</summary>
	public static class TextSearcher {

		/// <summary>Returns the expression that finds what the options describe.</summary>
		public static Regex CreateRegex(ISearchOptions options) {
			if (options == null) throw new ArgumentNullException("options");
			ISearchPatternProvider provider = options.PatternProvider ?? SearchPatternProviders.Normal;
			string pattern = provider.GetFindPattern(options.FindText);
			if (options.MatchWholeWord)
				pattern = @"\b(?:" + pattern + @")\b";
			RegexOptions regexOptions = RegexOptions.Multiline;
			if (!options.MatchCase)
				regexOptions |= RegexOptions.IgnoreCase;
			if (options.SearchUp)
				regexOptions |= RegexOptions.RightToLeft;
			return new Regex(pattern, regexOptions);
		}

		/// <summary>
		/// Finds the next match from <paramref name="startOffset"/> within <paramref name="searchRange"/>
		/// (backwards when the options search up), going round to the other end when <paramref name="canWrap"/> is set.
		/// </summary>
		public static ISearchResultSet FindNext(ITextSnapshot snapshot, ISearchOptions options, int startOffset, bool canWrap, TextRange searchRange) {
			SearchResultSet resultSet = new SearchResultSet();
			if (string.IsNullOrEmpty(options.FindText))
				return resultSet;
			Regex regex = CreateRegex(options);
			string text = snapshot.Text;
			TextRange range = searchRange.IsDeleted ? new TextRange(0, text.Length) : searchRange.NormalizedTextRange;
			startOffset = Math.Max(range.StartOffset, Math.Min(startOffset, range.EndOffset));
			Match match = options.SearchUp
				? regex.Match(text, range.StartOffset, startOffset - range.StartOffset)
				: regex.Match(text, startOffset, range.EndOffset - startOffset);
			if (!match.Success && canWrap) {
				resultSet.PastDocumentEnd = true;
				match = regex.Match(text, range.StartOffset, range.Length);
			}
			if (match.Success && match.Length >= 0)
				resultSet.Results.Add(new SearchResult(new TextRange(match.Index, match.Index + match.Length), GetReplacement(match, options)));
			return resultSet;
		}

		/// <summary>Finds every match within <paramref name="searchRange"/>.</summary>
		public static ISearchResultSet FindAll(ITextSnapshot snapshot, ISearchOptions options, TextRange searchRange) {
			SearchResultSet resultSet = new SearchResultSet();
			if (string.IsNullOrEmpty(options.FindText))
				return resultSet;
			bool searchUp = options.SearchUp;
			options.SearchUp = false;
			Regex regex;
			try {
				regex = CreateRegex(options);
			}
			finally {
				options.SearchUp = searchUp;
			}
			TextRange range = searchRange.IsDeleted ? new TextRange(0, snapshot.Length) : searchRange.NormalizedTextRange;
			foreach (Match match in regex.Matches(snapshot.Text.Substring(0, range.EndOffset), range.StartOffset)) {
				if (match.Length > 0)
					resultSet.Results.Add(new SearchResult(new TextRange(match.Index, match.Index + match.Length), GetReplacement(match, options)));
			}
			return resultSet;
		}

		private static string GetReplacement(Match match, ISearchOptions options) {
			ISearchPatternProvider provider = options.PatternProvider ?? SearchPatternProviders.Normal;
			return match.Result(provider.GetReplacePattern(options.ReplaceText));
		}
	}
}
