/*
 * WPF value converters used by bindings in the permission manager UI. Each one is one-way, and
 * every ConvertBack throws NotImplementedException. One turns an application, folder, item or
 * pointer into a BackboneDataPointer and returns the DataItemPermissions for it. One picks a small
 * module icon by looking for a substring in a data item's name, and loads all of its icons once in
 * a static constructor. One maps a nullable bool to a connection image. All images come from
 * Moxie.ImageResources.ImageDpiHelper by resource path.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Daltemex.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Reflection;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Accepts several backbone types and reduces each to a pointer before looking up permissions;
    /// null, or any other type, gives null, so the binding shows nothing.
    /// </summary>
    public sealed class GetPermissionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            BackboneDataPointer pointer = null;

            // An application is replaced by its Folder, so the folder check below then takes that
            // folder's pointer; a MoxieApplication whose Folder is null ends in null.
            if (value is MoxieApplication)
            {
                value = (value as MoxieApplication).Folder;
            }

            if (value is BackboneDataPointer)
            {
                pointer = value as BackboneDataPointer;
            }

            if (value is BackboneDataFolder)
            {
                pointer = (value as BackboneDataFolder).Pointer;
            }

            if (value is BackboneDataItem)
            {
                pointer = (value as BackboneDataItem).Pointer;
            }

            // GetPermissions is reached only with a non-null pointer, and whatever it returns,
            // null included, goes straight to the binding.
            if (pointer != null)
            {
                DataItemPermissions permission = DataItemPermissions.GetPermissions(pointer);
                return permission;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The icons are static and loaded once, when the type is first used, so every converter
    /// instance hands out the same BitmapImage objects.
    /// </summary>
    public sealed class ModuleNameToIconConverter : IValueConverter
    {
        public static BitmapImage DataManager16;
        public static BitmapImage Designer16;
        public static BitmapImage PlaylistBuilder16;
        public static BitmapImage PlayerManager16;
        public static BitmapImage ScheduleBuilder16;
        public static BitmapImage PermissionManager16;
        public static BitmapImage SyncManager16;
        public static BitmapImage ScriptEditor16;
        public static BitmapImage ScriptManager16;
        public static BitmapImage SystemManager16;
        public static BitmapImage MapBuilder16;

        static ModuleNameToIconConverter()
        {
            DataManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
            Designer16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/LayoutDesigner_Small");
            PlaylistBuilder16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/PlaylistBuilder_Small");
            PlayerManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/Player_Small");
            ScheduleBuilder16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScheduleBuilder_Small");
            PermissionManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/PermissionManager_Small");
            SyncManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/SyncManager_Small");
            ScriptEditor16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small");
            ScriptManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptManager_Small");
            MapBuilder16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/MapBuilder_Small");
            SystemManager16 = Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/ModuleImages/SystemManager_Small");
        }

        /// <summary>
        /// Only BackboneDataItem values are matched. The name is tested with case-sensitive
        /// Contains in the order below and the first hit wins, so a name such as
        /// "Daltemex.Sync.Manager" returns SyncManager16. A name matching none of the eleven
        /// patterns, or a value that is not an item, gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BackboneDataItem applicationFolder = value as BackboneDataItem;

            if (applicationFolder != null)
            {
                if (applicationFolder.Name.Contains("Data.Manager")) { return (DataManager16); }
                if (applicationFolder.Name.Contains("Layout.Designer")) { return Designer16; }
                if (applicationFolder.Name.Contains("Permission.Manager")) { return PermissionManager16; }
                if (applicationFolder.Name.Contains("Player.Manager")) { return PlayerManager16; }
                if (applicationFolder.Name.Contains("Playlist.Builder")) { return PlaylistBuilder16; }
                if (applicationFolder.Name.Contains("Schedule.Builder")) { return ScheduleBuilder16; }
                if (applicationFolder.Name.Contains("Sync.Manager")) { return SyncManager16; }
                if (applicationFolder.Name.Contains("Script.Editor")) { return ScriptEditor16; }
                if (applicationFolder.Name.Contains("Script.Manager")) { return ScriptManager16; }
                if (applicationFolder.Name.Contains("System.Manager")) { return SystemManager16; }
                if (applicationFolder.Name.Contains("Map.Builder")) { return MapBuilder16; }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class BoolToImageConveter : IValueConverter
    {
        /// <summary>
        /// Builds a relative component Uri from this assembly's simple name, which is the text
        /// before the first comma of its full name; for an assembly named Abc and the file "a.png"
        /// the Uri is "/Abc;Component/a.png".
        /// </summary>
        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            string[] assemblyNameParts = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });

            if (assemblyNameParts.Length != 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", assemblyNameParts[0], ImgFileName), UriKind.Relative));
            }
            return null;
        }

        /// <summary>
        /// Three-way mapping: null gives the combined true/false image, true gives the true image,
        /// and false or any non-bool value gives null, so no image is shown.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Connection/TrueFalse_Small");
            }
            else
            {
                if (!(value is bool))
                {
                    return null;
                }

                bool isLocal = (bool)value;
                if (isLocal)
                {
                    return Moxie.ImageResources.ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
