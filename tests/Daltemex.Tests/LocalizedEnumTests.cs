/*
 * Tests that values of ImportExportProgress.Stage and MoxieCommonLocalized.StatusState map to
 * their resource text, and that the Stage type converter reads that text back into the value.
 */
using System.ComponentModel;
using Daltemex.Common;
using Xunit;

namespace Daltemex.Tests
{
    public class LocalizedEnumTests
    {
        [Fact]
        public void Stage_converts_to_its_resource_text_and_back()
        {
            var converter = TypeDescriptor.GetConverter(typeof(ImportExportProgress.Stage));

            Assert.Equal("Reading input file", ImportExportProgress.GetStageResourceString(ImportExportProgress.Stage.ReadingFile));
            Assert.Equal(ImportExportProgress.Stage.ReadingFile, converter.ConvertFromString("Reading input file"));
        }

        [Fact]
        public void Status_state_text_comes_from_the_resources()
        {
            // StartsWith is used because only the beginning of the resource text is fixed by this
            // check.
            Assert.StartsWith("Service state changed to Started",
                MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.ServiceStarted));
        }
    }
}
