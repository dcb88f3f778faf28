namespace Daltemex.Data
{
    /// <summary>
    /// What a pointer points at. Pointers of this library resolve to Folder, Item, Cell and
    /// Range; the other kinds name the targets of the callers' own data sources (files, media,
    /// method results, metadata fields ...), which pointers carry through unchanged.
    /// </summary>
    public enum PointerType
    {
        Unknown = 0,
        Folder,
        Item,
        Cell,
        Range,
        Spreadsheet,
        Path,
        Root,
        SystemPath,
        Backbone,
        BackboneObject,
        BackboneDataFolder,
        BackboneDataItem,
        BackboneDataCell,
        BackboneDataSheet,
        BackboneDataSheetRange,
        DataSheet,
        DataValue,
        DataFile,
        DataFolderRevision,
        DataItemRevision,
        DataItemListIndexed,
        TransientDataItem,
        VirtualItem,
        MetaDataField,
        CollectionObject,
        Custom,
        Datapoint,
        Device,
        Element,
        ElementVariant,
        FeedTable,
        GenericTable,
        File,
        ImageFolder,
        KeyListing,
        Media,
        MethodResult,
        RequestResult,
        Playlist,
        RegistryRoot,
        Schedule,
        Stream,
        TemplateLayout,
        ThisZoneProperty,
        // Other names the parts give the kinds this library resolves to.
        DataFolder = Folder,
        DataItem = Item,
        DataCell = Cell,
        DataSheetRange = Range
    }
}
