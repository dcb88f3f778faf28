/*
 * Exercises the rule and error paths of the data connection against a server supplied by
 * DataServerFixture. The paths covered are refused copy and move, copy conflicts, rename
 * collisions, failed package imports, promotion without a release folder, and batch pointer
 * resolution. Each test does its connection work inside _Fixture.On, which also hands back the
 * body's result, and collects asynchronous completions into lists through event handlers. Those
 * lists are then polled with DataServerFixture.WaitFor, wrapping each check in On. Several checks
 * read through a second connection from _Fixture.Connect, one that did not make the change.
 * Dispose shuts the fixture down and then removes the connection's file cache folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.ZipUtil;
using Ionic.Zip;
using Xunit;

namespace Daltemex.DataManager.Tests
{
    /// <summary>The rules and error paths under the Data Manager's jobs: rights, names, packages and promotion.</summary>
    public sealed class DataManagerRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own fixture,
        /// server and connection.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        /// <summary>
        /// Used by every test to create folders and items and to hook completion events.
        /// </summary>
        private readonly BackboneConnection _Connection;

        public DataManagerRuleTests()
        {
            _Connection = _Fixture.Connect();
        }

        public void Dispose()
        {
            // The cache path is taken before the fixture is disposed, while the connection is
            // still live; the folder is then deleted recursively, and only if it exists.
            var cache = _Connection.FileCacheFolder;
            _Fixture.Dispose();
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
        }

        /// <summary>
        /// Creates a string item and publishes it under folderPath, creating any missing folders
        /// through EnsureFullPath. It returns the local item so tests can change its rights or name
        /// afterwards.
        /// </summary>
        private BackboneDataItem Item(string folderPath, string name, string value)
        {
            var item = new BackboneDataItem(name, value, BackboneDataType.StringDataType);
            _Connection.AppendPublishItem(_Connection.EnsureFullPath(folderPath), item);
            return item;
        }

        [Fact]
        public void CopyAndMove_AreRefused_WhereTheTargetDeniesWriting_OrTheSourceDeniesDeleting()
        {
            // Stays empty: refused operations return false at once and raise no CopyCompleted.
            var copied = new List<ItemsOperationCompletedEventArgs>();
            _Fixture.On(() =>
            {
                var item = Item("||Data|Source", "Note", "hello");
                var closed = _Connection.EnsureFullPath("||Data|Closed");
                // With only Read rights, the folder refuses appending, copying in and creating a
                // subfolder, as the next asserts check.
                closed.SetAccessAttributes(AccessAttributes.Read);
                var open = _Connection.EnsureFullPath("||Data|Open");
                _Connection.CopyCompleted += (s, e) => copied.Add(e);

                Assert.False(_Connection.CanAppendPublish(closed));
                Assert.False(_Connection.TryCopy(closed, new List<BackboneDataItem> { item }, false, null));
                BackboneDataFolder sub;
                Assert.False(_Connection.TryAppendPublishFolder(closed, "Sub", out sub));
                Assert.Null(sub);

                // Setting the item to Copy rights leaves it unable to be deleted, so a move into
                // the writable Open folder is still refused.
                item.SetAccessAttributes(AccessAttributes.Copy);
                Assert.False(_Connection.TryMove(open, new List<BackboneDataItem> { item }, false, null));
                Assert.Empty(closed.Items);
                Assert.Empty(open.Items);
            });
            // An empty On round comes between the attempts and the check, so an event raised after
            // the first body would still be counted.
            _Fixture.On(() => { });
            Assert.Empty(copied);
        }

        [Fact]
        public void Copy_FailsForAFolderIntoItself_AndOntoATakenName_UnlessOverwriting()
        {
            // The asserts read copied[0], [1] and [2] as the results of the calls tagged 1, 2 and
            // 3, so completions are expected in call order.
            var copied = new List<ItemsOperationCompletedEventArgs>();
            _Fixture.On(() =>
            {
                _Connection.CopyCompleted += (s, e) => copied.Add(e);
                var folder = _Connection.EnsureFullPath("||Data|A");
                var inner = _Connection.EnsureFullPath("||Data|A|B");
                var item = Item("||Data|A", "Note", "new");
                Item("||Data|Target", "Note", "old");
                var target = _Connection.GetFolder(new BackboneDataPointer("||Data|Target"));

                // Copying A into its own child B is accepted here (true); the failure only shows
                // in the completion, which lists A as a failed folder.
                Assert.True(_Connection.TryCopy(inner, folder, false, 1));
                // Target already holds a Note, so without overwrite the completion lists the
                // source item as failed. With overwrite (tag 3) there is no error and the stored
                // value becomes "new".
                Assert.True(_Connection.TryCopy(target, new List<BackboneDataItem> { item }, false, 2));
                Assert.True(_Connection.TryCopy(target, new List<BackboneDataItem> { item }, true, 3));
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => copied.Count == 3));

            var intoItself = Assert.IsType<ItemsOperationError>(copied[0].OperationError);
            Assert.Equal(new[] { "||Data|A" }, intoItself.FailedFolders.Select(f => f.FullPath));
            var taken = Assert.IsType<ItemsOperationError>(copied[1].OperationError);
            Assert.Equal(new[] { "||Data|A|Note" }, taken.FailedItems.Select(i => i.FullPath));
            Assert.Null(copied[2].OperationError);
            var fresh = _Fixture.Connect();
            Assert.Equal("new", _Fixture.On(() => fresh["||Data|Target|Note"].Value));
            // B stays empty, showing the refused folder copy left nothing inside it.
            Assert.Empty(_Fixture.On(() => fresh.GetFolder(new BackboneDataPointer("||Data|A|B")).Children));
        }

        [Fact]
        public void Rename_OntoATakenName_IsRefusedByTheServer_AndKeepsTheOldName()
        {
            _Fixture.On(() =>
            {
                Item("||Data", "First", "1");
                var second = Item("||Data", "Second", "2");
                // The setter sends the rename to the server, which throws because First exists;
                // the local name stays Second and a fresh connection still reads "2" there.
                Assert.Throws<DataServerException>(() => second.Name = "First");
                Assert.Equal("Second", second.Name);
            });
            var fresh = _Fixture.Connect();
            Assert.Equal("2", _Fixture.On(() => fresh["||Data|Second"].Value));
        }

        [Fact]
        public void Import_OfAFileWithoutWorkspace_OrOntoATakenName_CompletesWithAnError()
        {
            // A zip with one text entry and no workspace, which ZipFileValidator already rejects.
            var notAPackage = Path.Combine(_Fixture.Folder, "notes.zip");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("notes.txt", "no workspace here");
                zip.Save(notAPackage);
            }
            Assert.False(new ZipFileValidator(notAPackage).SyncValidate());

            var done = new List<OperationCompletedEventArgs>();
            ExportOperationCompletedEventArgs exported = null;
            _Fixture.On(() =>
            {
                _Connection.ImportCompleted += (s, e) => done.Add(e);
                _Connection.ExportCompleted += (s, e) => exported = e;
                // Exporting the existing workspace Shop yields a real package, whose file name is
                // reused for the second import.
                _Connection.ExportAsync(DataManagerJobTests.Workspace(_Connection, "Shop"), null);
                // TryImport accepts the bad file (true); the failure arrives later through
                // ImportCompleted as an InvalidDataException.
                Assert.True(_Connection.TryImport("Other", notAPackage, 1));
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => done.Count == 1 && exported != null));
            Assert.IsType<InvalidDataException>(done[0].OperationError);

            // Importing the exported package under the taken name Shop completes with
            // InvalidOperationException, and Shop remains the only workspace.
            _Fixture.On(() => Assert.True(_Connection.TryImport("Shop", exported.Filename, 2)));
            DataServerFixture.WaitFor(() => _Fixture.On(() => done.Count == 2));
            Assert.IsType<InvalidOperationException>(done[1].OperationError);
            Assert.Equal(new[] { "Shop" }, _Fixture.On(() => _Connection.GetFolder(new BackboneDataPointer("||Data|Workspaces")).Children.Select(f => f.Name).ToArray()));
        }

        [Fact]
        public void Promotion_IsRefusedWithoutAReleaseFolder_AndAnOldDraftMarkerIsUpgraded()
        {
            _Fixture.On(() =>
            {
                var draft = _Connection.EnsureFullPath("||Data|Workspaces|Old|Draft");
                // Marks Draft as a draft folder with DataUtil's draft marker value.
                draft.SystemMetadata.Add("Draft", new MetaDataField("Draft", DataUtil.DraftSysMetadataFieldValue, BackboneDataType.StringDataType));
                var item = Item("||Data|Workspaces|Old|Draft|Layouts", "Menu", "<layout />");

                Assert.Same(draft, DataUtil.GetDraftFolder(item.Pointer, _Connection));
                // Once GetDraftFolder has found the folder through the item's pointer, the marker
                // is expected to hold 37.
                Assert.Equal(37, draft.SystemMetadata["Draft"].Value);
                // With no release folder for the draft, CanPromote and TryPromote both refuse, and
                // GetReleaseLocator hands back the item's own path.
                Assert.Null(DataUtil.GetReleaseFolder(draft));
                Assert.False(_Connection.CanPromote(draft.Parent));
                Assert.False(_Connection.TryPromote(draft.Parent, new List<BackboneDataFolder>(), new List<BackboneDataItem> { item }, null));
                Assert.Equal(item.FullPath, _Connection.GetReleaseLocator(item.FullPath));
            });
        }

        [Fact]
        public void BatchResolve_AnswersForEveryPath_FoundOrNot_AndAgainWhenAMissingOneAppears()
        {
            var answers = new List<Tuple<string, bool>>();
            _Fixture.On(() =>
            {
                Item("||Data|Workspaces", "Taken", "x");
                // Both paths go in one batch, and each pointer raises PointerResolved whether or
                // not its path exists. Handlers attached after the call, in the same On body,
                // still get the answers.
                var pointers = _Connection.ResolvePointersViaBatch(new List<string> { "||Data|Workspaces|Taken", "||Data|Workspaces|Free" }, true);
                foreach (var pointer in pointers)
                {
                    pointer.PointerResolved += (s, e) => answers.Add(Tuple.Create(e.Pointer.FullPath, e.Successful));
                }
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => answers.Count == 2));
            // Answers come in request order: Taken found, Free not found.
            Assert.Equal(new[] { Tuple.Create("||Data|Workspaces|Taken", true), Tuple.Create("||Data|Workspaces|Free", false) }, answers);
            // Publishing an item at the missing path makes the Free pointer resolve again, this
            // time successfully.
            _Fixture.On(() => Item("||Data|Workspaces", "Free", "y"));
            DataServerFixture.WaitFor(() => _Fixture.On(() => answers.Count == 3));
            Assert.Equal(Tuple.Create("||Data|Workspaces|Free", true), answers[2]);
        }
    }
}
