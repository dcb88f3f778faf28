/*
 * Checks the zip validator against archives built with DotNetZip. An archive whose entry sits
 * under items/ with a Guid name and the .FolderItem extension passes, while one with another entry
 * name, a byte file that is not a readable archive, and a missing path all fail. A second test
 * makes sure a cancelled Validate does not stop a later SyncValidate from passing.
 */
using System;
using System.IO;
using Daltemex.ZipUtil;
using Ionic.Zip;
using Xunit;

namespace Daltemex.Tests
{
    public class ZipValidationTests
    {
        /// <summary>
        /// Writes a one-entry archive whose entry holds the text "content"; Save runs inside the
        /// using, so the file is complete before any validation.
        /// </summary>
        private static void Zip(string path, string entryName)
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry(entryName, "content");
                zip.Save(path);
            }
        }

        [Fact]
        public void Workspace_archive_passes_and_other_damaged_or_missing_ones_fail()
        {
            using (var folder = new TempFolder())
            {
                Zip(folder.File("workspace.zip"), "items/" + Guid.NewGuid() + ".FolderItem");
                Zip(folder.File("other.zip"), "items/readme.txt");
                // These bytes do not make a readable archive; the validator has to report false
                // rather than throw.
                File.WriteAllBytes(folder.File("bad.zip"), new byte[] { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 });

                Assert.True(new ZipFileValidator(folder.File("workspace.zip")).SyncValidate());
                Assert.False(new ZipFileValidator(folder.File("other.zip")).SyncValidate());
                Assert.False(new ZipFileValidator(folder.File("bad.zip")).SyncValidate());
                Assert.False(new ZipFileValidator(folder.File("none.zip")).SyncValidate());
            }
        }

        [Fact]
        public void Workspace_archive_still_passes_after_an_earlier_validation_was_cancelled()
        {
            using (var folder = new TempFolder())
            {
                Zip(folder.File("workspace.zip"), "items/" + Guid.NewGuid() + ".FolderItem");
                var validator = new ZipFileValidator(folder.File("workspace.zip"));
                // Validate returns no result here; the Cancel right after it must not leave the
                // validator in a state that fails the next run.
                validator.Validate();
                validator.Cancel();

                Assert.True(validator.SyncValidate());
            }
        }
    }
}
