using System.Globalization;
using Daltemex.MapBuilder.Tests;
using Xunit;

namespace Daltemex.Presentation.Controls.Tests
{
    public class ConverterEditModeToRadioButtonOptionsTests
    {
        public ConverterEditModeToRadioButtonOptionsTests()
        {
            WpfTypes.Register();
        }

        [Fact]
        public void Only_the_checked_radio_button_writes_its_edit_mode_back()
        {
            var converter = new ConverterEditModeToRadioButtonOptions();
            Assert.Equal(ConverterEditMode.LinkFrom, converter.ConvertBack(true, typeof(ConverterEditMode), ConverterEditMode.LinkFrom, CultureInfo.InvariantCulture));
            // The button of the mode just left is unchecked too; it must not write that mode back.
            Assert.IsNotType<ConverterEditMode>(converter.ConvertBack(false, typeof(ConverterEditMode), ConverterEditMode.NewCopyFrom, CultureInfo.InvariantCulture));
        }
    }
}
