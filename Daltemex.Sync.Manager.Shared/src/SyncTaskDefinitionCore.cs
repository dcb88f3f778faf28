/*
 * Holds one sync task in the general form the task dialog edits, with every end present whatever
 * the direction, and turns it to and from its XML. CreateInstance parses the text, checks the root
 * name, type and id, and fills each end from its element, taking a missing element or attribute as
 * empty. ToXml writes all four ends back on one line. The Get...Adapter methods copy the id and
 * name into the typed task of one direction and hand it the same end objects, so edits made
 * through an adapter show here too.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// A sync task as the task dialog edits it: its name, direction and both ends (a file-system folder, a data-server
    /// folder, an Ink gallery or folder). It is kept as XML in a data item of the Sync Service's folder:
    /// &lt;SyncTask Id Name Type&gt; with &lt;FileSystem Path&gt;, &lt;DataServer Path&gt;, &lt;InkGallery Url ApiKey Name Id
    /// Description SyncId&gt; and &lt;InkFolder Url ApiKey Name Id IncludeSubfolders Path SyncId&gt;. The adapters give
    /// the task of one direction.
    /// </summary>
    public class SyncTaskDefinitionCore : NotifyingObject
    {
        public const string RootElement = "SyncTask";

        private string _Name = string.Empty;
        private TaskType _SyncTaskType;

        /// <summary>
        /// Gives a fresh task a new id and an empty object for each end and list, so ToXml and the
        /// adapters find them all set, even the ends the direction does not use.
        /// </summary>
        public SyncTaskDefinitionCore()
        {
            Id = Guid.NewGuid();
            SourceFileSystem = new FileSystemFolder();
            SourceDataServer = new SourceDataServer();
            InkSourceGallery = new InkGalleryInfo();
            InkFolderInfo = new InkFolderInfo();
            InkFolders = new ObservableCollection<FolderContent>();
            InkGalleries = new ObservableCollection<GalleryContent>();
        }

        public Guid Id { get; set; }

        public string Name { get { return _Name; } set { Set(ref _Name, value); } }

        public TaskType SyncTaskType { get { return _SyncTaskType; } set { Set(ref _SyncTaskType, value); } }

        public FileSystemFolder SourceFileSystem { get; set; }

        public SourceDataServer SourceDataServer { get; set; }

        public InkGalleryInfo InkSourceGallery { get; set; }

        public InkFolderInfo InkFolderInfo { get; set; }

        /// <summary>The folders the Ink site listed (not saved with the task).</summary>
        public ObservableCollection<FolderContent> InkFolders { get; private set; }

        /// <summary>The galleries the Ink site listed (not saved with the task).</summary>
        public ObservableCollection<GalleryContent> InkGalleries { get; private set; }

        /// <summary>The definition in the XML; a text that is no task definition raises FormatException.</summary>
        public static SyncTaskDefinitionCore CreateInstance(string xml)
        {
            XElement root;
            try
            {
                // A null text is parsed as empty, which XElement.Parse rejects, so null ends in
                // the FormatException below like any other bad text.
                root = XElement.Parse(xml ?? string.Empty);
            }
            catch (XmlException ex)
            {
                throw new FormatException("The text is no sync task definition: " + ex.Message, ex);
            }
            TaskType type;
            Guid id;
            // Type is read by Enum.TryParse, which takes the number ToXml writes or a name; a
            // number the enum does not define also passes here, and SyncTaskItemFactory then makes
            // no task of it. A missing Id, or one that is no Guid, makes the text no definition.
            if (root.Name != RootElement || !Enum.TryParse((string)root.Attribute("Type"), out type) || !Guid.TryParse((string)root.Attribute("Id"), out id))
            {
                throw new FormatException("The text is no sync task definition.");
            }
            var definition = new SyncTaskDefinitionCore { Id = id, Name = (string)root.Attribute("Name") ?? string.Empty, SyncTaskType = type };
            // Ends are read leniently: a missing element or attribute gives an empty text (see
            // Text), so a task of one direction loads with its unused ends empty.
            var element = root.Element("FileSystem");
            definition.SourceFileSystem.Path = Text(element, "Path");
            definition.SourceDataServer.Path = Text(root.Element("DataServer"), "Path");
            element = root.Element("InkGallery");
            var gallery = definition.InkSourceGallery;
            gallery.Url = Text(element, "Url");
            gallery.ApiKey = Text(element, "ApiKey");
            gallery.GalleryName = Text(element, "Name");
            // A missing or unreadable gallery Id becomes Guid.Empty rather than an error.
            gallery.GalleryGuid = GuidOf(element);
            gallery.GalleryDescription = Text(element, "Description");
            gallery.SyncId = Text(element, "SyncId");
            element = root.Element("InkFolder");
            var folder = definition.InkFolderInfo;
            folder.Url = Text(element, "Url");
            folder.ApiKey = Text(element, "ApiKey");
            folder.FolderName = Text(element, "Name");
            folder.FolderGuid = GuidOf(element);
            // Only the exact text "true", as ToXml writes it, sets the flag; "True", "1" or a
            // missing attribute read as false.
            folder.IncludeSubfolders = Text(element, "IncludeSubfolders") == "true";
            folder.Path = Text(element, "Path");
            folder.SyncId = Text(element, "SyncId");
            return definition;
        }

        public string ToXml()
        {
            // Every end is written, used or not, with null texts as empty attributes, so
            // CreateInstance reads back the same values. Type goes out as the enum's number and
            // each Guid in its standard text form. InkStatus and the listed folders and galleries
            // are left out.
            return new XElement(RootElement,
                new XAttribute("Id", Id), new XAttribute("Name", Name ?? string.Empty), new XAttribute("Type", (int)SyncTaskType),
                new XElement("FileSystem", new XAttribute("Path", SourceFileSystem.Path ?? string.Empty)),
                new XElement("DataServer", new XAttribute("Path", SourceDataServer.Path ?? string.Empty)),
                new XElement("InkGallery", new XAttribute("Url", InkSourceGallery.Url ?? string.Empty), new XAttribute("ApiKey", InkSourceGallery.ApiKey ?? string.Empty),
                    new XAttribute("Name", InkSourceGallery.GalleryName ?? string.Empty), new XAttribute("Id", InkSourceGallery.GalleryGuid),
                    new XAttribute("Description", InkSourceGallery.GalleryDescription ?? string.Empty), new XAttribute("SyncId", InkSourceGallery.SyncId ?? string.Empty)),
                new XElement("InkFolder", new XAttribute("Url", InkFolderInfo.Url ?? string.Empty), new XAttribute("ApiKey", InkFolderInfo.ApiKey ?? string.Empty),
                    new XAttribute("Name", InkFolderInfo.FolderName ?? string.Empty), new XAttribute("Id", InkFolderInfo.FolderGuid),
                    new XAttribute("IncludeSubfolders", InkFolderInfo.IncludeSubfolders ? "true" : "false"), new XAttribute("Path", InkFolderInfo.Path ?? string.Empty),
                    new XAttribute("SyncId", InkFolderInfo.SyncId ?? string.Empty))).ToString(SaveOptions.DisableFormatting);
        }

        public DSToFileSystemTaskDefinitionCore GetDSToFSAdapter()
        {
            // The adapter shares this definition's end objects instead of copying them: setting
            // Path on the adapter's Source changes SourceDataServer here too. The same holds for
            // each adapter below.
            return new DSToFileSystemTaskDefinitionCore { Id = Id, Name = Name, Source = SourceDataServer, Target = SourceFileSystem };
        }

        public FileToDSSyncTaskDefinitionCore GetFSToDSAdapter()
        {
            return new FileToDSSyncTaskDefinitionCore { Id = Id, Name = Name, Source = SourceFileSystem, Target = SourceDataServer };
        }

        public TwoWaySyncTaskDefinitionCore GetTwoWaySyncAdapter()
        {
            return new TwoWaySyncTaskDefinitionCore { Id = Id, Name = Name, Source = SourceFileSystem, Target = SourceDataServer };
        }

        public InkToDSSyncTaskDefinitionCore GetInkGalleryToDSSyncAdapter()
        {
            // Only the gallery and data-server ends are passed; the typed task has no Ink folder
            // end.
            return new InkToDSSyncTaskDefinitionCore { Id = Id, Name = Name, Source = InkSourceGallery, Target = SourceDataServer };
        }

        public InkFolderToDSSyncTaskDefinitionCore GetInkFolderToDSSyncAdapter()
        {
            return new InkFolderToDSSyncTaskDefinitionCore { Id = Id, Name = Name, InkFolderInfo = InkFolderInfo, Target = SourceDataServer };
        }

        public FileSystemToInkSyncTaskDefinitionCore GetFSToInkFolderAdapter()
        {
            return new FileSystemToInkSyncTaskDefinitionCore { Id = Id, Name = Name, Source = SourceFileSystem, InkFolderInfo = InkFolderInfo };
        }

        public DSToInkFolderTaskDefinitionCore GetDSToInkFolderAdapter()
        {
            return new DSToInkFolderTaskDefinitionCore { Id = Id, Name = Name, Source = SourceDataServer, Target = InkFolderInfo };
        }

        /// <summary>
        /// Empty for a missing element or attribute, never null, so the result can go straight into
        /// the ends' texts.
        /// </summary>
        private static string Text(XElement element, string attribute)
        {
            return element == null ? string.Empty : (string)element.Attribute(attribute) ?? string.Empty;
        }

        /// <summary>
        /// A missing element, a missing Id attribute or a text that is no Guid all give Guid.Empty.
        /// </summary>
        private static Guid GuidOf(XElement element)
        {
            Guid id;
            return Guid.TryParse(Text(element, "Id"), out id) ? id : Guid.Empty;
        }
    }
}
