using System.Collections.ObjectModel;

namespace Daltemex.Data
{
    /// <summary>An item as the tree controls show it, with the index of the data-pipe sheet it is.</summary>
    public interface IBackboneDataItem
    {
        string Name { get; }

        BackboneDataPointer Pointer { get; }

        int GetSheetIndex();
    }

    /// <summary>
    /// A folder the tools show in a tree although the data server does not keep it (a grouping of other
    /// folders and items); it lists before the data server's folders.
    /// </summary>
    public class BackboneVirtualFolder
    {
        public BackboneVirtualFolder(string name)
        {
            Name = name;
            Children = new ObservableCollection<object>();
        }

        public string Name { get; private set; }

        public BackboneDataPointer Pointer
        {
            get { return new BackboneDataPointer(BackboneDataPointer.RootPath + Name); }
        }

        /// <summary>The folders and items grouped under it.</summary>
        public ObservableCollection<object> Children { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public partial class BackboneDataItem : IBackboneDataItem
    {
        /// <summary>The name of the system metadata field holding a data-pipe sheet's index.</summary>
        public const string SheetIndexMetadataName = "SheetIndex";

        /// <summary>The index of the data-pipe sheet this item is (its SheetIndex system metadata); -1 for none.</summary>
        public int GetSheetIndex()
        {
            MetaDataField field;
            int index;
            if (SystemMetadata.TryGetValue(SheetIndexMetadataName, out field) && field.Value != null
                && int.TryParse(field.Value.ToString(), out index))
            {
                return index;
            }
            return -1;
        }
    }
}
