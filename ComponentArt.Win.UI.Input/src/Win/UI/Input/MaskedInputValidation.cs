/*
 * Nested MaskedInputTransform subclasses describe fixed input formats: postal codes, card numbers,
 * email, telephone numbers, zip codes, a caller-supplied pattern, and an unrestricted format. Each
 * constructor sets the raw character count, the mask strings and the key restriction. Validate
 * checks unmasked text against the format's pattern. Where Mask does anything, it inserts
 * separators only into text that already fits that pattern, and Unmask strips them again. All
 * classes but None keep the MatchCollection from their last Validate call in an instance field.
 */
using System;
using System.Text.RegularExpressions;


namespace ComponentArt.Win.UI.Input
{
    internal class MaskedInputValidation
    {
        internal class PostalCode
        {
            internal class Canada : MaskedInputTransform
            {
                /// <summary>
                /// maxLength counts the six characters without the space, while both mask strings
                /// are seven characters long because they include it.
                /// </summary>
                public Canada()
                {
                    maxLength = 6;
                    maskFormat = "### ###";
                    maskVisual = "H0H 0H0";
                    Restrict = InputTextBoxRestrictions.AlphaNumeric;
                }

                #region Regular Expressions

                /// <summary>
                /// This static field hides the inherited validationRegex, so Mask and Validate here
                /// use it and the base field keeps its default. It matches letter-digit-letter then
                /// digit-letter-digit, and the two groups feed Mask.
                /// </summary>
                private static Regex validationRegex = new Regex(@"^([A-Z]\d[A-Z])(\d[A-Z]\d)$", RegexOptions.Singleline);

                #endregion


                /// <summary>
                /// Holds the result of the last Validate call; nothing else in this class reads it.
                /// </summary>
                MatchCollection matches;

                /// <summary>
                /// Example: "k1a0b1" is uppercased to "K1A0B1" and becomes "K1A 0B1". Text that
                /// doesn't match, such as text that is too short or already has a space, comes back
                /// uppercased but otherwise unchanged.
                /// </summary>
                public override string Mask(string input)
                {
                    input = input.ToUpper();

                    string output = validationRegex.Replace(input, "$1 $2");

                    return output;
                }

                /// <summary>
                /// Removes every space, which reverses Mask: "K1A 0B1" gives "K1A0B1".
                /// </summary>
                public override string Unmask(string input)
                {
                    string output = input.Replace(" ", "");

                    return output;
                }

                /// <summary>
                /// Determines if input string is a valid Canadian Postal Code format
                /// </summary>
                public override bool Validate(string input)
                { 
                    // Uppercasing lets lowercase letters pass. A null input throws
                    // NullReferenceException here.
                    input = input.ToUpper();

                    // The pattern has no space, so masked text such as "K1A 0B1" fails. Callers
                    // must Unmask before validating.
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            internal class Australia : MaskedInputTransform
            {
                public Australia()
                {
                    maxLength = 4;
                    maskFormat = "####";
                    maskVisual = "0000";
                    Restrict = InputTextBoxRestrictions.Numeric;
                }

                #region Regular Expressions
                /// <summary>
                /// Exactly four digits. Without RegexOptions.Multiline, $ also matches just before
                /// one trailing newline, so "2000\n" passes. Singleline changes only what a dot
                /// matches.
                /// </summary>
                private static Regex validationRegex = new Regex(@"^(\d{4})$", RegexOptions.Singleline);
                #endregion

                MatchCollection matches;

                /// <summary>
                /// Four digits have no separator, so the text is returned as given.
                /// </summary>
                public override string Mask(string input)
                {
                    return input;
                }

                public override string Unmask(string input)
                {
                    return input;
                }

                /// <summary>
                /// Determines if input string is a valid Australian Postal Code format
                /// </summary>
                public override bool Validate(string input)
                { 
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        internal class CreditCard
        {
            public CreditCard()
            {

            }

            internal class AmEx : MaskedInputTransform
            {
                public AmEx()
                {
                    maxLength = 15;
                    maskFormat = "####-######-#####";
                    maskVisual = "0000-000000-00000";
                    Restrict = InputTextBoxRestrictions.Numeric;
                }

                #region Regular Expressions

                /// <summary>
                /// The groups split fifteen digits as 4, 6 and 5 for Mask.
                /// </summary>
                private static Regex validationRegex = new Regex(@"^(\d{4})(\d{6})(\d{5})$", RegexOptions.Singleline);

                #endregion

                MatchCollection matches;

                /// <summary>
                /// Example: "378282246310005" becomes "3782-822463-10005". Text of the wrong length
                /// or already hyphenated doesn't match and is returned unchanged, so masking twice
                /// is harmless.
                /// </summary>
                public override string Mask(string input)
                {
                    string output = validationRegex.Replace(input, "$1-$2-$3");

                    return output;
                }

                /// <summary>
                /// Removes every hyphen, so masked text gives back the 15 raw digits.
                /// </summary>
                public override string Unmask(string input)
                {
                    string output = input.Replace("-", "");

                    return output;
                }

                /// <summary>
                /// Requires exactly 15 digits with no hyphens, so masked text must be unmasked
                /// first.
                /// </summary>
                public override bool Validate(string input)
                {
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            internal class VisaMasterCard : MaskedInputTransform
            {
                public VisaMasterCard()
                {
                    maxLength = 16;
                    maskFormat = "####-####-####-####";
                    maskVisual = "0000-0000-0000-0000";
                    Restrict = InputTextBoxRestrictions.Numeric;
                }

                #region Regular Expressions

                /// <summary>
                /// Four groups of four digits, one group for each part of the mask.
                /// </summary>
                private static Regex validationRegex = new Regex(@"^(\d{4})(\d{4})(\d{4})(\d{4})$", RegexOptions.Singleline);

                #endregion

                MatchCollection matches;

                /// <summary>
                /// Example: "4111111111111111" becomes "4111-1111-1111-1111". Input that doesn't
                /// match is returned unchanged.
                /// </summary>
                public override string Mask(string input)
                {
                    string output = validationRegex.Replace(input, "$1-$2-$3-$4");

                    return output;
                }

                public override string Unmask(string input)
                {
                    string output = input.Replace("-", "");

                    return output;
                }

                /// <summary>
                /// Passes only for exactly 16 digits with no hyphens.
                /// </summary>
                public override bool Validate(string input)
                {
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        internal class EmailAddress : MaskedInputTransform
        {
            public EmailAddress()
            {
                // 320 is the limit on the whole address. The key restriction is All because
                // addresses mix letters, digits and punctuation.
                maxLength = 320;
                maskFormat = @"*@*.*";
                maskVisual = "name@domain.com";
                Restrict = InputTextBoxRestrictions.All;
            }

            #region Regular Expression

            static Regex validationRegex = new Regex(@"^\s*[\w\-\+_]+(\.[\w\-\+_]+)*\@[\w\-\+_]+\.[\w\-\+_]+(\.[\w\-\+_]+)*\s*$", RegexOptions.Singleline);

            #endregion

            MatchCollection matches;

            /// <summary>
            /// Returns the text as given. The "*@*.*" format is not applied here.
            /// </summary>
            public override string Mask(string input)
            {
                return input;
            }

            public override string Unmask(string input)
            {
                return input;
            }

            /// <summary>
            /// Determines if input string is a valid email format
            /// </summary>
            public override bool Validate(string input)
            {
                // The pattern is anchored at both ends, so a count above zero means the whole text
                // matched once.
                matches = validationRegex.Matches(input);

                if (matches.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        internal class Telephone
        {
            internal class NorthAmerica_10 : MaskedInputTransform
            {
                public NorthAmerica_10()
                {
                    // maxLength counts the ten digits only. The visual mask adds parentheses, a
                    // space and a hyphen, for 14 characters.
                    maxLength = 10;
                    maskFormat = "(###) ###-####";
                    maskVisual = "(555) 555-5555";
                    Restrict = InputTextBoxRestrictions.Numeric;
                }

                #region Regular Expressions

                private static Regex validationRegex = new Regex(@"^(\d{10})$", RegexOptions.Singleline);

                #endregion

                MatchCollection matches;

                /// <summary>
                /// Returns the text unchanged: no parentheses or hyphen are inserted here.
                /// </summary>
                public override string Mask(string input)
                {
                    return input;
                }

                public override string Unmask(string input)
                {
                    return input;
                }

                /// <summary>
                /// Determines if input string is a valid US Telephone number format
                /// </summary>
                public override bool Validate(string input)
                {
                    // Exactly ten digits pass, so "(555) 555-5555" fails and "5555555555" passes.
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            internal class NorthAmerica_7 : MaskedInputTransform
            {
                public NorthAmerica_7()
                {
                    maxLength = 7;
                    maskFormat = "###-####";
                    maskVisual = "555-5555";
                    Restrict = InputTextBoxRestrictions.Numeric;
                }

                #region Regular Expressions

                /// <summary>
                /// Seven digits with no hyphen.
                /// </summary>
                private static Regex validationRegex = new Regex(@"^(\d{7})$", RegexOptions.Singleline);

                #endregion

                MatchCollection matches;

                public override string Mask(string input)
                {
                    return input;
                }

                public override string Unmask(string input)
                {
                    return input;
                }

                /// <summary>
                /// Determines if input string is a valid US Telephone number format
                /// </summary>
                public override bool Validate(string input)
                {
                    // Passes only for exactly seven digits.
                    matches = validationRegex.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        internal class ZipCode : MaskedInputTransform
        {
            public ZipCode()
            {
                // 9 is the zip+4 length. Validate also accepts five digits.
                maxLength = 9;
                maskFormat = "#####-####";
                maskVisual = "00000-0000";
                Restrict = InputTextBoxRestrictions.Numeric;
            }

            #region Regular Expressions

            private static Regex validationRegex = new Regex(@"^(\d{5})(\d{4})$", RegexOptions.Singleline); // zip+4
            private static Regex validationRegex_long = new Regex(@"^(\d{5})$", RegexOptions.Singleline); // zip only

            #endregion

            MatchCollection matches;

            /// <summary>
            /// Only nine-character input is masked. "123456789" becomes "12345-6789", while "12345"
            /// or a nine-character string with non-digits is returned as is.
            /// </summary>
            public override string Mask(string input)
            {
                int input_length = input.Length;

                if (input_length == 9)
                    return validationRegex.Replace(input, "$1-$2");
                else
                    return input;
            }

            public override string Unmask(string input)
            {
                // Removes every hyphen: "12345-6789" gives "123456789".
                return input.Replace("-", "");
            }

            /// <summary>
            /// Determines if input string is a valid US Zip Code format
            /// </summary>
            public override bool Validate(string input)
            {
                // Tries the nine-digit form first, then five digits alone. Hyphenated text like
                // "12345-6789" fails both, so it must be unmasked first.
                matches = validationRegex.Matches(input);

                if (matches.Count > 0)
                {
                    return true;
                }
                else
                {
                    matches = validationRegex_long.Matches(input);

                    if (matches.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        internal class Custom : MaskedInputTransform
        {
            public Custom(string regex, int length)
            {
                // Assigns the inherited field, so Validate uses this pattern. An invalid pattern
                // throws ArgumentException here. maskFormat stays empty and Restrict stays All.
                validationRegex = new Regex(regex);
                maxLength = length;
            }

            MatchCollection matches;

            public override string Mask(string input)
            {
                return input;
            }

            public override string Unmask(string input)
            {
                return input;
            }

            public override bool Validate(string input)
            {
                // The caller's pattern is used without added anchors, so a match anywhere counts.
                // "\d" accepts "a1", and a pattern that can match empty, such as ".*", accepts any
                // text including "".
                matches = validationRegex.Matches(input);

                if (matches.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        internal class None : MaskedInputTransform
        {
            /// <summary>
            /// No mask and no restriction, with the same 320-character limit as EmailAddress.
            /// </summary>
            public None()
            {
                maxLength = 320;
                maskFormat = "*";
                maskVisual = "";
                Restrict = InputTextBoxRestrictions.All;
            }

            public override string Mask(string input)
            {
                return input;
            }

            public override string Unmask(string input)
            {
                return input;
            }

            /// <summary>
            /// Every input is accepted, with no pattern check.
            /// </summary>
            public override bool Validate(string input)
            {
                return true;
            }
        }
    }
}
