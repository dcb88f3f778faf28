/*
 * Calls FlashActionMethodConverter.Convert directly with the two values a multi-binding would
 * pass: a method name and its argument list. WpfTypes.Register runs in the constructor before each
 * test.
 */
using Daltemex.Presentation.Design;
using Xunit;

namespace Daltemex.LayoutDesigner.Tests
{
    /// <summary>The action method converter, called as a multi-binding calls it.</summary>
    public class ConverterTests
    {
        public ConverterTests()
        {
            WpfTypes.Register();
        }

        [Fact]
        public void AMethodNameWithoutItsArgumentListShowsAnEmptyCall()
        {
            var converter = new FlashActionMethodConverter();

            Assert.Equal("Play()", converter.Convert(new object[] { "Play", null }, typeof(string), null, null));
            // Each argument becomes quoted text, so the integer 2 shows as "2", and the arguments
            // are joined by a comma and a space.
            Assert.Equal("Play(\"a\", \"2\")", converter.Convert(new object[] { "Play", new System.Collections.Generic.List<object> { "a", 2 } }, typeof(string), null, null));
        }
    }
}
