/*
 * Lists the commands the data manager can issue, each as one value of a single enum.
 */
namespace Daltemex.DataManager
{
    public enum CommandId
    {
        /// <summary>
        /// Properties is pinned to 0 and each later member takes the next integer (SelectAll 1,
        /// ExpandTree 2, and so on), so inserting or reordering members shifts the numeric value of
        /// every member after it.
        /// </summary>
        Properties = 0,
        SelectAll,
        ExpandTree,
        CollapseTree,
        NewFolder,
        NewMetadata,
        Open,
        OpenDraft,
        OpenRelease,
        Rename,
        Delete,
        NewDataLink,
        ImportItems,
        /// <summary>
        /// Workspace import
        /// </summary>
        ImportWorkspace,
        /// <summary>
        /// Workspace export
        /// </summary>
        ExportWorkspace,
        SelectColumns,
        ViewMetadata,
        ViewContents,
        ViewXMLContent,
        ShowCellSelectionMenu,
        ColumnMenu,
        RowMenu,
        BothMenu,
        NewWorkspace,
        NewDataItemFile,
        Promote,
        PromoteTo,
        MyCopy,
        ClearCompletedFileTransferItems,
        ExportScripts,
        ImportScripts,
        ShowRelationships,
        ShowCellRelationships,
        FindItem,
        FileCleanup,
        GenerateThumbnail,
        ViewDependencies,
        Preview,
        PreviewSpecific,
        PreviewMetadata,
        PreviewActualSize,
        BrowseToSelectDefaultViews,
        AddCurrentViewToDefaults
    }
}
