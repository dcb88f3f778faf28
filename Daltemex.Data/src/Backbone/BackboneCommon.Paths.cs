using System;
using System.IO;
using System.Reflection;

namespace Daltemex.Backbone.Common
{
    /// <summary>The program folders the setup tools and the data engine work in.</summary>
    public partial class TelvidorBackboneCommon
    {
        /// <summary>The personal folder of the program that uses the data engine (see GetPersonalFolder).</summary>
        public string ExecutingAssemblyLocation { get; set; }

        /// <summary>
        /// The program's folder under the machine's data folder:
        /// CommonApplicationData\Daltemex\Moxie\Drive X\&lt;install folder&gt;\&lt;assembly name&gt;\, so
        /// "C:\Program Files\Daltemex\Moxie\Tools\MDSC\MdscConfig.exe" gives
        /// "C:\ProgramData\Daltemex\Moxie\Drive C\Program Files\Daltemex\Moxie\Tools\MDSC\MdscConfig\".
        /// The folders are not created.
        /// </summary>
        public static string GetPersonalFolder(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            string root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string drive = "Drive ";
            if (root.Length > 0)
            {
                drive += char.ToUpperInvariant(root[0]);
            }
            string installFolder = string.IsNullOrEmpty(assembly.Location) ? string.Empty : Path.GetDirectoryName(assembly.Location);
            installFolder = installFolder.Remove(0, installFolder.IndexOf(':') + 1);
            string folder = root + @"\Daltemex\Moxie\" + drive + installFolder;
            if (!folder.EndsWith(@"\", StringComparison.Ordinal))
            {
                folder += @"\";
            }
            return folder + assembly.GetName().Name + @"\";
        }

        /// <summary>
        /// The data server's relative form of a cached file, "Cache|name", for a full local or
        /// network path ("C:\...\name", "\\server\share\name"); other values come back as they are.
        /// </summary>
        public static string LocalToRelativePath(string value)
        {
            if (string.IsNullOrEmpty(value) || value.StartsWith("Cache|", StringComparison.Ordinal))
            {
                return value;
            }
            bool rooted = value.StartsWith(@"\\", StringComparison.Ordinal) || (value.Length > 2 && value[1] == ':' && (value[2] == '\\' || value[2] == '/'));
            if (!rooted)
            {
                return value;
            }
            return "Cache|" + value.Substring(value.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }
    }
}
