/*
 * Checks ModuleProductTypeFilter's verdicts on module package names for commercial, enterprise and
 * absent licences, and that the filter calls its licence callback on each check instead of keeping
 * the first answer.
 */
using Daltemex.Common;
using Daltemex.Studio.Modules;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>The licence's hold on the server's modules (ServerModuleLoader keeps only those the filter passes).</summary>
    public class LicenceFilterTests
    {
        private static ModuleProductTypeFilter FilterFor(LicenseInformation licence)
        {
            // The lambda captures the parameter, so the filter sees this licence whenever it asks.
            return new ModuleProductTypeFilter(() => licence);
        }

        [Fact]
        public void CommercialLicence_HidesTheEnterpriseModules_ByNamePrefixIgnoringCase()
        {
            var filter = FilterFor(new LicenseInformation { BackOfficeType = MoxieProductType.CommercialWithDataSuite });

            // The script and sync manager modules are refused under this commercial licence
            // whatever the case of the name, while the schedule builder passes.
            Assert.False(filter.IsModuleValidForCurrentLicense("Daltemex.Script.Manager.Module.8.1.0.0.zip"));
            Assert.False(filter.IsModuleValidForCurrentLicense("daltemex.sync.manager.module.8.1.0.0.zip"));
            Assert.True(filter.IsModuleValidForCurrentLicense("Daltemex.Schedule.Builder.Module.8.1.0.0.zip"));
        }

        [Fact]
        public void EnterpriseOrUnknownLicence_AllowsEveryModule_ButNoUnnamedOne()
        {
            Assert.True(FilterFor(new LicenseInformation { BackOfficeType = MoxieProductType.Enterprise }).IsModuleValidForCurrentLicense("Daltemex.Permission.Manager.Module.8.1.0.0.zip"));
            // The data server refused or has not told the licence: the enterprise rule.
            Assert.True(FilterFor(null).IsModuleValidForCurrentLicense("Daltemex.Permission.Manager.Module.8.1.0.0.zip"));
            // An empty name is refused even under the null-licence rule that lets named modules
            // through.
            Assert.False(FilterFor(null).IsModuleValidForCurrentLicense(string.Empty));
        }

        [Fact]
        public void TheLicenceIsAskedAtEachCheck()
        {
            var licence = new LicenseInformation { BackOfficeType = MoxieProductType.Enterprise };
            // The lambda captures the local variable, so reassigning it below changes what the
            // next check sees.
            var filter = new ModuleProductTypeFilter(() => licence);
            Assert.True(filter.IsModuleValidForCurrentLicense("Daltemex.Script.Editor.Module.8.1.0.0.zip"));

            licence = new LicenseInformation { BackOfficeType = MoxieProductType.CommercialNoDataSuite };
            // The name allowed above is now refused, since the licence variable holds a commercial
            // licence without data suite.
            Assert.False(filter.IsModuleValidForCurrentLicense("Daltemex.Script.Editor.Module.8.1.0.0.zip"));
        }
    }
}
