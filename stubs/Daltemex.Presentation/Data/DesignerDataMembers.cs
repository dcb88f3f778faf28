// Stand-in for the layout engine's data members the Layout Designer calls (Daltemex.Presentation.Data): files and
// folders of the local file system as data items, and the converter zones turn data values into their properties'
// types with.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    /// <summary>A file or folder of this machine as a data item (its value is its path).</summary>
    public class FileSystemDataItem : IDataItem
    {
        public FileSystemDataItem(FilePointer pointer)
        {
            if (pointer == null)
                throw new ArgumentNullException("pointer");
            FilePointer = pointer;
        }

        public FilePointer FilePointer { get; private set; }

        public string Name
        {
            get { return FilePointer.Name; }
        }

        public IDataPointer Pointer
        {
            get { return FilePointer; }
        }

        public object Value
        {
            get { return FilePointer.FullPath; }
        }

        public event EventHandler ValueChanged
        {
            add { }
            remove { }
        }
    }

    public static class FileSystemDataSourceItems
    {
        /// <summary>The file at the path as a data item.</summary>
        public static FileSystemDataItem GetFile(this FileSystemDataSource source, string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            return new FileSystemDataItem(new FilePointer(Path.GetFullPath(path), PointerType.File));
        }

        /// <summary>The folder at the path as a data item.</summary>
        public static FileSystemDataItem GetFolder(this FileSystemDataSource source, string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            return new FileSystemDataItem(new FilePointer(Path.GetFullPath(path), PointerType.Folder));
        }
    }
}

namespace Daltemex.Presentation.ChartElements
{
    public partial class GColorStopCollection
    {
        /// <summary>A copy of the stops as the gauges' own collection (with the palette).</summary>
        public ComponentArt.Win.DataVisualization.Gauges.ColorStopCollection Clone()
        {
            return ToNative();
        }

        /// <summary>Takes the stops and palette of a copy Clone made back.</summary>
        public void RestoreColorStopCollection(ComponentArt.Win.DataVisualization.Gauges.ColorStopCollection stops, ComponentArt.Win.DataVisualization.Palette palette)
        {
            UpdateCollection(stops);
            PaletteName = palette == null ? null : palette.PaletteName;
        }
    }
}
