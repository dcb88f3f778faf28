using System.IO;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The site's image libraries of zones and layouts.
    /// </summary>
    public interface ILibraryManager
    {
        bool FileExist(string fileName, LibraryType libraryType);

        /// <summary>Stores the image under its name as GetFileName gives it.</summary>
        void CreateFile(IRequestContext context, string fileName, LibraryType libraryType, Stream content);

        /// <summary>The name an uploaded file is stored under: its own name, without the client's folders.</summary>
        string GetFileName(string fileName);
    }
}
