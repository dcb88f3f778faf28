/*
 * Drives DfaInputStateProvider with masks written as regular expressions and checks the match type
 * it reports for whole inputs. NoMatch means the text cannot go on, PartialMatch means more is
 * needed, Match means the text is complete but could grow, and MatchTerminal means it is complete
 * and nothing more fits. Int32Helper's format-to-mask results are fed to the same provider.
 */
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    // The masked text box keeps its text in a DfaInputStateProvider built from its mask: the mask is parsed (au),
    // turned into an automaton over character sets (d6, RegularExpressionCharacterSet, Dfa) and the text is matched.
    public class MaskTests
    {
        [Fact]
        public void Typed_text_fills_the_mask_and_its_literals_are_put_in()
        {
            var provider = new DfaInputStateProvider(@"\d\d-\d\d");
            // An empty text is a prefix of the mask but not yet a full match.
            Assert.Equal(DfaMatchType.PartialMatch, provider.MatchType);

            int editPosition;
            // Merging "1234" at position 0 puts the '-' literal in after the second digit, making
            // five characters, so the edit position lands at 5, after the last one.
            var typed = provider.Merge(0, 0, "1234", true, out editPosition);

            Assert.Equal("12-34", typed.Text);
            Assert.Equal(DfaMatchType.MatchTerminal, typed.MatchType);
            Assert.Equal(5, editPosition);
            // Append checks a whole text: "12-3" still lacks its last digit, and 'x' can never
            // follow "1".
            Assert.Equal(DfaMatchType.PartialMatch, provider.Append("12-3", true).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, provider.Append("1x", true).MatchType);
        }

        [Fact]
        public void Overlapping_character_sets_lead_to_the_alternative_that_fits()
        {
            // Both alternatives accept d, e and f as a first character, so both must stay open
            // until the second character decides.
            var provider = new DfaInputStateProvider(@"[a-f]x|[d-k]y");

            Assert.Equal(DfaMatchType.MatchTerminal, provider.Append("ax", true).MatchType);
            Assert.Equal(DfaMatchType.MatchTerminal, provider.Append("ex", true).MatchType);
            Assert.Equal(DfaMatchType.MatchTerminal, provider.Append("ey", true).MatchType);
            Assert.Equal(DfaMatchType.MatchTerminal, provider.Append("hy", true).MatchType);
            // 'a' only starts the first alternative, so 'y' cannot follow it, and 'h' only starts
            // the second, so 'x' cannot follow it.
            Assert.Equal(DfaMatchType.NoMatch, provider.Append("ay", true).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, provider.Append("hx", true).MatchType);
        }

        [Fact]
        public void Repeats_alternatives_and_negated_sets_are_matched()
        {
            var letters = new DfaInputStateProvider(@"[a-c]+|\d");
            // A run of letters can always take another letter, so "abc" is Match but not terminal,
            // while one digit ends the mask.
            Assert.Equal(DfaMatchType.Match, letters.Append("abc", true).MatchType);
            Assert.Equal(DfaMatchType.MatchTerminal, letters.Append("5", true).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, letters.Append("a5", true).MatchType);

            var notDigits = new DfaInputStateProvider(@"[^0-9]{2,3}");
            Assert.Equal(DfaMatchType.Match, notDigits.Append("ab", true).MatchType);
            // [^0-9] takes any non-digit, '-' included, and after three characters the upper bound
            // is reached, so the match is terminal and a fourth character gives NoMatch.
            Assert.Equal(DfaMatchType.MatchTerminal, notDigits.Append("a-b", true).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, notDigits.Append("a1", true).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, notDigits.Append("abcd", true).MatchType);
        }

        [Fact]
        public void Case_is_ignored_unless_the_box_is_case_sensitive()
        {
            var provider = new DfaInputStateProvider(@"[a-z]{2}");

            // The second argument is case sensitivity: with false, 'A' and 'B' are matched against
            // a-z.
            Assert.Equal(DfaMatchType.MatchTerminal, provider.Append("AB", false).MatchType);
            Assert.Equal(DfaMatchType.NoMatch, provider.Append("AB", true).MatchType);
        }

        [Fact]
        public void An_integer_part_with_no_format_gets_the_default_mask()
        {
            // Every Int32 part starts with no format: its mask comes from the default "D".
            string mask;
            Int32ProcessMode processMode;
            // A null format gets the default mask, and the provider below accepts a minus sign
            // before its digits.
            Int32Helper.ParseMask(null, true, out mask, out processMode);

            Assert.Equal(DfaMatchType.Match, new DfaInputStateProvider(mask).Append("-12", true).MatchType);
        }

        [Fact]
        public void A_lower_case_hex_format_gets_the_hex_mask()
        {
            string mask;
            Int32ProcessMode processMode;
            // Lower-case "x" selects hex mode, and "ff" is a complete but still extendable match
            // of the resulting mask.
            Int32Helper.ParseMask("x", true, out mask, out processMode);

            Assert.Equal(Int32ProcessMode.Hex, processMode);
            Assert.Equal(DfaMatchType.Match, new DfaInputStateProvider(mask).Append("ff", true).MatchType);
        }

        [Fact]
        public void A_malformed_repeat_is_refused()
        {
            // "{x}" has no number in its braces, so the constructor throws while parsing the mask.
            Assert.Throws<InvalidRegexPatternException>(() => new DfaInputStateProvider("a{x}"));
        }
    }
}
