/*
 * Holds shared DataManager bitmaps as static fields, loaded through ImageDpiHelper from resource
 * paths during type initialization. It also provides a helper that builds a relative component URI
 * for an image in the executing assembly. MenuIconConverter, MultiPurposeGetImageConverter and
 * ServerValueEqualityStatusToImage return these same instances.
 */
using Daltemex.Moxie.ImageResources;
using System;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Daltemex.DataManager.ImgHelpers
{
    public static class DataManagerImages
    {
        /// <summary>
        /// These fields are public and writable, so assigning one changes the image that every
        /// later reader gets.
        /// </summary>
        public static BitmapImage Favorites16 = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/Favorites_Small");
        public static BitmapImage History16 = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/History_Small");
        public static BitmapImage Promote16 = ImageDpiHelper.GetImageResourse("Common/Edit/Promote_Small");
        public static BitmapImage Promote32;
        public static BitmapImage Rename16 = ImageDpiHelper.GetImageResourse("Common/Edit/Rename_Small");        
        public static BitmapImage ImportItems16 = ImageDpiHelper.GetImageResourse("Modules/DataManager/ImportExport/WorkspaceImport_Small");
        public static BitmapImage ImportItems32;
        public static BitmapImage DragNDropCopy16 = ImageDpiHelper.GetImageResourse("Common/Tree/DragCopy_Small");
        public static BitmapImage DragNDropNotAllowed16 = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/DropNDropNotAllowed_Small");
        public static BitmapImage DragNDropMove16 = ImageDpiHelper.GetImageResourse("Common/Tree/DragMove_Small");

        public static BitmapImage FlagRed = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/flag_red_Small");
        public static BitmapImage FlagYellow = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/flag_yellow_Small");
        public static BitmapImage FlagGreen = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/flag_green");

        public static BitmapImage GetImageFromLocalResource(string ImgFileName)
        {
            // The assembly full name begins with the simple name, which ends at the first comma.
            // For an assembly named MyAsm and the file "Img/a.png", the result is
            // "/MyAsm;Component/Img/a.png".
            string[] assyFullName = Assembly.GetExecutingAssembly().FullName.Split(new Char[] { ',' });
            if (assyFullName.Length > 0)
            {
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", assyFullName[0], ImgFileName),
                    UriKind.Relative));
            }
            else return null;
        }
    }
}
