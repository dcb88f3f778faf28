// Stand-in for the layout engine's data references (Daltemex.Presentation.Data), continued: the file system's files and
// folders as data items (a file item's value is the file's address), the data sources of a designer whose local server
// is connected to a data server, and the update brackets of a reference.
using System;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    public partial class FileSystemDataSource
    {
        public FileSystemFileItem GetFile(string path)
        {
            return new FileSystemFileItem(path);
        }

        public FileSystemFolder GetFolder(string path)
        {
            return new FileSystemFolder(path);
        }

        /// <summary>A file on this machine as a data item: its value is the file's address.</summary>
        public class FileSystemFileItem : IDataItem
        {
            internal FileSystemFileItem(string path)
            {
                Pointer = new FilePointer(path, PointerType.File);
            }

            /// <summary>Not raised: the stand-in does not watch files.</summary>
            public event EventHandler ValueChanged;

            public string Name { get { return Pointer.Name; } }

            public IDataPointer Pointer { get; private set; }

            public object Value { get { return new Uri(System.IO.Path.GetFullPath(Pointer.FullPath)); } }
        }

        /// <summary>A folder on this machine.</summary>
        public class FileSystemFolder
        {
            internal FileSystemFolder(string path)
            {
                Pointer = new FilePointer(path, PointerType.Folder);
            }

            public string Name { get { return Pointer.Name; } }

            public IDataPointer Pointer { get; private set; }
        }
    }

    public partial class DataSourceProvider
    {
        /// <summary>
        /// The sources of a designer over its local server: data-server references resolve on the local server's connection,
        /// also where it connects after the provider is made (065 makes its action manager's before).
        /// </summary>
        public DataSourceProvider(LocalBackboneServer localServer)
            : this(localServer == null ? null : new LocalServerDataSource(localServer))
        {
        }
    }

    public static class DataReferenceExtensions
    {
        /// <summary>Opens a change of a reference's source and pointer made together (the stand-in's references tell no changes, so nothing is held back).</summary>
        public static void BeginUpdate(this IDataReference reference)
        {
        }

        /// <summary>Closes the change opened by BeginUpdate.</summary>
        public static void EndUpdate(this IDataReference reference)
        {
        }
    }
}
