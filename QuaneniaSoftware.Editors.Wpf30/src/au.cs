/*
 * Parses a regular-expression-like pattern string into a tree of d6 nodes by recursive descent,
 * and also offers static helpers that backslash-escape special characters and rewrite wildcard
 * text. The public b(pattern, caseInsensitive) stores the text, a read cursor and the case flag in
 * fields. ParseSequence then reads characters through ReadCharacter, which resolves backslash
 * escapes, and passes each atom to AppendNode, which lets ParseQuantifier take a following
 * quantifier before joining the atom to what came before. Groups, alternatives, classes and braced
 * references are parsed by helpers that all advance the same cursor, so one instance parses one
 * pattern at a time. Defining CODE_ANALYSIS keeps the SuppressMessage attributes below, which are
 * conditional on that symbol.
 */
#define CODE_ANALYSIS

using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

/// <summary>
/// Instances carry the parse state; the static members b(string), a(char) and a(string) use none of
/// it.
/// </summary>
internal class au
{
    /// <summary>
    /// Set by ParsePattern for each parse; when true, ParseCharacterClass and CreateCharacterNode
    /// add both case forms of each letter, using the current culture.
    /// </summary>
    private bool caseInsensitive;
    private string pattern;
    /// <summary>
    /// Read cursor into pattern, shared by every parsing helper; each reader advances it past what
    /// it consumes, so a caller resumes right after a nested construct.
    /// </summary>
    private int position;

    /// <summary>
    /// Lets ParseQuantifier attach any quantifier that follows the new atom, then joins the atom to
    /// the nodes built so far. With nothing built yet the atom is returned alone, a null atom (as
    /// from an empty group) leaves node unchanged, and otherwise both go in order into the e() list
    /// of a new g.e node, so repeated calls nest to the left: "abc" gives ((a, b), c).
    /// </summary>
    private d6 AppendNode(d6 node, d6 next)
    {
        next = this.ParseQuantifier(next);
        if (node == null)
            return next;
        if (next == null)
            return node;
        d6 concatenation = new d6(g.e);
        concatenation.e().Add(node);
        concatenation.e().Add(next);
        return concatenation;
    }

    /// <summary>
    /// Returns 0 to 15 for a hex digit in either case; letters map by distance from 'A', so 'c'
    /// becomes 'C' (67) and gives 10 + (67 - 65) = 12. Non-digits outside A-F throw
    /// InvalidRegexPatternException.
    /// </summary>
    private static byte GetHexDigitValue(char character)
    {
        if (char.IsNumber(character))
            return byte.Parse(character.ToString(), CultureInfo.InvariantCulture);
        if ("0123456789ABCDEF".IndexOf(character.ToString().ToUpper(CultureInfo.InvariantCulture), StringComparison.Ordinal) == -1)
            throw new InvalidRegexPatternException("Invalid hexadecimal code");
        return (byte) (10 + (character.ToString().ToUpper(CultureInfo.InvariantCulture)[0] - 65));
    }

    /// <summary>
    /// Reads one logical character and reports whether it came from a backslash escape. After a
    /// backslash the letters a, e, f, n, r, t and v give their usual control characters, u takes
    /// four hex digits, x takes two, three octal digits form a code, and any other character is
    /// returned as itself with escaped set, which lets callers tell \d or \( from a plain d or (.
    /// </summary>
    private void ReadCharacter(out char character, out bool escaped)
    {
        character = this.ReadNextCharacter();
        if (character != '\\')
        {
            escaped = false;
            return;
        }

        escaped = true;
        // Peeked rather than read, so the octal branch below still sees this character as the
        // first of its three digits.
        character = this.PeekCharacter();
        switch (character)
        {
            case 'a':
                character = Convert.ToChar(7);
                this.ReadNextCharacter();
                return;
            case 'e':
                character = Convert.ToChar(27);
                this.ReadNextCharacter();
                return;
            case 'f':
                character = Convert.ToChar(12);
                this.ReadNextCharacter();
                return;
            case 'n':
                character = Convert.ToChar(10);
                this.ReadNextCharacter();
                return;
            case 'r':
                character = Convert.ToChar(13);
                this.ReadNextCharacter();
                return;
            case 't':
                character = Convert.ToChar(9);
                this.ReadNextCharacter();
                return;
            case 'v':
                character = Convert.ToChar(11);
                this.ReadNextCharacter();
                return;
            case 'u':
                {
                    int value = 0;
                    this.ReadNextCharacter();
                    for (int index = 0; index < 4; ++index)
                    {
                        character = this.ReadNextCharacter();
                        byte digit = GetHexDigitValue(character);
                        value |= digit << (3 - index) * 4;
                    }
                    character = Convert.ToChar(value);
                    return;
                }
            // Two digits, high nibble first: \x41 gives 4<<4 | 1 = 65.
            case 'x':
                {
                    int value = 0;
                    this.ReadNextCharacter();
                    for (int index = 0; index < 2; ++index)
                    {
                        character = this.ReadNextCharacter();
                        byte digit = GetHexDigitValue(character);
                        value |= digit << (1 - index) * 4;
                    }
                    character = Convert.ToChar(value);
                    return;
                }
        }

        // Octal needs exactly three digits 0-7: \101 gives 1<<6 | 0<<3 | 1 = 65 and skips all
        // three, while \18a, or \12 at the end of the pattern, falls through to the
        // single-character case.
        string octal = this.PeekString(3);
        if (octal.Length == 3)
        {
            int value = ParseOctal(octal);
            if (value != -1)
            {
                character = Convert.ToChar(value);
                this.Skip(3);
                return;
            }
        }
        // Consumes the character after the backslash and returns it unchanged, so \. yields '.'
        // with escaped true.
        character = this.ReadNextCharacter();
    }

    private bool IsAtEnd => this.position >= this.pattern.Length;

    /// <summary>
    /// Returns -1 at the first character outside 0-7, which ReadCharacter treats as no octal
    /// escape; each digit fills three bits, the first one highest.
    /// </summary>
    private static int ParseOctal(string text)
    {
        int value = 0;
        for (int index = 0; index < text.Length; ++index)
        {
            if ("01234567".IndexOf(text[index]) == -1)
                return -1;
            value |= GetHexDigitValue(text[index]) << (text.Length - 1 - index) * 3;
        }
        return value;
    }

    /// <summary>
    /// Resets text, cursor and case flag before parsing from position 0, so a later call on the
    /// same instance starts fresh.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "caseInsensitive")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "pattern")]
    private d6 ParsePattern(string pattern, bool caseInsensitive)
    {
        this.pattern = pattern;
        this.position = 0;
        this.caseInsensitive = caseInsensitive;
        return this.ParseSequence(0, false);
    }

    private char PeekCharacter() => this.pattern[this.position];

    /// <summary>
    /// Returns up to count characters from the cursor without moving it; near the end the result is
    /// shorter, which ReadCharacter checks before trying octal.
    /// </summary>
    private string PeekString(int count)
    {
        string empty = string.Empty;
        for (int index = 0; index < count && this.position + index < this.pattern.Length; ++index)
            empty += this.pattern[this.position + index];
        return empty;
    }

    /// <summary>
    /// Returns the current character, then advances the cursor by one.
    /// </summary>
    private char ReadNextCharacter() => this.pattern[this.position++];

    /// <summary>
    /// Parses a bracket class after its '[' has been read, up to and including the first unescaped
    /// ']'; a leading '^' sets negated, an immediate ']' closes an empty class, and running out of
    /// text first throws. Escaped d, s, w, D, S and W add the sets from the matching static d2
    /// methods; any other character, escaped or not, is a literal or the start of a range.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private d6 ParseCharacterClass()
    {
        bool negated = false;
        d2 collection = new d2();
        if (this.IsAtEnd)
            throw new InvalidRegexPatternException("SyntaxErrorUnreachable");
        if (this.PeekCharacter() == '^')
        {
            this.ReadNextCharacter();
            negated = true;
        }

        while (true)
        {
            if (this.IsAtEnd)
                throw new InvalidRegexPatternException("SyntaxErrorUnreachable");

            char character;
            bool escaped;
            this.ReadCharacter(out character, out escaped);
            if (!escaped && character == ']')
                return new d6(collection, negated);

            // Checked before the range test, so in [\d-z] the \d set is added and the '-' is then
            // read on its own as a literal, followed by z.
            if (escaped && "WwsSdD".IndexOf(character) != -1)
            {
                switch (character)
                {
                    case 'd':
                        collection.c(d2.j());
                        break;
                    case 's':
                        collection.c(d2.b());
                        break;
                    case 'w':
                        collection.c(d2.a());
                        break;
                    case 'D':
                        collection.c(d2.g());
                        break;
                    case 'S':
                        collection.c(d2.d());
                        break;
                    case 'W':
                        collection.c(d2.c());
                        break;
                }
                continue;
            }

            // A '-' after a character makes a range whose end is read with ReadCharacter, so an
            // escape such as \x7A can end it.
            if (!this.IsAtEnd && this.PeekCharacter() == '-')
            {
                this.ReadNextCharacter();
                char last;
                this.ReadCharacter(out last, out escaped);
                collection.a(character, last);
                // Under case-insensitive parsing each letter in the range also yields its
                // other-case form, passed to b when c returns false for it: for a-c these are A, B
                // and C; non-letters such as digits are skipped.
                if (!this.caseInsensitive)
                    continue;

                // Stopping below char.MaxValue keeps ++current from wrapping to zero when last is
                // the highest char, which would loop forever.
                for (char current = character; current <= last && current < char.MaxValue; ++current)
                {
                    char other;
                    if (char.IsLower(current))
                        other = char.ToUpper(current, CultureInfo.CurrentCulture);
                    else if (char.IsUpper(current))
                        other = char.ToLower(current, CultureInfo.CurrentCulture);
                    else
                        continue;
                    if (!collection.c(other))
                        collection.b(other);
                }
            }
            else if (this.caseInsensitive && char.IsLetter(character))
            {
                // A single letter outside a range is added in both its upper- and lower-case
                // forms.
                collection.b(char.ToUpper(character, CultureInfo.CurrentCulture));
                collection.b(char.ToLower(character, CultureInfo.CurrentCulture));
            }
            else
            {
                collection.b(character);
            }
        }
    }

    /// <summary>
    /// Case-sensitive parsing, or a character with no case such as '5', gives a g.a node holding
    /// the character; a cased letter under case-insensitive parsing becomes a non-negated class of
    /// both forms, so 'k' gives {'k', 'K'}.
    /// </summary>
    private d6 CreateCharacterNode(char character)
    {
        if (!this.caseInsensitive)
            return new d6(g.a, character);

        d2 characters = null;
        if (char.IsLower(character))
            characters = new d2(new char[] { character, char.ToUpper(character, CultureInfo.CurrentCulture) });
        else if (char.IsUpper(character))
            characters = new d2(new char[] { character, char.ToLower(character, CultureInfo.CurrentCulture) });

        if (characters == null)
            return new d6(g.a, character);
        return new d6(characters, false);
    }

    /// <summary>
    /// Runs after '{' is read and gathers characters through ReadCharacter up to an unescaped '}',
    /// so \} puts a brace into the text; it returns a g.f node with that text and throws if the
    /// pattern ends first. Because AppendNode passes each atom to ParseQuantifier, a '{' right
    /// after an atom is read as a quantifier, so this runs only where no atom precedes it in the
    /// current sequence, as at the start of the pattern, a group or an alternative.
    /// </summary>
    private d6 ParseReference()
    {
        string empty = string.Empty;
        while (!this.IsAtEnd)
        {
            char ch;
            bool escaped;
            this.ReadCharacter(out ch, out escaped);
            if (!escaped && ch == '}')
                return new d6(g.f, empty);
            empty += ch;
        }
        throw new InvalidRegexPatternException("SyntaxLanguageError");
    }

    /// <summary>
    /// Parses atoms from start until the pattern ends, a ')' closes the current group, or a '|'
    /// hands the rest to an alternative. Escaped d, D, s, S, w and W become their own node kinds;
    /// any other character not claimed by a case below, escaped or not, is a literal through
    /// CreateCharacterNode.
    /// </summary>
    private d6 ParseSequence(int start, bool finished)
    {
        d6 node = null;
        this.position = start;
        while (!this.IsAtEnd)
        {
            char character;
            bool escaped;
            this.ReadCharacter(out character, out escaped);
            if (escaped)
            {
                switch (character)
                {
                    case 'd':
                        node = this.AppendNode(node, new d6(g.o));
                        break;
                    case 'D':
                        node = this.AppendNode(node, new d6(g.p));
                        break;
                    case 's':
                        node = this.AppendNode(node, new d6(g.s));
                        break;
                    case 'S':
                        node = this.AppendNode(node, new d6(g.t));
                        break;
                    case 'w':
                        node = this.AppendNode(node, new d6(g.i));
                        break;
                    case 'W':
                        node = this.AppendNode(node, new d6(g.j));
                        break;
                    default:
                        node = this.AppendNode(node, this.CreateCharacterNode(character));
                        break;
                }
            }
            else
            {
                switch (character)
                {
                    // Unescaped line breaks are rejected; a newline in the pattern must be written
                    // as \n.
                    case '\n':
                    case '\r':
                        throw new InvalidRegexPatternException("");
                    case '(':
                        // The inner call returns the group's contents as one node when it meets
                        // ')', and AppendNode then applies any quantifier after the group, as in
                        // (ab)+.
                        node = this.AppendNode(node, this.ParseSequence(this.position, false));
                        break;
                    case ')':
                        // The ')' is already consumed, so a caller that opened this group
                        // continues after it.
                        finished = true;
                        break;
                    case '.':
                        node = this.AppendNode(node, new d6(g.b, '\n'));
                        break;
                    case '[':
                        node = this.AppendNode(node, this.ParseCharacterClass());
                        break;
                    case '{':
                        node = this.AppendNode(node, this.ParseReference());
                        break;
                    case '|':
                        {
                            // The left side must be non-empty, so a leading '|' throws. The right
                            // side runs to the end or the closing ')' and this call returns at
                            // once, so a|b|c nests as (a, (b, c)) and in (a|b)c the group still
                            // ends before c.
                            if (node == null)
                                throw new InvalidRegexPatternException("");
                            d6 alternation = new d6(g.d);
                            alternation.e().Add(node);
                            alternation.e().Add(this.ParseSequence(this.position, false));
                            return alternation;
                        }
                    default:
                        node = this.AppendNode(node, this.CreateCharacterNode(character));
                        break;
                }
            }

            if (finished)
                return node;
        }
        return node;
    }

    /// <summary>
    /// Consumes at most one quantifier right after an atom and returns node.a(minimum, maximum): *
    /// gives (0, int.MaxValue), + gives (1, int.MaxValue) and ? gives (0, 1). A null atom, the end
    /// of the pattern or any other next character returns without reading.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private d6 ParseQuantifier(d6 node)
    {
        if (node == null)
            return null;
        if (this.IsAtEnd)
            return node;

        char character = this.PeekCharacter();
        switch (character)
        {
            case '*':
            case '+':
            case '?':
            case '{':
                this.ReadNextCharacter();
                break;
            default:
                return node;
        }

        switch (character)
        {
            case '*':
                return node.a(0, int.MaxValue);
            case '+':
                return node.a(1, int.MaxValue);
            case '?':
                return node.a(0, 1);
        }

        // Digits before a comma build minimum and digits after it maximum, so {3} gives (3, 3),
        // {3,} gives (3, int.MaxValue) and {3,5} gives (3, 5). An empty minimum such as {,5}, or
        // any other character, throws, and a number too large for int makes int.Parse throw
        // OverflowException.
        string minimum = string.Empty;
        string maximum = string.Empty;
        bool hasComma = false;
        while (true)
        {
            character = this.ReadNextCharacter();
            if (character == ',')
            {
                hasComma = true;
            }
            else if (character >= '0' && character <= '9')
            {
                if (hasComma)
                    maximum += character;
                else
                    minimum += character;
            }
            else if (character == '}')
            {
                if (minimum.Length == 0)
                    throw new InvalidRegexPatternException("SyntaxQuantifierBase");
                if (maximum.Length != 0)
                    return node.a(int.Parse(minimum, CultureInfo.InvariantCulture), int.Parse(maximum, CultureInfo.InvariantCulture));
                if (!hasComma)
                    return node.a(int.Parse(minimum, CultureInfo.InvariantCulture), int.Parse(minimum, CultureInfo.InvariantCulture));
                return node.a(int.Parse(minimum, CultureInfo.InvariantCulture), int.MaxValue);
            }
            else
            {
                throw new InvalidRegexPatternException("SyntaxQuantifierBase" + character);
            }
        }
    }

    /// <summary>
    /// Moves the cursor forward but never past the end of the pattern.
    /// </summary>
    private void Skip(int count)
    {
        this.position = Math.Min(this.pattern.Length, this.position + count);
    }

    /// <summary>
    /// Puts a backslash before each character that a(char) flags, so a.b(c) becomes a\.b\(c\); null
    /// and empty input come back as given.
    /// </summary>
    public static string b(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        string str = text;
        char[] charArray = str.ToCharArray();
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int index = 0; index < charArray.Length; ++index)
        {
            char character = charArray[index];
            if (au.a(character))
                stringBuilder.Append('\\');
            stringBuilder.Append(character);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Flags the thirteen characters listed; ']' and '}' are not among them, and ParseSequence
    /// reads those as plain literals outside a class or reference.
    /// </summary>
    public static bool a(char character)
    {
        switch (character)
        {
            case '"':
            case '$':
            case '(':
            case ')':
            case '*':
            case '+':
            case '.':
            case '?':
            case '[':
            case '\\':
            case '^':
            case '{':
            case '|':
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Public entry point; parses through ParsePattern, replacing any state left from an earlier
    /// call.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "pattern")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "caseInsensitive")]
    public d6 b(string pattern, bool caseInsensitive) => this.ParsePattern(pattern, caseInsensitive);

    /// <summary>
    /// Rewrites wildcard text one character at a time into a StringBuilder; null gives an empty
    /// string. The characters *, ?, tab, newline, space and # each map to fixed text, a bracket set
    /// is rebuilt through a d2, and other characters are appended along a branch chosen by a(char).
    /// </summary>
    public static string a(string wildcard)
    {
        if (wildcard == null)
            return string.Empty;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        int index = 0;
        while (index < wildcard.Length)
        {
            char character = wildcard[index];
            switch (character)
            {
                case '*':
                    stringBuilder.Append("");
                    break;
                case '?':
                    stringBuilder.Append("");
                    break;
                case '\t':
                case '\n':
                case ' ':
                    stringBuilder.Append("");
                    break;
                case '#':
                    stringBuilder.Append("");
                    break;
                case '[':
                    {
                        // The index moves past '[', and a '!' right after it sets negated and is
                        // skipped; characters up to the next ']' go into the set through b, and an
                        // unclosed set takes the rest of the text.
                        bool negated = ++index < wildcard.Length && wildcard[index] == '!';
                        if (negated)
                            ++index;
                        d2 characters = new d2();
                        while (index < wildcard.Length)
                        {
                            character = wildcard[index++];
                            if (character == ']')
                                break;
                            characters.b(character);
                        }
                        if (negated)
                            characters.q();
                        stringBuilder.Append(characters.ToString());
                        // The inner loop has already moved index past ']', so continue skips the
                        // shared ++index below, which would otherwise drop the next character.
                        continue;
                    }
                default:
                    if (au.a(character))
                        stringBuilder.Append("" + character);
                    else
                        stringBuilder.Append(character);
                    break;
            }
            ++index;
        }
        return stringBuilder.ToString();
    }
}
