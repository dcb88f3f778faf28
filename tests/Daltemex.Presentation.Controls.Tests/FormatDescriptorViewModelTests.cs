/*
 * Checks FormatDescriptorModelBuilder, which picks a view model for a format kind or for an
 * existing descriptor. The numeric test shows the sample parsed in the source culture, shown in
 * the display culture, and updated when the descriptor changes. The second test shows a custom
 * date-time descriptor and the user's custom formats handed to their page, and the general page
 * coming back as one shared instance.
 */
using System.Globalization;
using Daltemex.Presentation.Controls.Dialogs;
using Daltemex.Presentation.Data;
using Xunit;

namespace Daltemex.Presentation.Controls.Tests
{
    public class FormatDescriptorViewModelTests
    {
        [Fact]
        public void A_numeric_page_reads_the_sample_in_the_source_locale_and_shows_it_in_the_display_locale()
        {
            var model = FormatDescriptorModelBuilder.CreateDefaultDescriptorModel(DataFormatDescriptorKind.Numeric, "en-US", "de-DE", null);
            Assert.IsType<NumericFormatDescriptorViewModel>(model);
            var descriptor = Assert.IsType<NumericFormatDescriptor>(model.GetFormatDescriptor());
            // A new numeric descriptor starts with the builder's default decimal count and with
            // thousands separators on.
            Assert.Equal(FormatDescriptorModelBuilder.DefaultNumberOfDecimalDigits, descriptor.NumberOfDecimals);
            Assert.True(descriptor.UseThousandsSeparator);

            model.SampleSourceValue = "1234.5";
            // 1234.5 is read with the en-US decimal point and shown in de-DE with two decimals.
            // The expected text is made with that same culture instead of being written out.
            Assert.Equal(1234.5.ToString("N2", CultureInfo.GetCultureInfo("de-DE")), model.SampleDisplayValue);

            // A change of the descriptor shows at once.
            descriptor.NumberOfDecimals = 0;
            // The model picks up the change to the descriptor it handed out, without a new sample
            // being set.
            Assert.Equal(1234.5.ToString("N0", CultureInfo.GetCultureInfo("de-DE")), model.SampleDisplayValue);

            model.SampleSourceValue = "not a number";
            // Text that is not a number gives a fixed message that ends in a literal backslash and
            // n.
            Assert.Equal("This value can't be converted to \\n", model.SampleDisplayValue);
        }

        [Fact]
        public void An_existing_descriptor_gets_the_page_of_its_kind_with_the_users_custom_formats()
        {
            var custom = DateTimeFormatDescriptor.GetCustomDateTimeFormatDescriptor();
            var model = FormatDescriptorModelBuilder.CreateFormatDescriptorModel(custom, new[] { "yyyy", "HH:mm" });
            var page = Assert.IsType<DateTimeFormatDescriptorViewModel>(model);
            Assert.Equal(DataFormatDescriptorKind.CustomDateTime, page.DataFormatKind);
            Assert.Equal(new[] { "yyyy", "HH:mm" }, page.AdditionalCustomFormats);
            // The page holds the very descriptor that was passed in.
            Assert.Same(custom, page.GetFormatDescriptor());

            var text = FormatDescriptorModelBuilder.CreateFormatDescriptorModel(new TextFormatDescriptor(), null);
            Assert.IsType<TextFormatDescriptorViewModel>(text);

            // The general page is one page, shared.
            Assert.Same(FormatDescriptorModelBuilder.CreateDefaultDescriptorModel(DataFormatDescriptorKind.General, null, null, null),
                FormatDescriptorModelBuilder.CreateFormatDescriptorModel(new GeneralFormatDescriptor(), null));
        }
    }
}
