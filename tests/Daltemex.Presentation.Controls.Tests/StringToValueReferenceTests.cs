/*
 * Checks the multi-value converter and validation rule used for value references. Cleared text
 * reaches the rule as DependencyProperty.UnsetValue and must fail. A pair of null inputs converts
 * to null text. WpfTypes.Register runs in the constructor, which xunit calls before each test.
 */
using System.Globalization;
using System.Windows;
using Daltemex.MapBuilder.Tests;
using Xunit;

namespace Daltemex.Presentation.Controls.Tests
{
    public class StringToValueReferenceTests
    {
        public StringToValueReferenceTests()
        {
            WpfTypes.Register();
        }

        [Fact]
        public void A_cleared_reference_text_fails_validation()
        {
            // The converter gives back the unset value for cleared text; the rule reads it.
            var rule = new StringToValueReferenceValidationRule { ValidationRule = (pointer, source) => true };
            // The inner delegate accepts any input, so a false Item1 comes from the unset value
            // alone.
            var result = WpfTypes.Validate(rule, new object[] { DependencyProperty.UnsetValue, null });
            Assert.False(result.Item1);
        }

        [Fact]
        public void A_reference_not_yet_set_shows_no_text()
        {
            var converter = new StringToValueReferenceConverter();
            Assert.Null(converter.Convert(new object[] { null, null }, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
