/*
 * Checks the form of a rule filter's text in two passes, both run by the constructor. Tokenize
 * splits the characters into Token objects held in _Tokens. A recursive descent parser then walks
 * those tokens with the shared cursor _Next, going from Parse through one method per precedence
 * level down to ParseTerm and ParseIif. Every fault goes through Fail, and each pass stops at the
 * first one. No member computes the filter's value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daltemex.Playlists.Builder.Util
{
    /// <summary>
    /// Checks a rule filter (as the rule builder writes it: values in square brackets, literals in quotes or as numbers,
    /// comparisons, AND/OR/NOT, round brackets, IIF(condition, value, value), /* comments */). The text is read once,
    /// when the evaluator is made; AnyErrors and LastErrorMessage tell whether and why it is not a valid filter.
    /// </summary>
    public class TokenEvaluator
    {
        /// <summary>
        /// Field is a name in square brackets, Text a quoted literal without its quotes, and Word
        /// any bare name such as AND, TRUE or IIF.
        /// </summary>
        enum TokenKind
        {
            Field,
            Text,
            Number,
            Word,
            Operator,
            Open,
            Close,
            Comma
        }

        sealed class Token
        {
            /// <summary>
            /// Position is the zero-based index of the token's first character, which is the
            /// opening quote or bracket for Text and Field; messages add one to it.
            /// </summary>
            public Token(TokenKind kind, string text, int position)
            {
                Kind = kind;
                Text = text;
                Position = position;
            }

            public TokenKind Kind { get; private set; }

            public string Text { get; private set; }

            public int Position { get; private set; }
        }

        /// <summary>
        /// A run of operator characters is gathered whole before it is looked up here, so
        /// "&lt;&gt;" is one comparison while "=&lt;" or "=!" is refused rather than split.
        /// </summary>
        static readonly string[] _Comparers = { "=", "!=", "<>", ">", ">=", "<", "<=", "..", "!.." };

        readonly List<Token> _Tokens = new List<Token>();
        int _Next;

        public TokenEvaluator(string expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");
            Expression = expression;
            if (Tokenize(expression))
                Parse();
        }

        public string Expression { get; private set; }

        public bool AnyErrors
        {
            get { return LastErrorMessage != null; }
        }

        /// <summary>Why the filter is not valid (the first fault found); null when it is.</summary>
        public string LastErrorMessage { get; private set; }

        /// <summary>
        /// Keeps only the first message and always returns false, so a caller can record a fault
        /// and return in one statement.
        /// </summary>
        bool Fail(string format, params object[] args)
        {
            if (LastErrorMessage == null)
                LastErrorMessage = string.Format(CultureInfo.InvariantCulture, format, args);
            return false;
        }

        /// <summary>Splits the text into tokens, reading it one character at a time in the parse states.</summary>
        bool Tokenize(string text)
        {
            var state = ParseState.Parse_State_Operand;
            var current = new StringBuilder();
            var start = 0;
            var quote = '\0';
            // The loop runs one step past the end with c as '\0' and end true, so a pending word,
            // number or operator is still emitted and an unclosed quote, bracket or comment is
            // reported.
            for (var i = 0; i <= text.Length; i++)
            {
                var c = i < text.Length ? text[i] : '\0';
                var end = i == text.Length;
                switch (state)
                {
                    case ParseState.Parse_State_Quote:
                        if (end)
                            return Fail("Missing closing quote for the text starting at position {0}.", start + 1);
                        // Text ends at the first matching quote; the other quote character may
                        // appear inside, and the same one has no escape.
                        if (c == quote)
                        {
                            _Tokens.Add(new Token(TokenKind.Text, current.ToString(), start));
                            current.Clear();
                            state = ParseState.Parse_State_Operand;
                        }
                        else
                            current.Append(c);
                        continue;
                    case ParseState.Parse_State_OperandFunction:
                        if (end)
                            return Fail("Missing closing square bracket for the value starting at position {0}.", start + 1);
                        if (c == ']')
                        {
                            if (current.ToString().Trim().Length == 0)
                                return Fail("Empty value name at position {0}.", start + 1);
                            _Tokens.Add(new Token(TokenKind.Field, current.ToString(), start));
                            current.Clear();
                            state = ParseState.Parse_State_Operand;
                        }
                        else
                            current.Append(c);
                        continue;
                    case ParseState.Parse_State_Comment:
                        if (end)
                            return Fail("Missing end of the comment starting at position {0}.", start + 1);
                        if (c == '*' && i + 1 < text.Length && text[i + 1] == '/')
                        {
                            i++;
                            state = ParseState.Parse_State_Operand;
                        }
                        continue;
                    case ParseState.Parse_State_Operator:
                        if (!end && "=!<>.".IndexOf(c) >= 0)
                        {
                            current.Append(c);
                            continue;
                        }
                        // The character that ended the run is not consumed: after the operator is
                        // added, break lets the code below read it, so in "[a]<-1" the '<' is
                        // emitted and then '-' starts the number -1.
                        var op = current.ToString();
                        if (Array.IndexOf(_Comparers, op) < 0)
                            return Fail("Unknown comparison '{0}' at position {1}.", op, start + 1);
                        _Tokens.Add(new Token(TokenKind.Operator, op, start));
                        current.Clear();
                        state = ParseState.Parse_State_Operand;
                        break;
                }

                // Reading operands: words and numbers end at any other character.
                if (!end && (char.IsLetterOrDigit(c) || c == '_' || (c == '.' && current.Length > 0 && IsNumber(current.ToString()))))
                {
                    if (current.Length == 0)
                        start = i;
                    current.Append(c);
                    continue;
                }
                if (current.Length > 0)
                {
                    var word = current.ToString();
                    // Words and numbers are told apart only here, by IsNumber, so "1e3" is a
                    // Number, while "5abc" is a Word that ParseTerm later rejects as an unknown
                    // name.
                    _Tokens.Add(new Token(IsNumber(word) ? TokenKind.Number : TokenKind.Word, word, start));
                    current.Clear();
                }
                if (end || char.IsWhiteSpace(c))
                    continue;
                // start is set before the character is classified, so messages about quotes,
                // brackets and comments point at the opening character; a '-' kept before a digit
                // makes "-5" one Number at the sign's position, and a '-' before anything else is
                // an unexpected character.
                start = i;
                if (c == '\'' || c == '"')
                {
                    quote = c;
                    state = ParseState.Parse_State_Quote;
                }
                else if (c == '[')
                    state = ParseState.Parse_State_OperandFunction;
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    i++;
                    state = ParseState.Parse_State_Comment;
                }
                else if ("=!<>.".IndexOf(c) >= 0)
                {
                    current.Append(c);
                    state = ParseState.Parse_State_Operator;
                }
                else if (c == '(')
                    _Tokens.Add(new Token(TokenKind.Open, "(", i));
                else if (c == ')')
                    _Tokens.Add(new Token(TokenKind.Close, ")", i));
                else if (c == ',')
                    _Tokens.Add(new Token(TokenKind.Comma, ",", i));
                else if (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                    current.Append(c);
                else
                    return Fail("Unexpected character '{0}' at position {1}.", c, i + 1);
            }
            return true;
        }

        /// <summary>
        /// Uses the invariant culture with Float styles: a '.' decimal point, a leading sign and an
        /// exponent are accepted, and thousands separators are not.
        /// </summary>
        static bool IsNumber(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        void Parse()
        {
            if (_Tokens.Count == 0)
            {
                Fail("The expression is empty.");
                return;
            }
            if (!ParseOr())
                return;
            // Leftover tokens mean parsing stopped early: "[a] = 1 = 2" parses "[a] = 1" and
            // leaves '=', reported as a missing AND or OR, while a leftover ')' has no opening
            // bracket.
            if (_Next < _Tokens.Count)
            {
                var token = _Tokens[_Next];
                if (token.Kind == TokenKind.Close)
                    Fail("Closing bracket without an opening one at position {0}.", token.Position + 1);
                else
                    Fail("Expected AND or OR before '{0}' at position {1}.", token.Text, token.Position + 1);
            }
        }

        Token Peek()
        {
            return _Next < _Tokens.Count ? _Tokens[_Next] : null;
        }

        bool IsWord(Token token, string word)
        {
            return token != null && token.Kind == TokenKind.Word && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// OR binds loosest: "[a]=1 OR [b]=2 AND [c]=3" groups as [a]=1 OR ([b]=2 AND [c]=3),
        /// because ParseAnd reads each side of an OR whole. Keywords match without regard to case.
        /// </summary>
        bool ParseOr()
        {
            if (!ParseAnd())
                return false;
            while (IsWord(Peek(), "OR"))
            {
                _Next++;
                if (!ParseAnd())
                    return false;
            }
            return true;
        }

        bool ParseAnd()
        {
            if (!ParseNot())
                return false;
            while (IsWord(Peek(), "AND"))
            {
                _Next++;
                if (!ParseNot())
                    return false;
            }
            return true;
        }

        bool ParseNot()
        {
            // NOT may repeat and covers the whole comparison after it, so "NOT [a] = 1" covers [a]
            // = 1 rather than [a] alone.
            if (IsWord(Peek(), "NOT"))
            {
                _Next++;
                return ParseNot();
            }
            return ParseComparison();
        }

        bool ParseComparison()
        {
            if (!ParseTerm())
                return false;
            var token = Peek();
            // Comparisons do not chain: after one operator and its right value, control returns to
            // the AND and OR loops.
            if (token != null && token.Kind == TokenKind.Operator)
            {
                _Next++;
                if (Peek() == null)
                    return Fail("Missing value after '{0}' at position {1}.", token.Text, token.Position + 1);
                return ParseTerm();
            }
            return true;
        }

        bool ParseTerm()
        {
            var token = Peek();
            if (token == null)
                return Fail("The expression ends where a value is expected.");
            switch (token.Kind)
            {
                case TokenKind.Field:
                case TokenKind.Text:
                case TokenKind.Number:
                    _Next++;
                    return true;
                case TokenKind.Open:
                    _Next++;
                    if (!ParseOr())
                        return false;
                    // The inner ParseOr stops at the first token it cannot continue with, which
                    // must be the matching ')'; the message names the opening bracket, captured in
                    // token before the inner text was read.
                    if (Peek() == null || Peek().Kind != TokenKind.Close)
                        return Fail("Missing closing bracket for the bracket at position {0}.", token.Position + 1);
                    _Next++;
                    return true;
                case TokenKind.Word:
                    if (IsWord(token, "TRUE") || IsWord(token, "FALSE"))
                    {
                        _Next++;
                        return true;
                    }
                    if (IsWord(token, "IIF"))
                        return ParseIif(token);
                    // AND or OR where a value is expected means a side is missing, as in "AND [a]
                    // = 1" or "[a] = 1 OR OR [b]".
                    if (IsWord(token, "AND") || IsWord(token, "OR"))
                        return Fail("Missing value before '{0}' at position {1}.", token.Text, token.Position + 1);
                    return Fail("Unknown name '{0}' at position {1}: values are written in square brackets.", token.Text, token.Position + 1);
                // A comma, a ')' or an operator where a value is expected lands here, so "= 1"
                // fails at the '='.
                default:
                    return Fail("Unexpected '{0}' at position {1}.", token.Text, token.Position + 1);
            }
        }

        /// <summary>IIF(condition, value if true, value if false).</summary>
        bool ParseIif(Token name)
        {
            // Each of the three arguments is a full expression read by ParseOr, so commas inside a
            // nested IIF are consumed by that inner call.
            _Next++;
            var open = Peek();
            if (open == null || open.Kind != TokenKind.Open)
                return Fail("IIF at position {0} must be followed by its values in brackets.", name.Position + 1);
            _Next++;
            for (var argument = 0; argument < 3; argument++)
            {
                if (!ParseOr())
                    return false;
                var separator = Peek();
                // The first two arguments must end at a comma and the third at ')': "IIF([a]=1,
                // 'x')" fails at the ')' after 'x', and a fourth argument fails at the third
                // comma.
                var expected = argument < 2 ? TokenKind.Comma : TokenKind.Close;
                if (separator == null || separator.Kind != expected)
                    return Fail("IIF at position {0} takes a condition and two values.", name.Position + 1);
                _Next++;
            }
            return true;
        }
    }
}
