/*
 * Exercises ExpressionHelper and LogicExpressionHelper on a fixed set of four stored rules. The
 * tests turn stored values into the editor's words and back, append pasted copies, copy the rules
 * to and from a "rules" XML document, and write them as a filter string that TokenEvaluator
 * parses. The theory gives one malformed filter per error, each with text its message must
 * contain.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Playlists.Builder.Util;
using Daltemex.Presentation.Playlists;
using Xunit;

namespace Daltemex.Playlists.Builder.Tests
{
    /// <summary>
    /// The rule builder's rules (LogicEditDialog's jobs below its window): rules are localized for the editor and stored
    /// back, copied to the clipboard and pasted, and checked as the filter the player evaluates before OK is enabled.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Built anew on each call, so no test sees another test's changes. Brackets group the
        /// first two rules, the third uses !=, and the last compares against a server path held in
        /// both VariableB and VariableBDataServerPath.
        /// </summary>
        private static ObservableCollection<LogicExpression> StoredRules()
        {
            return new ObservableCollection<LogicExpression>
            {
                new LogicExpression { OpenBrackets = 1, VariableA = "DayOfTheWeek", Evaluator = "=", VariableB = "1", ContinuationANDOR = "Or" },
                new LogicExpression { VariableA = "Weather:Sunny", Evaluator = "=", VariableB = "True", ClosedBrackets = 1, ContinuationANDOR = "And" },
                new LogicExpression { VariableA = "Store:Open", Evaluator = "!=", VariableB = "False", ContinuationANDOR = "And" },
                new LogicExpression { VariableA = "DayOfTheWeek", Evaluator = "=", VariableB = "||Data|Today", VariableBDataServerPath = "||Data|Today" },
            };
        }

        [Fact]
        public void Rules_are_localized_for_the_editor_and_stored_back_without_touching_the_items_rules()
        {
            var stored = StoredRules();

            var shown = ExpressionHelper.LocalizeExpressions(stored);
            // Day 1 shows as 'Monday', True and False as Yes and No, and the server path is left
            // as it is. The shown rules are new objects, so the stored rule keeps 1.
            Assert.Equal(new[] { "'Monday'", "Yes", "No", "||Data|Today" }, shown.Select(e => e.VariableB));
            Assert.Equal("1", stored[0].VariableB);
            Assert.NotSame(stored[0], shown[0]);

            // What the editor hands back (LogicEditDialog.Expressions) is the stored form again.
            var back = ExpressionHelper.ConvertLocalizedExpressions(shown);
            Assert.Equal(new[] { "1", "True", "False", "||Data|Today" }, back.Select(e => e.VariableB));
            Assert.Equal(stored.Select(e => e.ToString()), back.Select(e => e.ToString()));

            // A day the editor does not know is stored as Sunday.
            shown[0].VariableB = "'Someday'";
            // 'Someday' is not a known day, so it goes back as 0.
            Assert.Equal("0", ExpressionHelper.ConvertLocalizedExpressions(shown)[0].VariableB);
        }

        [Fact]
        public void Pasted_rules_are_appended_to_the_rows_there_as_copies()
        {
            var rows = new ObservableCollection<LogicExpression> { new LogicExpression { VariableA = "Store:Open", VariableB = "True" } };
            var pasted = StoredRules();

            // The existing row stays first and the four pasted rules follow it as copies with the
            // same text.
            var joined = ExpressionHelper.TransferExpressions(pasted, rows, true);

            Assert.Equal(5, joined.Count);
            Assert.Same(rows[0], joined[0]);
            Assert.NotSame(pasted[0], joined[1]);
            Assert.Equal(pasted[0].ToString(), joined[1].ToString());
            // A null source gives an empty list, not the existing rows.
            Assert.Empty(ExpressionHelper.TransferExpressions(null, rows, true));
        }

        [Fact]
        public void Copied_rules_paste_back_as_they_were()
        {
            // CopyExpression puts ToXML("rules", ...) on the clipboard; paste takes only a "rules" root and reads it back.
            var clip = LogicExpressionHelper.ToXML("rules", StoredRules()).ToString();
            Assert.Equal("rules", XDocument.Parse(clip).Root.Name.LocalName);

            var pasted = LogicExpressionHelper.FromXML(clip);

            Assert.Equal(StoredRules().Select(e => e.ToString()), pasted.Select(e => e.ToString()));
            // The server path comes through as well as the text. An empty string gives null.
            Assert.Equal("||Data|Today", pasted[3].VariableBDataServerPath);
            Assert.Null(LogicExpressionHelper.FromXML(string.Empty));
        }

        [Fact]
        public void The_rules_filter_is_accepted_when_it_reads_as_a_condition()
        {
            var filter = StoredRules().AsLogicFilter();
            // OpenBrackets and ClosedBrackets become parentheses, names are put in square
            // brackets, And and Or are written in capitals, and the server path in VariableB is
            // written as a name.
            Assert.Equal("([DayOfTheWeek] = 1 OR [Weather:Sunny] = True) AND [Store:Open] != False AND [DayOfTheWeek] = [||Data|Today]", filter);

            var evaluator = new TokenEvaluator(filter);
            // The error message is passed along, so a failure shows what the evaluator objected
            // to.
            Assert.False(evaluator.AnyErrors, evaluator.LastErrorMessage);
            // IIF, quoted text, a comment, NOT and '..' are all accepted by the evaluator.
            Assert.False(new TokenEvaluator("IIF([A] > 2, 'x', 'y') = 'x' /* note */ AND NOT [B] .. 'z'").AnyErrors);
            // A rule with nothing set writes no text.
            Assert.Equal(string.Empty, LogicExpressionHelper.ToString(new[] { new LogicExpression() }));

            // Rows the user left without And or Or read as two conditions side by side.
            var rules = StoredRules();
            rules[2].ContinuationANDOR = string.Empty;
            // With no continuation on the third rule, two conditions stand side by side and the
            // evaluator reports an error.
            Assert.True(new TokenEvaluator(rules.AsLogicFilter()).AnyErrors);
        }

        [Theory]
        [InlineData("[A] = 1 [B] = 2", "Expected AND or OR")]
        [InlineData("([A] = 1", "Missing closing bracket")]
        [InlineData("[A] = 1)", "Closing bracket without an opening one")]
        [InlineData("[A] =", "Missing value after '='")]
        [InlineData("[A] = 'open", "Missing closing quote")]
        [InlineData("[A] =< 1", "Unknown comparison '=<'")]
        [InlineData("[A] = 1 AND", "ends where a value is expected")]
        [InlineData("IIF([A], 1) = 1", "IIF at position 1 takes a condition and two values")]
        [InlineData("Weather = 1", "Unknown name 'Weather'")]
        [InlineData("", "The expression is empty")]
        public void A_filter_that_does_not_read_as_a_condition_is_refused_with_its_fault(string filter, string fault)
        {
            // Each case must set AnyErrors and have its fault's text somewhere in
            // LastErrorMessage.
            var evaluator = new TokenEvaluator(filter);

            Assert.True(evaluator.AnyErrors);
            Assert.Contains(fault, evaluator.LastErrorMessage);
        }
    }
}
