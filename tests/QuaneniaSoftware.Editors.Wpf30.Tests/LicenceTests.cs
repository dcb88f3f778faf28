/*
 * Checks that an EditorsLicenseToken made for this test object carries a licence yet reports
 * itself invalid.
 */
using QuaneniaSoftware.Products.Editors;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void The_editors_licence_token_is_never_valid()
        {
            using (var token = new EditorsLicenseToken(this))
            {
                Assert.NotNull(token.License);
                Assert.False(token.IsValid);
            }
        }
    }
}
