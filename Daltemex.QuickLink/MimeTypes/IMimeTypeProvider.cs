namespace Daltemex.QuickLink.MimeTypes
{
    /// <summary>
    /// The media type of a file, from its name.
    /// </summary>
    public interface IMimeTypeProvider
    {
        string GetMimeType(string fileName);
    }
}
