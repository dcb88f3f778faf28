/*
 * Three named values; None is zero and therefore the default.
 */
namespace Daltemex.Moxie.LogServer.Database
{
    public enum MetadataType
    {
        None,
        Metadata,
        ApplicationMetadata
    }
}
