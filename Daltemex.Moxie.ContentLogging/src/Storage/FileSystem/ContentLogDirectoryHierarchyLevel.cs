namespace Daltemex.Moxie.ContentLogging.Storage.FileSystem
{
    /// <summary>
    /// Specifies the hierarchy levels of directory structure.
    /// </summary>
    public enum ContentLogDirectoryHierarchyLevel
    {
        /// <summary>
        /// No specific hierarchy level.
        /// </summary>
        None,

        /// <summary>
        /// Full source hierarchy level.
        /// </summary>
        FullSource,

        /// <summary>
        /// Application instance hierarchy level.
        /// </summary>
        ApplicationInstance
    }
}
