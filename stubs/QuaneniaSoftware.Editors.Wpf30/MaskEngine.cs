// Stand-in for the pieces of the vendor's Editors assembly that join 001's mask engine together. The engine is 001's
// own code under two sets of names: the readable classes (RegularExpressionCharacterSet, CharRange, IntSet, Counter,
// Dfa, MaskState, CharacterTextSource, ShapeObject) and the obfuscated names its other files call them by (d2, a3, cb,
// b0, v, a6, c8), with the readable API the masked text box calls (DfaRegex, DfaState, DfaInputState, ...). Here each
// obfuscated or readable name is joined to the class that does the work: by an alias, or by a thin subclass that maps
// the member names. Nothing here matches or parses text by itself.
global using a3 = CharacterInterval;
global using c8 = FrameworkElementPresenter_UsingTextFlow.ShapeObject;
global using DfaRegex = v;
global using DfaState = a6;
global using DfaInputState = a6;
global using MaskedTextSource = CharacterTextSource;

using System;
using System.Collections.Generic;
using System.Globalization;
using QuaneniaSoftware.Internal.ComponentModel.Regular.Expressions;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;

/// <summary>The kinds of node of a parsed mask (d6): the names are the ones d6 and au use.</summary>
internal enum g {
	/// <summary>One character.</summary>
	a,
	/// <summary>Any character but one.</summary>
	b,
	/// <summary>A character class.</summary>
	c,
	/// <summary>An alternation of two nodes.</summary>
	d,
	/// <summary>A concatenation of two nodes.</summary>
	e,
	/// <summary>A named character set reference.</summary>
	f,
	/// <summary>Zero or more of the child (d6 names it <c>g.Star</c>: C# allows no member named as its enum).</summary>
	Star,
	/// <summary>Zero or one of the child.</summary>
	h,
	/// <summary>\w</summary>
	i,
	/// <summary>\W</summary>
	j,
	k,
	l,
	m,
	n,
	/// <summary>\d</summary>
	o,
	/// <summary>\D</summary>
	p,
	q,
	r,
	/// <summary>\s</summary>
	s,
	/// <summary>\S</summary>
	t,
	/// <summary>The end marker added after the whole mask.</summary>
	u,
}

/// <summary>Holds the table of named character sets that d6 fills on first use.</summary>
internal static class i {
	internal static Dictionary<string, int> b;
}

/// <summary>The position counter of d6: <see cref="Counter"/>.</summary>
internal class b0 : Counter {
	public int a() {
		return Next();
	}
}

/// <summary>A set of positions or states of d6 and Dfa: <see cref="IntSet"/>.</summary>
internal class cb : IntSet {

	public cb(params int[] values) : base(values) {
	}

	/// <summary>Adds the members of <paramref name="other"/>.</summary>
	public void d(cb other) {
		Add((IEnumerable<int>)other);
	}

	/// <summary>Lists at most <paramref name="maxItems"/> members.</summary>
	public string a(int maxItems) {
		return ToString(maxItems);
	}
}

/// <summary>
/// An inclusive interval of characters: <see cref="CharRange"/> under the names the character set uses (and, as a3,
/// under the names d6 uses).
/// </summary>
internal class CharacterInterval : CharRange {

	public CharacterInterval(char ch) : base(ch) {
	}

	public CharacterInterval(char first, char last) : base(first, last) {
	}

	public char Minimum {
		get { return First; }
	}

	public char Maximum {
		get { return Last; }
	}

	/// <summary>Gets the number of characters in the interval.</summary>
	public int Size {
		get { return Length; }
	}

	public bool Contains(char ch) {
		return IntersectsWith(ch);
	}

	/// <summary>Returns whether <paramref name="interval"/> lies inside this interval.</summary>
	public bool Contains(CharacterInterval interval) {
		return IntersectsWith((CharRange)interval);
	}

	/// <summary>Returns whether the intervals have a character in common.</summary>
	public bool IntersectsWith(CharacterInterval interval) {
		return Overlaps(interval);
	}

	/// <summary>Returns the characters the intervals have in common, or <c>null</c>.</summary>
	public CharacterInterval Intersect(CharacterInterval interval) {
		CharRange range = GetIntersect(interval);
		return range == null ? null : new CharacterInterval(range.First, range.Last);
	}

	/// <summary>The first character (a3 name).</summary>
	public char c() {
		return First;
	}

	/// <summary>The last character (a3 name).</summary>
	public char a() {
		return Last;
	}
}

/// <summary>A character set of d6, au and Dfa: <see cref="RegularExpressionCharacterSet"/> under the names they use.</summary>
internal class d2 : RegularExpressionCharacterSet {

	public d2() {
	}

	public d2(char ch) : base(ch) {
	}

	public d2(params char[] chars) : base(chars) {
	}

	private d2(RegularExpressionCharacterSet set) {
		AddRange(set);
	}

	private static d2 From(RegularExpressionCharacterSet set) {
		return set == null ? null : new d2(set);
	}

	/// <summary>\w</summary>
	public static d2 a() { return From(WordChar); }
	/// <summary>\s</summary>
	public static d2 b() { return From(WhitespaceHorizontal); }
	/// <summary>\W</summary>
	public static d2 c() { return From(NonWordChar); }
	/// <summary>\S</summary>
	public static d2 d() { return From(NonWhitespaceHorizontal); }
	/// <summary>Not a hexadecimal digit.</summary>
	public static d2 e() { return From(COM10_NonNumberHexDigit); }
	/// <summary>No character.</summary>
	public static d2 f() { return From(COM10_NoChar); }
	/// <summary>\D</summary>
	public static d2 g() { return From(COM10_NonNumberDigit); }
	/// <summary>Not a letter.</summary>
	public static d2 h() { return From(COM10_NonLetter); }
	/// <summary>A hexadecimal digit.</summary>
	public static d2 i() { return From(COM10_NumberHexDigit); }
	/// <summary>\d</summary>
	public static d2 j() { return From(COM10_NumberDigit); }
	/// <summary>A letter.</summary>
	public static d2 k() { return From(COM10_Letter); }
	/// <summary>Any character.</summary>
	public static d2 l() { return From(COM10_AnyChar); }

	/// <summary>Adds the characters of <paramref name="set"/>.</summary>
	public void c(d2 set) { AddRange(set); }

	/// <summary>Returns whether <paramref name="ch"/> is in the set.</summary>
	public bool c(char ch) { return Contains(ch); }

	/// <summary>Adds the characters from <paramref name="first"/> to <paramref name="last"/>.</summary>
	public void a(char first, char last) { AddRange(first, last); }

	/// <summary>Returns whether <paramref name="ch"/> is in the set, ignoring case unless <paramref name="matchCase"/>.</summary>
	public bool a(char ch, bool matchCase) { return Contains(ch, matchCase); }

	/// <summary>Returns the interval at <paramref name="index"/>.</summary>
	public CharacterInterval a(int index) { return this[index]; }

	/// <summary>Returns the characters this set and <paramref name="set"/> have in common, or <c>null</c>.</summary>
	public d2 a(d2 set) { return From(Intersect(set)); }

	/// <summary>Adds <paramref name="ch"/>.</summary>
	public void b(char ch) { Add(ch); }

	/// <summary>Returns whether all characters of <paramref name="set"/> are in this set.</summary>
	public bool b(d2 set) { return Contains(set); }

	/// <summary>Removes the characters of <paramref name="set"/>.</summary>
	public bool d(d2 set) { return Remove(set); }

	/// <summary>Gets whether the set is one character.</summary>
	public bool p() { return IsSingleChar; }

	/// <summary>Turns the set into its complement.</summary>
	public void q() { Negate(); }

	/// <summary>Returns a copy.</summary>
	public d2 r() { return From(this); }

	/// <summary>Returns the number of characters.</summary>
	public int s() { return Size; }

	/// <summary>Returns the number of intervals.</summary>
	public int get_Count() { return Count; }
}

/// <summary>
/// The automaton of a mask: <see cref="Dfa"/> under the name d6 and MaskState use (v), with the readable API the
/// masked text box's input state provider calls (as DfaRegex). The case flag the provider passes as "isRequired" is
/// Dfa's case sensitivity.
/// </summary>
internal class v : Dfa {

	public v(int startState, cb acceptStates, Dictionary<int, Dictionary<d2, int>> transitions) : base(startState, acceptStates, transitions) {
	}

	/// <summary>The transitions of each state (MaskState's name).</summary>
	public Dictionary<int, Dictionary<d2, int>> b() {
		return GetTransitions();
	}

	/// <summary>Returns the states the text passes through and those that can follow it, or <c>null</c> when it does not fit.</summary>
	public List<DfaState> GetMatchedStates(string text, bool caseSensitive) {
		return FindMatchPath(text, caseSensitive);
	}

	public DfaMatchType GetMatchType(string text, bool caseSensitive) {
		return Match(text, caseSensitive);
	}

	public bool IsFirstCharMatch(char ch, bool caseSensitive) {
		return IsStartCharacter(ch, caseSensitive);
	}
}

/// <summary>
/// One step of a match path: <see cref="MaskState"/> under the names Dfa and CharacterTextSource use (a6), with the
/// readable API of the input state provider (as DfaState) and of the masked text view (as DfaInputState).
/// </summary>
internal class a6 : MaskState {

	public a6(Dfa automaton, int id, d2 transition) : base((v)automaton, id, transition) {
	}

	public a6(Dfa automaton, int id, char literal, d2 transition) : base((v)automaton, id, literal, transition) {
	}

	public a6(Dfa automaton, int id, d2 transition, bool fixedCharacter) : base((v)automaton, id, transition, fixedCharacter) {
	}

	/// <summary>Whether the step holds a character of the text.</summary>
	public bool a() { return HasLiteralChar; }

	/// <summary>Marks the step editable.</summary>
	public void b(bool value) { base.IsEditable = value; }

	/// <summary>Whether the step shows a character of its own.</summary>
	public bool c() { return IsLiteral; }

	/// <summary>The character of the step.</summary>
	public char d() { return Character; }

	/// <summary>Whether the step can only be one character.</summary>
	public bool h() { return IsFixedCharacter; }

	/// <summary>Gets whether the step holds a character of the text.</summary>
	public bool HasCharValue {
		get { return HasLiteralChar; }
	}

	public char CharValue {
		get { return Character; }
	}

	/// <summary>Gets whether the user types at this step (it is not one fixed character of the mask).</summary>
	public new bool IsEditable {
		get { return base.IsEditable || !IsFixedCharacter; }
	}

	/// <summary>Gets whether nothing can follow the character of this step.</summary>
	public bool IsEndState {
		get { return !HasNextTransitions; }
	}

	public bool IsCharMatch(char ch, bool caseSensitive) {
		return CanAccept(ch, caseSensitive);
	}

	public bool IsNextCharMatch(char ch, bool caseSensitive) {
		return CanAcceptNext(ch, caseSensitive);
	}

	public bool HasCharacter() {
		return HasCharValue;
	}

	/// <summary>Returns whether more text can follow this step.</summary>
	public bool CanAppend() {
		return HasNextTransitions;
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions {

	/// <summary>How far a text fits a mask.</summary>
	internal enum DfaMatchType {
		NoMatch,
		PartialMatch,
		Match,
		MatchTerminal,
	}

	/// <summary>Parses a mask into its automaton (kept in <see cref="MaskAutomatonCache"/>).</summary>
	internal static class DfaRegexParser {
		public static DfaRegex Parse(string mask) {
			return MaskAutomatonCache.GetAutomaton(mask);
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>Character comparisons of the masked text.</summary>
	internal static class CharHelper {

		/// <summary>Returns whether the characters are equal, ignoring case unless <paramref name="caseSensitive"/>.</summary>
		public static bool AreEqual(char first, char second, bool caseSensitive) {
			if (caseSensitive)
				return first == second;
			return char.ToUpper(first, CultureInfo.CurrentCulture) == char.ToUpper(second, CultureInfo.CurrentCulture);
		}
	}
}
