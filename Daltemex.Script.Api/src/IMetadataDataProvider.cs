namespace Daltemex.Script.Api
{
    /// <summary>
    /// A read-only <see cref="IMetadataDataProvider"/> class designed to access file system meta-data.
    /// </summary>
    public interface IMetadataDataProvider
    {
        /// <summary>
        /// Checks that the metadata collection contains a value for the specified field name.
        /// </summary>
        /// <param name="metadataFieldName">The name of the component field in the metadata.</param>
        /// <returns>true for if the item is found, otherwise false.</returns>
        bool Contains(string metadataFieldName);

        /// <summary>
        /// Gets metadata for the specified field.
        /// </summary>
        /// <param name="metadataFieldName">The name of the component field in the metadata.</param>
        /// <returns>Metadata for the specified field.</returns>
        object GetValue(string metadataFieldName);
    }
}
