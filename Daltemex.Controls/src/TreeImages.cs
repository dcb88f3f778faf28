/*
 * Keeps one shared BitmapImage per kind of tree node and picks one for a file extension. The
 * static constructor loads every field once, mostly through ImageDpiHelper by resource base name,
 * and GetImage mostly returns these shared instances. GetImage first asks IsImageExtension and
 * IsMediaExtension, which search comma-separated upper-case lists. It then compares the extension
 * case-insensitively against fixed names and returns Unknown when nothing matches. Extensions are
 * expected without a leading dot, so ".png" matches no test and yields Unknown.
 */
using System;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;
namespace Daltemex.Controls
{
    public static class TreeImages
    {

        /// <summary>
        /// Public and writable, so code elsewhere can replace an icon, and GetImage then returns
        /// the replacement on every later call.
        /// </summary>
        public static BitmapImage Computer;
        public static BitmapImage DataPipeSheet;
        public static BitmapImage Dataserver;
        public static BitmapImage Document;
        public static BitmapImage Domain;
        public static BitmapImage Favorites;
        public static BitmapImage Flash;
        public static BitmapImage FolderClosed;
        public static BitmapImage FolderOpen;
        public static BitmapImage Forest;
        public static BitmapImage History;
        public static BitmapImage Images;
        public static BitmapImage Layout;
        public static BitmapImage Network;
        public static BitmapImage Playlist;
        public static BitmapImage Schedule;
        public static BitmapImage UserGroups;
        public static BitmapImage Users;
        public static BitmapImage Video;
        public static BitmapImage Workspace;
        public static BitmapImage Wayfinding;
        public static BitmapImage Script;
        public static BitmapImage DataConverter;
        public static BitmapImage StreamPackage;
        public static BitmapImage Zip;
        public static BitmapImage ScriptTask;
        public static BitmapImage SavedView;
        public static BitmapImage TransmissionSchedule;
        public static BitmapImage Pdf;
        public static BitmapImage Unknown;

        /// <summary>
        /// Runs once before the first use of any TreeImages member; if one of the loads throws, the
        /// type fails to initialize and every later access to it fails too.
        /// </summary>
        static TreeImages()
        {
            // Dataserver uses the same DataManager_Small path that AppImageHelper returns for the
            // data manager application types.
            Dataserver = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
            Schedule = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");
            Playlist = ImageDpiHelper.GetImageResourse("Common/Zones/PlaylistZone_Small");
            Images = ImageDpiHelper.GetImageResourse("common/Zones/imageZone_small");
            Video = ImageDpiHelper.GetImageResourse("common/Zones/MediaZone_Small");
            Document = ImageDpiHelper.GetImageResourse("Common/Zones/TextZone_Small");
            Layout = ImageDpiHelper.GetImageResourse("Common/Zones/LayoutZone_Small");
            Flash = ImageDpiHelper.GetImageResourse("Common/Tree/Flash_Small");
            // Favorites and History go through ImageDpiConverter with a full file name ending in
            // _96.png, unlike the ImageDpiHelper calls around them, which pass a name without
            // extension.
            Favorites = ImageDpiConverter.GetImageResourse("modules/datamanager/misc/Favorites_Small_96.png");
            History = ImageDpiConverter.GetImageResourse("modules/datamanager/misc/FavoriteRemove_Small_96.png");
            FolderOpen = ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small");
            FolderClosed = ImageDpiHelper.GetImageResourse("Common/Tree/FolderClose_Small");
            DataPipeSheet = ImageDpiHelper.GetImageResourse("Common/Tree/Sheet_Small");
            Network = ImageDpiHelper.GetImageResourse("Common/Tree/Network_Small");
            Domain = ImageDpiHelper.GetImageResourse("Common/Tree/Domain_Small");
            Computer = ImageDpiHelper.GetImageResourse("Common/Tree/Computer_Small");
            Forest = ImageDpiHelper.GetImageResourse("Common/Tree/Forest_Small");
            UserGroups = ImageDpiHelper.GetImageResourse("Common/Tree/Users_Small");
            Users = ImageDpiHelper.GetImageResourse("Common/Tree/User_Small");
            Workspace = ImageDpiHelper.GetImageResourse("Modules/DataManager/New/Workspace_Small");
            Wayfinding = ImageDpiHelper.GetImageResourse("Common/Zones/MapZone_Small");
            Script = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small");
            DataConverter = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/DataConverter/DataConverter_Small");
            // Loaded from this assembly's own resources through GetImageFromLocalResource, not
            // through ImageDpiHelper.
            StreamPackage = GetImageFromLocalResource("images/stream.png");
            Zip = ImageDpiHelper.GetImageResourse("Common/Tree/Zip_Small");
            ScriptTask = ImageDpiHelper.GetImageResourse("Modules/ScriptManager/Statistics/AssignedTask_Small");
            Pdf = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/PDF_Small");
            SavedView = ImageDpiHelper.GetImageResourse("Modules/ScriptEditor/Edit/Find_Small");
            TransmissionSchedule = ImageDpiHelper.GetImageResourse("Modules/ScheduleBuilder/View/Day_Small");
            // Fallback that GetImage returns for null, empty or unmatched extensions.
            Unknown = ImageDpiHelper.GetImageResourse("Common/Tree/Resources_Small");
        }

        /// <summary>
        /// Builds "/AssemblyName;Component/path" from the first comma-separated part of the full
        /// assembly name, for example "/Daltemex.Controls;Component/images/stream.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string imgFileName)
        {
            string[] parts = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',');
            if (parts.Length > 0)
            {
                string imageUri = string.Format("/{0};Component/{1}", parts[0], imgFileName);
                return new BitmapImage(new Uri(imageUri, UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Upper-cases the extension and searches the comma-separated list as one string; for
        /// example, "jpg" becomes "JPG", which is found at index 4, so the result is true. A null
        /// or empty extension returns false before the search.
        /// </summary>
        public static bool IsImageExtension(string extension)
        {
            if (!string.IsNullOrEmpty(extension) && "BMP,JPG,JPEG,JPE,GIF,PNG,ICO,HDP,TIF".IndexOf(extension.ToUpper()) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same search over the media list: "Mp4" becomes "MP4" and is found, while ".mp4" is not,
        /// since every entry is preceded by a comma or the start of the list.
        /// </summary>
        public static bool IsMediaExtension(string extension)
        {
            if (!string.IsNullOrEmpty(extension) && "AVI,MPG,MPA,MPEG,MPEG1,MPEG2,M1V,MPE,IVF,WMV,ASF,WM,WMA,MP4,MOV,MKV,H261,H262,H263,H264,X264,XVID".IndexOf(extension.ToUpper()) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins: first the image and media lists,
        /// then exact case-insensitive names. For example, "PNG" gives Images, "tsched" gives
        /// TransmissionSchedule and "exe" gives Unknown.
        /// </summary>
        public static BitmapImage GetImage(string extension)
        {
            // Null or empty text skips every test and falls through to Unknown.
            if (!string.IsNullOrEmpty(extension))
            {
                // The list checks come before the name checks, so an extension found in either
                // list never reaches the later comparisons.
                if (IsImageExtension(extension))
                {
                    return (Images);
                }
                if (IsMediaExtension(extension))
                {
                    return (Video);
                }
                // Names below are compared whole with OrdinalIgnoreCase, so "Layout" and "LAYOUT"
                // both match but "layouts" does not.
                if (string.Compare(extension, "LAYOUT", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Layout);
                }
                if (string.Compare(extension, "play", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Playlist);
                }
                if (string.Compare(extension, "script", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Script);
                }
                if (string.Compare(extension, "swf", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Flash);
                }
                if (string.Compare(extension, "mmap", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Wayfinding);
                }
                if (string.Compare(extension, "sched", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Schedule);
                }
                if (string.Compare(extension, "convert", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (DataConverter);
                }
                if (string.Compare(extension, "task", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (ScriptTask);
                }
                if (string.Compare(extension, "pdf", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Pdf);
                }
                // Four saved-view extensions share the SavedView icon; the comparison ignores
                // case, so "PlayerView" also matches.
                if ((string.Compare(extension, "systemview", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "playerview", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "datamanagerview", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "playeridview", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return (SavedView);
                }
                if (string.Compare(extension, "streampackage", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (StreamPackage);
                }

                if (string.Compare(extension, "zip", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Zip);
                }

                // The comparison is exact apart from case, so "tsched" is not caught by the
                // earlier "sched" test.
                if (string.Compare(extension, "tsched", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (TransmissionSchedule);
                }

                // Loads Resources_Small through ImageDpiHelper on each call instead of returning
                // the Unknown field, which the static constructor loaded from the same path.
                if (string.Compare(extension, "msi", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return ImageDpiHelper.GetImageResourse("Common/Tree/Resources_Small");
                }
                // Text-like extensions share the Document icon, which is loaded from the TextZone
                // image.
                if ((string.Compare(extension, "txt", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "doc", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "html", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "htm", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "js", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(extension, "log", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return Document;
                }
            }
            return (Unknown);
        }
    }
}
