using System;

namespace Daltemex.Data
{
    /// <summary>The address of a piece of data in a data source.</summary>
    public interface IDataPointer
    {
        string FullPath { get; }

        string Name { get; }

        PointerType Type { get; }
    }

    /// <summary>A named value with a pointer, telling when its value changes (items, cells, ranges).</summary>
    public interface IDataItem
    {
        string Name { get; }

        IDataPointer Pointer { get; }

        object Value { get; }

        event EventHandler ValueChanged;
    }

    /// <summary>Data that carries system and user metadata (folders, items, cells).</summary>
    public interface ISupportsMetadata
    {
        MetaDataDictionary SystemMetadata { get; }

        MetaDataDictionary UserMetadata { get; }
    }

    /// <summary>Somewhere data is found by path: a data-server connection, for one.</summary>
    public interface IDataSource
    {
        IDataPointer ResolvePointer(string path);

        /// <summary>The data the pointer points at; null when it points at nothing of this source.</summary>
        object this[IDataPointer pointer] { get; }
    }

    /// <summary>A pointer together with the data source it is resolved in.</summary>
    public interface IDataReference
    {
        IDataSource DataSource { get; }

        IDataPointer Pointer { get; }

        /// <summary>The item, cell or range the pointer points at in the data source, or null.</summary>
        IDataItem GetDataItem();
    }

    /// <summary>
    /// A reference to data: a pointer in a data source, or (for a layout's assets) an asset id,
    /// file path, provider and asset type.
    /// </summary>
    public class DataReference : IDataReference
    {
        public DataReference()
        {
        }

        public DataReference(IDataSource dataSource, IDataPointer pointer)
        {
            DataSource = dataSource;
            Pointer = pointer;
        }

        public IDataSource DataSource { get; set; }

        public IDataPointer Pointer { get; set; }

        public string FullPath
        {
            get { return Pointer == null ? FilePath : Pointer.FullPath; }
        }

        public string AssetId { get; set; }

        public string FilePath { get; set; }

        public string Provider { get; set; }

        public string Type { get; set; }

        public IDataItem GetDataItem()
        {
            if (DataSource == null || Pointer == null)
            {
                return null;
            }
            return DataSource[Pointer] as IDataItem;
        }

        public override string ToString()
        {
            return FullPath ?? string.Empty;
        }
    }
}
