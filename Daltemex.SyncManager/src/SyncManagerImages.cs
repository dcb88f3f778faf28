/*
 * Holds every shared icon as a static BitmapImage field. Most icons load through ImageDpiHelper
 * from shared resource paths in field initializers. The three drive images come from this
 * assembly's own resources and are loaded in the static constructor through a relative pack-style
 * URI. Static field initializers run in textual order before the static constructor body, so the
 * drive fields stay null until that body runs.
 */
using System.Reflection;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;
using System;

namespace Daltemex.SyncManager
{
   public static class SyncManagerImages
   {
      // for all the following I assume they are stored in the common/ModuleImages directory (where else would
      // they go anyway?)
      public static BitmapImage SyncManager16 = ImageDpiHelper.GetImageResourse("common/ModuleImages/SyncManager_Small");
      public static BitmapImage SyncManager32;
      public static BitmapImage SyncManager64 = ImageDpiHelper.GetImageResourse("common/ModuleImages/SyncManager_Large");

      // for the images below, we are not going to worry about the DPI or what file
      // to open. They are rarely used and can be changed in design, theme and/or
      // code at a later date.

      public static BitmapImage Computer16 = ImageDpiHelper.GetImageResourse("common/Tree/Computer_small");
      public static BitmapImage FolderOpen16 = ImageDpiHelper.GetImageResourse("common/Tree/FolderOpen_Small");


      /// <summary>
      /// Assigned in the static constructor rather than by an initializer.
      /// </summary>
      public static BitmapImage FixedDrive256;
      public static BitmapImage CDRomDrive256;
      public static BitmapImage RemovableDrive256;
      public static BitmapImage NetworkDriveReady = ImageDpiHelper.GetImageResourse("common/Tree/Network_Small");
      public static BitmapImage NetworkDriveNotReady;

      public static BitmapImage TaskRunning = ImageDpiHelper.GetImageResourse("common/Connection/True_Small");
      public static BitmapImage TaskStopped = ImageDpiHelper.GetImageResourse("common/Colors/EmptyImage.png");
      public static BitmapImage TaskErrors = ImageDpiHelper.GetImageResourse("common/Connection/False_Small");
      public static BitmapImage TaskWarnings = ImageDpiHelper.GetImageResourse("common/Warnings/Warning_Small");
      /// <summary>
      /// Uses the same resource path as TaskRunning.
      /// </summary>
      public static BitmapImage TaskNormal = ImageDpiHelper.GetImageResourse("common/Connection/True_Small");
      public static BitmapImage DSToFSImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/DS_to_FS_Small_96.png");
      public static BitmapImage FSToDSImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/FS_to_DS_Small_96.png");
      public static BitmapImage TwoWayImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/TwoWay_Small_96.png");
      public static BitmapImage INKToDSImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/Ink_To_DS_Small_96.png");
      public static BitmapImage FSToINKFolderImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/FS_to_INK_Small_96.png");
      public static BitmapImage INKFolderToDSImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/INK_Folder_To_DS_Small_96.png");
      public static BitmapImage DSToINKFolderImage = ImageDpiHelper.GetImageResourse(@"modules/SyncManager/Direction/DS_To_INK_Folder_Small_96.png");

      // these are embedded images
      static SyncManagerImages()
      {
         // The drive images are read from this assembly's resources, not through ImageDpiHelper.
         FixedDrive256 = GetImageFromLocalResource("images/DiskDrive.png");
         CDRomDrive256 = GetImageFromLocalResource("images/CDRomDrive.png");
         RemovableDrive256 = GetImageFromLocalResource("images/RemovableDrive.png");
      }

      /// <summary>
      /// Get Image from Embedded Resources
      /// </summary>
      /// <param name="ImgFileName"></param>
      public static BitmapImage GetImageFromLocalResource(string ImgFileName)
      {
         // An assembly FullName is a comma-separated string whose first segment is the simple
         // name, followed by version, culture and public key token.
         string[] splitAssemblyNameString = Assembly.GetExecutingAssembly().FullName.Split(',');
         if (splitAssemblyNameString.Length > 0)
         {
            // For example, "images/DiskDrive.png" becomes "/<simple
            // name>;Component/images/DiskDrive.png", a relative resource path inside the named
            // assembly.
            string imagePath = string.Format("/{0};Component/{1}", splitAssemblyNameString[0], ImgFileName);
            return new BitmapImage(new Uri(imagePath, UriKind.Relative));
         }
         return null;
      }
   }
}
