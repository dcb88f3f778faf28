using Daltemex.Common;
using Daltemex.Moxie.ImageResources;
using System.Windows.Media.Imaging;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Loads the module's small and large icons once from shared image resources, when the class is
    /// first used.
    /// </summary>
    internal static class PermissionManagerImages
    {
        public static BitmapImage SmallIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PermissionManager_Small");
        public static BitmapImage LargeIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/PermissionManager_Large");
    }
}
