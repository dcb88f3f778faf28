using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Thumbnail
{
    /// <summary>
    /// Signatures of the icons the system shows for file extensions, kept so thumbnails can tell a
    /// file's own picture from its generic icon.
    /// </summary>
    public interface ISystemIconSignatureRepository
    {
        /// <summary>Null when none is stored for the extension.</summary>
        SystemIconSignature GetIconSignature(string iconExtension);

        bool CreateIconSignature(SystemIconSignature iconSignature);

        bool RemoveAllIconSignature();
    }
}
