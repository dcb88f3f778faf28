using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Controls
{
    /// <summary>
    /// The file types the tools know, in groups (Image, Media): each type has a name and a filter of extensions
    /// ("*.bmp; *.jpg"), the same lists the open dialogs offer.
    /// </summary>
    public static class KnownFileTypes
    {
        public class FileType
        {
            public FileType(string name, string filter)
            {
                Name = name;
                Filter = filter;
            }

            public string Name { get; private set; }

            public string Filter { get; private set; }
        }

        public class FileTypeGroup
        {
            public FileTypeGroup(string name, params FileType[] children)
            {
                Name = name;
                Children = children;
            }

            public string Name { get; private set; }

            public IList<FileType> Children { get; private set; }
        }

        public static readonly IList<FileTypeGroup> Types = new[]
        {
            new FileTypeGroup("Image",
                new FileType("Images", "*.bmp; *.jpg; *.jpeg; *.gif; *.png; *.ico; *.hdp; *.tif")),
            new FileTypeGroup("Media",
                new FileType("Movie Files", "*.avi; *.mov; *.mkv; *.h264; *.mp4; *.mpg; *.mpa; *.mpeg; *.m1v; *.mpe; *.ivf"),
                new FileType("Audio", "*.wav; *.mp3; *.aif; *.aiff; *.aifc; *.au; *.mid; *.mp2; *.wma"),
                new FileType("Windows Media", "*.wmv; *.asf; *.wm; *.wma")),
        };

        /// <summary>Whether the extension (without its dot, case ignored) is one of the image types.</summary>
        public static bool IsValidImageExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            return Types.Where(g => string.Equals(g.Name, "image", StringComparison.OrdinalIgnoreCase))
                .SelectMany(g => g.Children)
                .SelectMany(t => t.Filter.Split(new[] { ";", "*.", " " }, StringSplitOptions.RemoveEmptyEntries))
                .Any(e => string.Equals(e, extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The kinds of workspace folders, as a folder's system metadata stores them (as the number).</summary>
    public enum FolderTypes
    {
        None = 0,
        // The markers 045's new workspaces give their Draft and Release folders.
        Draft = 37,
        Release = 38
    }
}
