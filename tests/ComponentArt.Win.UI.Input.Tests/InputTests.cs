/*
 * Exercises the ComponentArt input helpers: the masked-input transforms (mask, unmask and
 * validate), the SQL text of ComboBoxDataCondition under a culture other than the invariant one,
 * and Licensing.VerifyLicense called with a local IControl that records the call.
 */
using System;
using System.Globalization;
using System.Threading;
using ComponentArt.Win.UI;
using ComponentArt.Win.UI.Input;
using Xunit;

public class InputTests
{
    [Fact]
    public void MasksGroupTheRawInputAndValidationTakesItUnmasked()
    {
        MaskedInputTransform card = new MaskedInputValidation.CreditCard.VisaMasterCard();
        // Sixteen digits are grouped in fours with dashes, while fifteen digits come back
        // unchanged. Validate takes only the raw digits, so the masked form fails.
        Assert.Equal("1234-5678-1234-5678", card.Mask("1234567812345678"));
        Assert.Equal("1234567812345678", card.Unmask("1234-5678-1234-5678"));
        Assert.True(card.Validate("1234567812345678"));
        Assert.False(card.Validate("1234-5678-1234-5678"));
        Assert.Equal("123456781234567", card.Mask("123456781234567"));
        Assert.Equal(InputTextBoxRestrictions.Numeric, card.Restrict);

        MaskedInputTransform canada = new MaskedInputValidation.PostalCode.Canada();
        // The Canadian mask upper-cases the input and inserts a space after the third character,
        // which turns "k1a0b1" into "K1A 0B1". Validation accepts the raw lower-case form.
        Assert.Equal("K1A 0B1", canada.Mask("k1a0b1"));
        Assert.True(canada.Validate("k1a0b1"));
        Assert.False(canada.Validate("K1A 0B1"));

        MaskedInputTransform zip = new MaskedInputValidation.ZipCode();
        // Nine digits become 5+4 with a dash. Five digits validate and four do not.
        Assert.Equal("12345-6789", zip.Mask("123456789"));
        Assert.True(zip.Validate("12345"));
        Assert.False(zip.Validate("1234"));

        MaskedInputTransform custom = new MaskedInputValidation.Custom(@"\d{3}", 8);
        // The pattern only needs to match part of the input: "ab123" holds three digits in a row,
        // and "ab12" does not.
        Assert.True(custom.Validate("ab123"));
        Assert.False(custom.Validate("ab12"));
    }

    [Fact]
    public void FilterNumbersAndDatesAreWrittenTheSameUnderAnyCulture()
    {
        CultureInfo old = Thread.CurrentThread.CurrentCulture;
        // de-DE writes 1.5 as "1,5" and puts the day first in dates. The expected "1.5" and
        // "03/01/2024 00:00:00" (month first) show the SQL text does not follow the thread's
        // culture.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("[Price] = 1.5", new ComboBoxDataCondition("Price", 1.5).ToSqlString());
            Assert.Equal("[Added] > '03/01/2024 00:00:00'",
                new ComboBoxDataCondition("Added", new DateTime(2024, 3, 1), ComboBoxDataConditionOperand.GreaterThan).ToSqlString());
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = old;
        }
    }

    /// <summary>
    /// Records whether TreatAsUnlicensed was called, so the test can see what VerifyLicense did.
    /// </summary>
    private class Control : IControl
    {
        public bool Unlicensed;

        public void TreatAsUnlicensed()
        {
            Unlicensed = true;
        }
    }

    [Fact]
    public void TheLicenceCheckTreatsEveryControlAsUnlicensed()
    {
        // RangeSlider and BaseRangeSlider call this when their template is applied.
        Control control = new Control();
        Licensing.VerifyLicense(control);
        Assert.True(control.Unlicensed);
    }
}
