namespace Daltemex.QuickLink.Thumbnail.Interfaces
{
    /// <summary>
    /// Makes the thumbnail of a kind of file.
    /// </summary>
    public interface IThumbnailFetcher
    {
        /// <summary>False when the file is not of the fetcher's kind.</summary>
        bool TryFetch(string path, out byte[] png);
    }

    /// <summary>
    /// Makes a file's thumbnail with the fetcher of its kind.
    /// </summary>
    public interface IThumbnailTask
    {
        /// <summary>Null when no fetcher takes the file.</summary>
        byte[] CreateThumbnail(string path);
    }

    /// <summary>
    /// The generic icon of a file extension.
    /// </summary>
    public interface ISystemIconService
    {
        byte[] GetIcon(string extension);

        /// <summary>Whether the picture is the extension's generic icon rather than the file's own picture.</summary>
        bool IsSystemIcon(string extension, byte[] png);
    }

    /// <summary>
    /// The thumbnails made before, by name.
    /// </summary>
    public interface IThumbnailFileService
    {
        bool TryRead(string name, out byte[] png);

        void Save(string name, byte[] png);
    }

    /// <summary>
    /// The name a file's thumbnail is kept under; it changes when the file does.
    /// </summary>
    public interface IFileNameProvider
    {
        string GetFileName(string path);
    }
}
