/*
 * Packs a folder's tree into a zip package in the file cache and rebuilds a new workspace from
 * such a package. On export, Pack walks the tree on the calling thread and lists the file items
 * under numbered entry names; a worker thread then fetches each file, from its local copy or from
 * the server, adds the tree XML and saves the zip. On import, a worker thread reads the zip,
 * telling the tree entry from file entries by suffix, then posts to the dispatcher, where the
 * workspace is added and Unpack recreates folders and items through CreateFolder and
 * AppendPublishItem. Progress and completion events are raised on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Common;
using Ionic.Zip;

namespace Daltemex.Data
{
    /// <summary>
    /// Workspace packages (.mxd, zip): ExportAsync writes a folder with all it holds into a package in the file cache
    /// (ExportOperationProgress, DownloadProgress, then ExportCompleted naming the file); TryImport builds a new
    /// workspace of "||Data|Workspaces" from a package (ImportOperationProgress, UploadProgress, then ImportCompleted).
    /// A package holds the folder's tree as XML ("&lt;guid&gt;.FolderItem", the form workspace packages are known
    /// by) and the files of its file items ("Files/&lt;n&gt;", named by the item's "file" attribute).
    /// </summary>
    public partial class BackboneConnection
    {
        /// <summary>
        /// Imports go under this folder, which EnsureFullPath creates when it is missing.
        /// </summary>
        private const string WorkspacesFolderPath = "||Data|Workspaces";
        private const string PackageTreeSuffix = ".FolderItem";
        /// <summary>
        /// Attribute of an item element naming its zip entry; an item without it is rebuilt from
        /// its value text alone.
        /// </summary>
        private const string PackageFileAttribute = "file";

        public event EventHandler<BackboneConnectionOperationProgressEventArgs> ExportOperationProgress;

        public event EventHandler<ExportOperationCompletedEventArgs> ExportCompleted;

        public event EventHandler<BackboneConnectionOperationProgressEventArgs> ImportOperationProgress;

        public event EventHandler<OperationCompletedEventArgs> ImportCompleted;

        /// <summary>Writes the folder into a package in the file cache, on a worker thread.</summary>
        public void ExportAsync(BackboneDataFolder folder, object userState)
        {
            // These first steps and Pack run on the calling thread; the worker only uses the
            // finished XElement and the list of file items.
            ExportProgress(ImportExportProgress.Stage.ContactDataServer, ImportExportProgress.Step.ExportRequest, userState);
            var files = new List<KeyValuePair<string, BackboneDataItem>>();
            var tree = Pack(folder, files);
            ExportProgress(ImportExportProgress.Stage.CreateMxd, ImportExportProgress.Step.FindWorkspaceItems, userState);
            // The path is fixed before the worker starts, so it is the name later given in
            // ExportCompleted; the "N" form is 32 hex digits without hyphens.
            var package = Path.Combine(FileCacheFolder, Guid.NewGuid().ToString("N") + ".mxd");
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception error = null;
                try
                {
                    Directory.CreateDirectory(FileCacheFolder);
                    using (var zip = new ZipFile(Encoding.UTF8))
                    {
                        ExportProgress(ImportExportProgress.Stage.CreateMxd, ImportExportProgress.Step.CollectingFiles, userState);
                        for (int i = 0; i < files.Count; i++)
                        {
                            var local = LocalFile(files[i].Value);
                            // A local copy is read from disk; otherwise the first field of the
                            // server's FILEGET answer is decoded from Base64.
                            zip.AddEntry(files[i].Key, local != null ? File.ReadAllBytes(local) : Convert.FromBase64String(_Channel.Request("FILEGET", files[i].Value.FullPath)[0]));
                            // Declared inside the loop, so each posted lambda keeps its own value:
                            // with 3 files it posts 1/3, 2/3, then 1.0.
                            var progress = (double)(i + 1) / files.Count;
                            Post(() => DownloadProgress?.Invoke(this, new ProgressChangedEventArgs(null, progress, userState)));
                        }
                        ExportProgress(ImportExportProgress.Stage.CreateMxd, ImportExportProgress.Step.BuildWorkspaceFile, userState);
                        // The entry is named by a fresh Guid; import looks only for the suffix,
                        // not for this name.
                        zip.AddEntry(Guid.NewGuid().ToString("D") + PackageTreeSuffix, tree.ToString(), Encoding.UTF8);
                        ExportProgress(ImportExportProgress.Stage.CreateMxd, ImportExportProgress.Step.CreateCompressedMxdFile, userState);
                        zip.Save(package);
                    }
                    ExportProgress(ImportExportProgress.Stage.ExportDone, ImportExportProgress.Step.ExportComplete, userState);
                }
                catch (Exception ex) when (ex is IOException || ex is DataServerException || ex is UnauthorizedAccessException || ex is ZipException)
                {
                    error = ex;
                }
                // On failure the package name is null and the error is passed on, so handlers must
                // not open the file then.
                var args = new ExportOperationCompletedEventArgs(error == null ? package : null, error, false, userState);
                Post(() => ExportCompleted?.Invoke(this, args));
            });
        }

        /// <summary>
        /// Builds the workspace of the name in "||Data|Workspaces" from the package; false when the user may not import.
        /// The package is read on a worker thread; the workspace is built on the connection's dispatcher.
        /// </summary>
        public bool TryImport(string workspaceName, string packagePath, object userState)
        {
            // When refused, no work is queued and none of the import events are raised.
            if (!CanImport())
            {
                return false;
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                XElement tree = null;
                // Names are matched ignoring case, so an entry stored as "files/0" still matches
                // an item's "Files/0" attribute.
                var files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                Exception error = null;
                try
                {
                    ImportProgress(ImportExportProgress.Stage.ReadingFile, ImportExportProgress.Step.ReadMxdFile, userState);
                    using (var zip = ZipFile.Read(packagePath))
                    {
                        // Each entry is extracted whole into memory; if several end with the
                        // suffix, the last one read becomes the tree.
                        foreach (var entry in zip.Entries.Where(e => !e.IsDirectory))
                        {
                            using (var stream = new MemoryStream())
                            {
                                entry.Extract(stream);
                                if (entry.FileName.EndsWith(PackageTreeSuffix, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Extract leaves the stream at its end, so it is rewound
                                    // before the XML is parsed.
                                    stream.Position = 0;
                                    tree = XElement.Load(stream);
                                }
                                else
                                {
                                    files[entry.FileName] = stream.ToArray();
                                }
                            }
                        }
                    }
                    // A package without a tree entry is reported through ImportCompleted like a
                    // read failure.
                    if (tree == null)
                    {
                        throw new InvalidDataException("'" + packagePath + "' holds no workspace.");
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is ZipException || ex is System.Xml.XmlException || ex is UnauthorizedAccessException)
                {
                    error = ex;
                }
                // Building runs on the dispatcher, where ApplyEvent also changes the tree, so the
                // tree is changed on one thread.
                Post(() =>
                {
                    if (error == null)
                    {
                        try
                        {
                            ImportProgress(ImportExportProgress.Stage.CreateWorkspace, ImportExportProgress.Step.BuildWorkspaceStructure, userState);
                            var workspaces = EnsureFullPath(WorkspacesFolderPath);
                            // A name already used by a folder or an item is refused rather than
                            // merged; the exception is caught below and reported.
                            if (workspaces.FindChild(workspaceName) != null || workspaces.FindItem(workspaceName) != null)
                            {
                                throw new InvalidOperationException("'" + WorkspacesFolderPath + "' already holds '" + workspaceName + "'.");
                            }
                            var workspace = new BackboneDataFolder(workspaceName);
                            // Only the metadata of the package's top folder is loaded; the
                            // workspace's name comes from workspaceName, not the package.
                            DataTree.LoadMetadata(workspace, tree);
                            workspaces.AddChild(workspace);
                            // Order: the folder joins the tree, is written to the server, then
                            // waiting pointers are checked through OnAdded.
                            CreateFolder(workspace);
                            OnAdded(workspace);
                            ImportProgress(ImportExportProgress.Stage.ExtractingData, ImportExportProgress.Step.BuildContent, userState);
                            Unpack(workspace, tree, files, userState);
                            ImportProgress(ImportExportProgress.Stage.ImportDone, ImportExportProgress.Step.ImportComplete, userState);
                        }
                        catch (Exception ex) when (ex is InvalidOperationException || ex is DataServerException || ex is IOException || ex is FormatException)
                        {
                            error = ex;
                        }
                    }
                    // The error here comes either from reading the package or from building the
                    // workspace.
                    ImportCompleted?.Invoke(this, new OperationCompletedEventArgs(error, false, userState));
                });
            });
            return true;
        }

        /// <summary>The folder's tree as XML, its file items named in files under the entry names their files take.</summary>
        private static XElement Pack(BackboneDataFolder folder, List<KeyValuePair<string, BackboneDataItem>> files)
        {
            // Children are listed with ToList first, so the walk works on a snapshot of the
            // folder's children.
            var element = new XElement("folder",
                new XAttribute("name", folder.Name ?? string.Empty),
                new XElement("system", folder.SystemMetadata.ToXml()),
                new XElement("user", folder.UserMetadata.ToXml()),
                folder.Children.ToList().Select(child => Pack(child, files)));
            foreach (var item in folder.Items.ToList())
            {
                var itemElement = new XElement("item",
                    new XAttribute("name", item.Name),
                    new XAttribute("type", item.DataType.Id),
                    new XElement("value", item.ValueText),
                    new XElement("system", item.SystemMetadata.ToXml()),
                    new XElement("user", item.UserMetadata.ToXml()));
                // Only file items whose file is on this computer or marked as on the data server
                // get an entry; the others keep just their value.
                if (item.DataType.StorageType == StorageType.File && (LocalFile(item) != null || item.FileIsOnDataServer == "1"))
                {
                    // Entries are numbered by the list's count: the first file is "Files/0", the
                    // next "Files/1", with invariant digits.
                    var entry = "Files/" + files.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    itemElement.Add(new XAttribute(PackageFileAttribute, entry));
                    files.Add(new KeyValuePair<string, BackboneDataItem>(entry, item));
                }
                element.Add(itemElement);
            }
            return element;
        }

        /// <summary>Creates the folders and items of the XML in the folder; the files of file items go to the file cache and from there to the server.</summary>
        private void Unpack(BackboneDataFolder folder, XElement element, IDictionary<string, byte[]> files, object userState)
        {
            foreach (var child in element.Elements("folder"))
            {
                // Subfolders are handled before items, depth first, so each folder exists on the
                // server before its contents are created.
                var sub = new BackboneDataFolder((string)child.Attribute("name"));
                DataTree.LoadMetadata(sub, child);
                folder.AddChild(sub);
                CreateFolder(sub);
                OnAdded(sub);
                Unpack(sub, child, files, userState);
            }
            foreach (var child in element.Elements("item"))
            {
                var type = BackboneDataType.GetDataType((int)child.Attribute("type"));
                var name = (string)child.Attribute("name");
                object value = type.ConvertFromString((string)child.Element("value"));
                byte[] content;
                var entry = (string)child.Attribute(PackageFileAttribute);
                // An item whose entry is missing from the package keeps the value converted from
                // its text.
                if (entry != null && files.TryGetValue(entry, out content))
                {
                    Directory.CreateDirectory(FileCacheFolder);
                    // A fresh name keeps the item's extension: an item "plan.pdf" gets a file "<32
                    // hex digits>.pdf", and the item's value becomes that file's Uri.
                    var file = Path.Combine(FileCacheFolder, Guid.NewGuid().ToString("N") + Path.GetExtension(name));
                    File.WriteAllBytes(file, content);
                    value = new Uri(file);
                    // Raised at once, with 1.0 for each file written, since Unpack already runs on
                    // the dispatcher.
                    UploadProgress?.Invoke(this, new ProgressChangedEventArgs(null, 1.0, userState));
                }
                var item = new BackboneDataItem(name, value, type);
                DataTree.LoadMetadata(item, child);
                AppendPublishItem(folder, item);
            }
        }

        private void ExportProgress(ImportExportProgress.Stage stage, ImportExportProgress.Step step, object userState)
        {
            // The step's index and the total come from ImportExportProgress; the args are built on
            // the calling thread and only the raising is posted.
            var args = new BackboneConnectionOperationProgressEventArgs(stage, step, ImportExportProgress.ExportStepIndex(step), ImportExportProgress.TotalExportSteps, userState);
            Post(() => ExportOperationProgress?.Invoke(this, args));
        }

        private void ImportProgress(ImportExportProgress.Stage stage, ImportExportProgress.Step step, object userState)
        {
            // Same as ExportProgress, but with the import step numbering and total.
            var args = new BackboneConnectionOperationProgressEventArgs(stage, step, ImportExportProgress.ImportStepIndex(step), ImportExportProgress.TotalImportSteps, userState);
            Post(() => ImportOperationProgress?.Invoke(this, args));
        }
    }
}
