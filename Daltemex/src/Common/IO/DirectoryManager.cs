using System;
using System.IO;

namespace Daltemex.Common.IO
{
    /// <summary>
    /// Utility class to allow deletion of whole directory structures
    /// taking any permission errors into account.
    /// </summary>
    public static class DirectoryManager
    {
        #region Public Methods

        /// <summary>
        /// Deletes the subdirectories of the directory.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="isDeleteAll">if set to <c>true</c> [is delete all].</param>
        public static void DeleteDirectory(string directoryPath, bool isDeleteAll)
        {
            // Only subfolders go; files here and the directory itself remain.
            if (Directory.Exists(directoryPath))
            {
                // Any exception ends the loop silently, so folders after the failing one stay in
                // place.
                try
                {
                    foreach (string folder in Directory.EnumerateDirectories(directoryPath))
                    {
                        // When isDeleteAll is false, a non-empty folder throws here.
                        Directory.Delete(folder, isDeleteAll);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion Public Methods
    }
}
