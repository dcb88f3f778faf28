// Stand-in for the LogicNP shell objects (namespace LogicNP.ShellObjects, which part 059 imports): the
// file system entry behind an item of the file list or the folder tree, its name as shown and whether it
// is a folder. Used by this stand-in's controls.
using System.IO;

namespace LogicNP.ShellObjects
{
    internal static class ShellItem
    {
        /// <summary>The last part of the path, or the path itself for a drive or root.</summary>
        internal static string DisplayName(string path)
        {
            string name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return string.IsNullOrEmpty(name) ? path : name;
        }

        internal static bool IsFolder(string path)
        {
            return Directory.Exists(path);
        }
    }
}
