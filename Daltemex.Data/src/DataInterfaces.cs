using System;

namespace Daltemex.Data
{
    /// <summary>The address of a piece of data in a data source.</summary>
    public interface IDataPointer
    {
        string FullPath { get; }

        /// <summary>The path of the folder or item pointed at (a cell's pointer without its cell).</summary>
        string Path { get; }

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
}
