using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.ZipUtil;
using Xunit;

namespace Daltemex.DataManager.Tests
{
    /// <summary>
    /// The Data Manager's jobs as its explorer runs them (new folder, rename, delete, paste, file import, promotion,
    /// workspace export and import, thumbnails), each seen by a second client of the data-server stand-in.
    /// </summary>
    public sealed class DataManagerJobTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly BackboneConnection _Connection;
        /// <summary>
        /// A second client. Seeing a change through it shows that the change reached the data
        /// server, not only _Connection's local tree.
        /// </summary>
        private readonly BackboneConnection _Other;

        public DataManagerJobTests()
        {
            _Connection = _Fixture.Connect();
            _Other = _Fixture.Connect();
        }

        public void Dispose()
        {
            // The file cache folder is read from the connection before disposal and deleted
            // afterwards if it exists; its location is not assumed to lie inside the fixture's
            // folder.
            var cache = _Connection.FileCacheFolder;
            _Fixture.Dispose();
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
        }

        /// <summary>
        /// Writes a blank PNG of the given size into the folder, creating the folder if needed, and
        /// gives its full path. The size is what the thumbnail test later reads back.
        /// </summary>
        internal static string Picture(string folder, string name, int width, int height)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>Builds a workspace as the explorer's new-workspace command does: Draft (37) and Release (38) areas.</summary>
        internal static BackboneDataFolder Workspace(BackboneConnection connection, string name)
        {
            var workspace = connection.EnsureFullPath("||Data|Workspaces|" + name);
            foreach (var area in new[] { "Draft", "Release" })
            {
                BackboneDataFolder folder;
                Assert.True(connection.TryAppendPublishFolder(workspace, area, out folder));
                // Each area is marked by a system metadata field named after it, holding 37 or 38
                // as an integer; the export test reads the Draft value back from the imported
                // copy.
                folder.SystemMetadata.Add(area, new MetaDataField(area, area == "Draft" ? 37 : 38, BackboneDataType.IntegerDataType));
                // Each area gets a Layouts folder, where the promotion and export tests put their
                // items.
                connection.EnsureFullPath(folder.FullPath + "|Layouts");
            }
            return workspace;
        }

        /// <summary>The folder or item at the path; null while the client has none there.</summary>
        internal static BackboneData Lookup(BackboneConnection connection, string path)
        {
            try
            {
                // The indexer throws ArgumentException for a path the client does not hold yet;
                // turning that into null lets Wait poll for it.
                return connection[path];
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Evaluates the value on the dispatcher thread until it is non-null, for up to 20 seconds,
        /// and gives it. The class constraint lets null mean "not yet".
        /// </summary>
        private T Wait<T>(Func<T> value) where T : class
        {
            T result = null;
            DataServerFixture.WaitFor(() => (result = _Fixture.On(value)) != null);
            return result;
        }

        [Fact]
        public void NewFolder_GetsTheNextFreeName_IsRenamedAndDeleted_OnTheServer()
        {
            // Both names come from NameGenerator over the current children: Folder 1, then Folder
            // 2. After the rename the children are Renamed and Folder 2, and the next name offered
            // is Folder 3, not the freed Folder 1.
            var names = _Fixture.On(() =>
            {
                var data = _Connection.Root.FindChild("Data");
                var made = new List<string>();
                for (int i = 0; i < 2; i++)
                {
                    BackboneDataFolder folder;
                    Assert.True(_Connection.TryAppendPublishFolder(data, NameGenerator.GetNewName(data, "Folder"), out folder));
                    made.Add(folder.Name);
                }
                data.FindChild("Folder 1").Name = "Renamed";
                return made;
            });
            Assert.Equal(new[] { "Folder 1", "Folder 2" }, names);
            Wait(() => _Other.Root.FindChild("Data").FindChild("Renamed"));
            Assert.Equal("Folder 3", _Fixture.On(() => NameGenerator.GetNewName(_Connection.Root.FindChild("Data"), "Folder")));

            // Deletion is checked three ways: TryDelete's result, the folder leaving the other
            // client's tree, and a client connected afterwards loading only Folder 2.
            Assert.True(_Fixture.On(() => _Connection.TryDelete(new BackboneDataPointer("||Data|Renamed"))));
            DataServerFixture.WaitFor(() => _Fixture.On(() => _Other.Root.FindChild("Data").FindChild("Renamed") == null));
            var fresh = _Fixture.Connect();
            Assert.Equal(new[] { "Folder 2" }, _Fixture.On(() => fresh.Root.FindChild("Data").Children.Select(f => f.Name).ToArray()));
        }

        [Fact]
        public void PastedClipboardSelection_IsCopiedWithItsMetadata_AndCutMovesIt()
        {
            var copied = new List<ItemsOperationCompletedEventArgs>();
            var moved = new List<ItemsOperationCompletedEventArgs>();
            var clipboard = _Fixture.On(() =>
            {
                var source = _Connection.EnsureFullPath("||Data|Source|Sub");
                var item = new BackboneDataItem("Note", "hello", BackboneDataType.StringDataType);
                item.UserMetadata.Add("Owner", new MetaDataField("Owner", "Ann"));
                _Connection.AppendPublishItem(source, item);
                _Connection.EnsureFullPath("||Data|Target");
                _Connection.CopyCompleted += (s, e) => copied.Add(e);
                _Connection.MoveCompleted += (s, e) => moved.Add(e);
                // The selection goes through BinaryFormatter as clipboard data would. The
                // deserialized copy is read through its PointerList, and its full paths are
                // resolved again on the connection.
                var selection = new BackboneDataClipboardFormat(new List<ISupportsMetadata> { source, item });
                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, selection);
                return stream.ToArray();
            });
            var pasted = (BackboneDataClipboardFormat)new BinaryFormatter().Deserialize(new MemoryStream(clipboard));
            Assert.Equal(new[] { "||Data|Source|Sub", "||Data|Source|Sub|Note" }, pasted.PointerList.Select(p => p.FullPath));

            _Fixture.On(() =>
            {
                var target = _Connection.GetFolder(new BackboneDataPointer("||Data|Target"));
                var folder = _Connection.GetFolder(_Connection.ResolvePointer(pasted.PointerList[0].FullPath));
                // The folder Sub is copied with its Note, and the original Note is moved. Both
                // report later through CopyCompleted and MoveCompleted, carrying the user state
                // passed here.
                Assert.True(_Connection.TryCopy(target, folder, false, "copy"));
                var item = (BackboneDataItem)_Connection[_Connection.ResolvePointer(pasted.PointerList[1].FullPath)];
                Assert.True(_Connection.TryMove(target, new List<BackboneDataItem> { item }, false, "move"));
            });
            // The lists are read on the dispatcher thread, where the handlers add to them, so the
            // check does not race the additions.
            DataServerFixture.WaitFor(() => _Fixture.On(() => copied.Count == 1 && moved.Count == 1));
            Assert.Null(copied[0].OperationError);
            Assert.Equal("copy", copied[0].UserState);
            Assert.Equal(new[] { "||Data|Target|Sub" }, copied[0].Folders.Select(f => f.FullPath));
            Assert.Equal(new[] { "||Data|Target|Sub|Note" }, copied[0].Items.Select(i => i.FullPath));

            // The copy keeps the value and the move keeps the user metadata. Once the move is
            // done, the source folder has no items left on the other client.
            var copy = Wait(() => Lookup(_Other, "||Data|Target|Sub|Note") as BackboneDataItem);
            var movedItem = Wait(() => Lookup(_Other, "||Data|Target|Note") as BackboneDataItem);
            Assert.Equal("hello", _Fixture.On(() => copy.Value));
            Assert.Equal("Ann", _Fixture.On(() => movedItem.UserMetadata["Owner"].Value));
            DataServerFixture.WaitFor(() => _Fixture.On(() => _Other.GetFolder(new BackboneDataPointer("||Data|Source|Sub")).Items.Count == 0));
        }

        [Fact]
        public void FileImport_OfAFolder_CreatesItsItems_AndUploadsItsFiles()
        {
            // The folder holds a layout file, a picture and a Thumbs.db. The import takes the
            // first two and reports Thumbs.db as not imported. Only the picture is uploaded as a
            // file, so exactly one UploadComplete is awaited.
            var local = Path.Combine(_Fixture.Folder, "import", "Show");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "intro.layout"), "<layout />");
            var picture = Picture(local, "logo.png", 40, 20);
            File.WriteAllText(Path.Combine(local, "Thumbs.db"), "cache");
            FileImportEventArgs result = null;
            var uploaded = new List<TransmissionCompletedEventArgs>();
            _Fixture.On(() =>
            {
                _Connection.UploadComplete += (s, e) => uploaded.Add(e);
                var import = new FileImport(new[] { local }, _Connection, _Connection.Root.FindChild("Data"));
                import.ImportCompleted += (s, e) => result = e;
                import.ProcessImportList();
            });

            // The import result and the upload are awaited together, so the check does not depend
            // on which comes first.
            DataServerFixture.WaitFor(() => _Fixture.On(() => result != null && uploaded.Count == 1));
            Assert.Equal(2, result.ImportedPaths.Count);
            Assert.True(result.NotImportedPaths.ContainsKey(Path.Combine(local, "Thumbs.db")));
            Assert.True(uploaded[0].Succeeded);
            Assert.Equal("||Data|Show|logo.png", _Fixture.On(() => uploaded[0].Item.FullPath));

            var layout = Wait(() => Lookup(_Other, "||Data|Show|intro.layout") as BackboneDataItem);
            // The layout file becomes an item of the layout type holding the file's text. The
            // picture becomes a file item whose extension is kept in system metadata.
            Assert.Equal(BackboneDataType.LayoutDataType, _Fixture.On(() => layout.DataType));
            Assert.Equal("<layout />", _Fixture.On(() => layout.Value));
            var file = Wait(() => Lookup(_Other, "||Data|Show|logo.png") as BackboneDataItem);
            Assert.Equal("png", _Fixture.On(() => file.SystemMetadata["Extension"].Value));
            DataServerFixture.WaitFor(() => _Fixture.On(() => file.FileIsOnDataServer == "1"));
            // The other client's computer has no copy of the file: it is fetched from the data server.
            var content = File.ReadAllBytes(picture);
            // The bytes are kept before the source is deleted, so the downloaded copy can be
            // compared with them.
            File.Delete(picture);
            var downloaded = new ManualResetEvent(false);
            _Fixture.On(() =>
            {
                _Other.DownloadComplete += (s, e) => downloaded.Set();
                file.SubscribeToFile();
            });
            Assert.True(downloaded.WaitOne(TimeSpan.FromSeconds(20)));
            // A file item's value is a Uri to its local copy, here the other client's.
            Assert.Equal(content, File.ReadAllBytes(_Fixture.On(() => ((Uri)file.Value).LocalPath)));
        }

        [Fact]
        public void Promotion_CopiesTheDraftItemToRelease_WhereTheReleaseLocatorPoints()
        {
            var promoted = new List<ItemsOperationCompletedEventArgs>();
            var draftPath = "||Data|Workspaces|Shop|Draft|Layouts|Menu";
            var releasePath = "||Data|Workspaces|Shop|Release|Layouts|Menu";
            _Fixture.On(() =>
            {
                var workspace = Workspace(_Connection, "Shop");
                var layouts = _Connection.GetFolder(new BackboneDataPointer("||Data|Workspaces|Shop|Draft|Layouts"));
                var item = new BackboneDataItem("Menu", "<layout v=\"2\" />", BackboneDataType.LayoutDataType);
                _Connection.AppendPublishItem(layouts, item);
                _Connection.PromotionCompleted += (s, e) => promoted.Add(e);

                // The draft folder found for the item is the workspace's Draft area, whose sibling
                // is Release. The two locators differ only in that path segment.
                var draft = DataUtil.GetDraftFolder(item.Pointer, _Connection);
                Assert.Same(workspace, draft.Parent);
                Assert.Equal("Release", DataUtil.GetReleaseFolder(draft).Name);
                Assert.True(_Connection.CanPromote(draft.Parent));
                Assert.Equal(releasePath, _Connection.GetReleaseLocator(draftPath));
                Assert.Equal(draftPath, _Connection.GetDraftLocator(releasePath));
                // Promotion is asked of the workspace with no folders and one item, and completes
                // through PromotionCompleted.
                Assert.True(_Connection.TryPromote(draft.Parent, new List<BackboneDataFolder>(), new List<BackboneDataItem> { item }, "promote"));
            });

            DataServerFixture.WaitFor(() => _Fixture.On(() => promoted.Count == 1));
            Assert.Null(promoted[0].OperationError);
            Assert.Equal(new[] { releasePath }, promoted[0].Items.Select(i => i.FullPath));
            var release = Wait(() => Lookup(_Other, releasePath) as BackboneDataItem);
            Assert.Equal("<layout v=\"2\" />", _Fixture.On(() => release.Value));
        }

        [Fact]
        public void WorkspaceExport_WritesAPackageTheImportValidates_AndImportsAsANewWorkspace()
        {
            // The workspace holds a layout item and a picture file item. Export reports at least
            // three progress steps and writes a zip that ZipFileValidator accepts.
            var picture = Picture(Path.Combine(_Fixture.Folder, "pictures"), "logo.png", 30, 30);
            ExportOperationCompletedEventArgs exported = null;
            OperationCompletedEventArgs imported = null;
            var steps = new List<string>();
            var uploads = new List<TransmissionCompletedEventArgs>();
            _Fixture.On(() =>
            {
                var workspace = Workspace(_Connection, "Shop");
                var layouts = _Connection.GetFolder(new BackboneDataPointer("||Data|Workspaces|Shop|Draft|Layouts"));
                _Connection.AppendPublishItem(layouts, new BackboneDataItem("Menu", "<layout />", BackboneDataType.LayoutDataType));
                _Connection.AppendPublishItem(layouts, new BackboneDataItem("logo.png", new Uri(picture), BackboneDataType.UnknownFileDataType));
                _Connection.ExportOperationProgress += (s, e) => steps.Add(e.StepInfo);
                _Connection.ExportCompleted += (s, e) => exported = e;
                _Connection.ImportCompleted += (s, e) => imported = e;
                _Connection.UploadComplete += (s, e) => uploads.Add(e);
                _Connection.ExportAsync(workspace, "export");
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => exported != null));
            Assert.Null(exported.OperationError);
            Assert.Equal("export", exported.UserState);
            Assert.True(steps.Count >= 3);
            Assert.True(new ZipFileValidator(exported.Filename).SyncValidate());

            // Importing the package under a new name recreates the tree and the Draft metadata.
            // The import counts as finished only after two uploads, which are awaited along with
            // ImportCompleted.
            Assert.True(_Fixture.On(() => _Connection.TryImport("Shop copy", exported.Filename, "import")));
            DataServerFixture.WaitFor(() => _Fixture.On(() => imported != null && uploads.Count == 2));
            Assert.Null(imported.OperationError);
            Assert.All(uploads, u => Assert.True(u.Succeeded));
            var menu = Wait(() => Lookup(_Other, "||Data|Workspaces|Shop copy|Draft|Layouts|Menu") as BackboneDataItem);
            Assert.Equal("<layout />", _Fixture.On(() => menu.Value));
            Assert.Equal(37, _Fixture.On(() => _Other.GetFolder(new BackboneDataPointer("||Data|Workspaces|Shop copy|Draft")).SystemMetadata["Draft"].Value));
            // The logo is read on the importing connection, and its local copy must equal the
            // original picture byte for byte.
            var logo = _Fixture.On(() => _Connection["||Data|Workspaces|Shop copy|Draft|Layouts|logo.png"] as BackboneDataItem);
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(_Fixture.On(() => ((Uri)logo.Value).LocalPath)));
        }

        [Fact]
        public void Thumbnail_IsMadeForAPicture_NamedInItsMetadata_WithTheFileMetadata()
        {
            var picture = Picture(Path.Combine(_Fixture.Folder, "pictures"), "wide.png", 200, 100);
            var generated = new List<ThumnailGenerationEventArgs>();
            var thumbnail = _Fixture.On(() =>
            {
                var item = new BackboneDataItem("wide.png", new Uri(picture), BackboneDataType.UnknownFileDataType);
                _Connection.AppendPublishItem(_Connection.Root.FindChild("Data"), item);
                _Connection.ThumbnailGenerationEvent += (s, e) => generated.Add(e);
                _Connection.UpdateFileMetadata(item, true);
                // The file metadata is updated before the thumbnail is made. The thumbnail comes
                // back from the call, and the generation event has been raised once by the time On
                // returns, as the assertions right after show.
                return _Connection.GenerateThumbnail(item);
            });

            Assert.Single(generated);
            Assert.Same(thumbnail, generated[0].ThumbnailDataItem);
            using (var image = Image.FromFile(((Uri)thumbnail.Value).LocalPath))
            {
                // The 200 by 100 picture becomes 96 by 48, scaled by 0.48 on both sides, so its 2
                // to 1 shape is kept.
                Assert.Equal(new Size(96, 48), image.Size);
            }
            var other = Wait(() => Lookup(_Other, "||Data|wide.png") as BackboneDataItem);
            // As the other client sees it, the item's system metadata names the thumbnail's path
            // and carries the picture's width and extension.
            DataServerFixture.WaitFor(() => _Fixture.On(() => other.SystemMetadata.ContainsKey("Thumbnail")));
            Assert.Equal(thumbnail.FullPath, _Fixture.On(() => other.SystemMetadata["Thumbnail"].Value));
            Assert.Equal(200, _Fixture.On(() => other.SystemMetadata["Width"].Value));
            Assert.Equal("png", _Fixture.On(() => other.SystemMetadata["Extension"].Value));
        }
    }
}
