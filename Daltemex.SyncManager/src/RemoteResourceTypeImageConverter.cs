/*
 * Turns a RemoteResourceType value into an icon for WPF bindings, picking a shared image from
 * SyncManagerImages for each listed member. Null, values of any other type and enum members
 * outside the switch all get the open-folder icon.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
   /// <summary>
   /// Converter class
   /// </summary>
   public class RemoteResourceTypeImageConverter : IValueConverter
   {

      /// <summary>
      /// Convert the value to the appropriate image
      /// </summary>
      /// <param name="value"></param>
      /// <param name="targetType"></param>
      /// <param name="parameter"></param>
      /// <param name="culture"></param>
      /// <returns></returns>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {

         // The open-folder icon is the fallback returned when nothing below matches.
         BitmapImage rc = SyncManagerImages.FolderOpen16;
         // A null value fails this type test and keeps the fallback.
         if (value is RemoteResourceType)
         {
            RemoteResourceType type = (RemoteResourceType)value;
            switch (type)
            {
               case RemoteResourceType.Computer:
                  rc = SyncManagerImages.Computer16;
                  break;
               case RemoteResourceType.Removable:
                  rc = SyncManagerImages.RemovableDrive256;
                  break;
               case RemoteResourceType.DiskDrive:
                  rc = SyncManagerImages.FixedDrive256;
                  break;
               case RemoteResourceType.Network:
                  rc = SyncManagerImages.NetworkDriveReady;
                  break;
               case RemoteResourceType.CompactDisk:
                  rc = SyncManagerImages.CDRomDrive256;
                  break;
               // DVD drives share the CD drive image.
               case RemoteResourceType.DVDROM:
                  rc = SyncManagerImages.CDRomDrive256;
                  break;
               case RemoteResourceType.FolderExplorer:
                  rc = SyncManagerImages.FolderOpen16;
                  break;
               default:
                  // Not Relevant for this application
                  // RamDrive = 6, SDCard = 7
                  break;
            }
         }
         return rc;
      }


      /// <summary>
      /// Convert back
      /// </summary>
      /// <param name="value"></param>
      /// <param name="targetType"></param>
      /// <param name="parameter"></param>
      /// <param name="culture"></param>
      /// <returns></returns>
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Converting back throws NotSupportedException, so any binding that uses this converter
         // must not write values back.
         throw new NotSupportedException();
      }
   }
}
