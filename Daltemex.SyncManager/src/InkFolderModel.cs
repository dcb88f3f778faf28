/*
 * WPF value converters that turn sync-task data into what the sync manager's views display: a
 * folder icon for tree items, the source and target text of a task definition, a localized name
 * for a task type, a visibility for fields tied to a task type, and a time-of-day to date-time
 * conversion. Only the TimeSpan converter converts back; the others throw NotSupportedException
 * from ConvertBack. The source and target converters test the definition against a fixed series of
 * concrete types in order, so the first match wins and an unlisted type falls through to a
 * placeholder string.
 */
namespace Daltemex.SyncManager
{
  using System;
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  using System.Windows.Markup;
  using global::Daltemex.Sync.Manager.Shared;
  using global::Daltemex.Data;
  using System.Reflection;
  using Daltemex.Moxie.ImageResources;
  using System.Windows.Media.Imaging;
  using System.Linq.Expressions;

  /// <summary>
  /// This value converter is used to handle the item image in the
  /// browse tree. It handles toggling the folder open/closed icon.
  /// </summary>
  public sealed class InkTreeViewItemImageConverter : IMultiValueConverter, IValueConverter
  {
    /// <summary>
    /// The multi-binding passes an expand flag in values[0] and the bound item in values[1]. A
    /// first value that is not a bool yields null, so no image is shown; once it is a bool, values
    /// must hold at least two entries.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (!(values[0] is bool))
      {
        return null;
      }

      var useOpen = (bool)values[0];
      // Only InkFolderModel items get an icon; any other item, or null, falls through to the final
      // null.
      var folderItem = values[1] as InkFolderModel;

      if (folderItem != null)
      {
        if (useOpen)
        {
          return ImageDpiHelper.GetImageResourse("Common/Tree/FolderOpen_Small_96.png");
        }
        else
        {
          return ImageDpiHelper.GetImageResourse("Common/Tree/FolderClose_Small_96.png");
        }
      }

      return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Single-value bindings reuse the multi-value path with the flag fixed to false, so a folder
      // item gets the closed-folder image.
      return this.Convert(new object[] { false, value }, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class SyncTaskTypeSourceConverter : IValueConverter
  {
    /// <summary>
    /// Source text is the gallery name for ink-to-server tasks, the ink folder name for
    /// ink-folder-to-server tasks, and Source.Path for the other listed types.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        if (value is InkToDSSyncTaskDefinitionCore)
        {
          return ((InkToDSSyncTaskDefinitionCore)value).Source.GalleryName;
        }
        if (value is TwoWaySyncTaskDefinitionCore)
        {
          return ((TwoWaySyncTaskDefinitionCore)value).Source.Path;
        }
        if (value is DSToFileSystemTaskDefinitionCore)
        {
          return ((DSToFileSystemTaskDefinitionCore)value).Source.Path;
        }
        if (value is FileToDSSyncTaskDefinitionCore)
        {
          return ((FileToDSSyncTaskDefinitionCore)value).Source.Path;
        }
        if (value is FileSystemToInkSyncTaskDefinitionCore)
        {
          return ((FileSystemToInkSyncTaskDefinitionCore)value).Source.Path;
        }
        if (value is InkFolderToDSSyncTaskDefinitionCore)
        {
          return ((InkFolderToDSSyncTaskDefinitionCore)value).InkFolderInfo.FolderName;
        }
        if (value is DSToInkFolderTaskDefinitionCore)
        {
          return ((DSToInkFolderTaskDefinitionCore)value).Source.Path;
        }
      }
      catch (Exception exception)
      {
        // Any exception while reading the properties, for example from a null Source, becomes this
        // string instead of reaching the binding.
        return "Programming Error in SyncTaskTypeSourceConverter";
      }
      // Reached for null or for a definition type not tested above.
      return "Add in SyncTaskTypeSourceConverter";
    }


    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class SyncTaskTypeTargetConverter : IValueConverter
  {
    /// <summary>
    /// Target side of the same lookup: FileSystemToInk tasks show InkFolderInfo.FolderName,
    /// DSToInkFolder tasks Target.FolderName, and the rest Target.Path.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        if (value is InkToDSSyncTaskDefinitionCore)
        {
          return ((InkToDSSyncTaskDefinitionCore)value).Target.Path;
        }
        if (value is TwoWaySyncTaskDefinitionCore)
        {
          return ((TwoWaySyncTaskDefinitionCore)value).Target.Path;
        }
        if (value is DSToFileSystemTaskDefinitionCore)
        {
          return ((DSToFileSystemTaskDefinitionCore)value).Target.Path;
        }
        if (value is FileToDSSyncTaskDefinitionCore)
        {
          return ((FileToDSSyncTaskDefinitionCore)value).Target.Path;
        }
        if (value is FileSystemToInkSyncTaskDefinitionCore)
        {
          return ((FileSystemToInkSyncTaskDefinitionCore)value).InkFolderInfo.FolderName;
        }
        if (value is InkFolderToDSSyncTaskDefinitionCore)
        {
          return ((InkFolderToDSSyncTaskDefinitionCore)value).Target.Path;
        }
        if (value is DSToInkFolderTaskDefinitionCore)
        {
          return ((DSToInkFolderTaskDefinitionCore)value).Target.FolderName;
        }

      }
      catch (Exception exception)
      {
        return "Programming Error";
      }
      return "Missing Sync Task Type";
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class SyncTaskTypeToString : IValueConverter
  {
    /// <summary>
    /// Maps a TaskType to its localized resource text. A TaskType value not checked below returns
    /// an empty string; a value that is not a TaskType, including null, is passed back unchanged.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string returnValue = string.Empty;
      if (value is TaskType)
      {
        var syncTaskType = (TaskType)value;

        if (syncTaskType == TaskType.DataServerToFileSystem)
        {
          return Daltemex.SyncManager.Properties.Resources.TaskType_DataServerToFileSystem;
        }
        if (syncTaskType == TaskType.FileSystemToDataServer)
        {
          return Daltemex.SyncManager.Properties.Resources.TaskType_FileSystemToDataServer;
        }
        if (syncTaskType == TaskType.TwoWaySync)
        {
          return Daltemex.SyncManager.Properties.Resources.TaskType_TwoWaySync;
        }
        if (syncTaskType == TaskType.InkToDataServer)
        {
          return Daltemex.SyncManager.Properties.Resources.TaskType_InkToDataServer;
        }
        if (syncTaskType == TaskType.InkFolderToDataServer)
        {
          return Daltemex.SyncManager.Properties.Resources.TaskType_InkFolderToDataServer;
        }
        return returnValue;
      }
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class SyncTaskTypeVisibility : IValueConverter
  {
    /// <summary>
    /// The converter parameter names the field being bound; a null parameter always leaves the
    /// field visible.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string returnValue = string.Empty;

      if (parameter != null)
      {
        if (value is TaskType)
        {
          var syncTaskType = (TaskType)value;
          // Example: for InkToDataServer, a parameter containing INK_GALLERY, or equal to
          // DataServer in any case, gives Visible, while INK_FOLDER gives Collapsed.
          if (syncTaskType == TaskType.InkToDataServer)
          {
            if(parameter.ToString().Contains("INK_GALLERY"))
            {
              return Visibility.Visible;
            }
            else if(parameter.ToString().Equals("DataServer", StringComparison.OrdinalIgnoreCase))
            {
              return Visibility.Visible;
            }

            return Visibility.Collapsed;
          }
          else if(syncTaskType == TaskType.InkFolderToDataServer)
          {
            // For InkFolderToDataServer the roles swap: INK_FOLDER or DataServer is Visible,
            // INK_GALLERY is Collapsed.
            if (parameter.ToString().Contains("INK_FOLDER"))
            {
              return Visibility.Visible;
            }
            else if (parameter.ToString().Equals("DataServer", StringComparison.OrdinalIgnoreCase))
            {
              return Visibility.Visible;
            }

            return Visibility.Collapsed;
          }

          // Other task types hide any parameter containing INK (a case-sensitive match) and show
          // the rest, so DataServer is Visible here too.
          if (!parameter.ToString().Contains("INK"))
          {
            return Visibility.Visible;
          }
          else
          {
            return Visibility.Collapsed;
          }


        }
        // A value that is not a TaskType leaves the field visible.
        return Visibility.Visible;
      }
      return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class TimeSpanToDateTimeConverter : IValueConverter
  {
    /// <summary>
    /// Shows a TimeSpan as a time on today's date, e.g. 09:30:00 becomes today at 09:30. A value
    /// that is not a TimeSpan is swallowed and treated as zero, giving midnight today.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Returned unchanged when the target type is not DateTime, so such a binding receives the
      // current moment.
      System.DateTime dateTime = System.DateTime.Now;

      System.TimeSpan timeSpan = System.TimeSpan.Zero;
      try
      {
        timeSpan = (System.TimeSpan)value;
      }
      catch { }

      if (targetType == typeof(System.DateTime))
      {
        dateTime = System.DateTime.Today;
        dateTime = dateTime.Add(timeSpan);
      }
      return dateTime;
    }

    /// <summary>
    /// Subtracts today's midnight, so today at 09:30 gives 09:30:00; a DateTime on an earlier day
    /// gives a negative span. A value that is not a DateTime falls back to Now.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      System.TimeSpan timeSpan = System.TimeSpan.Zero;
      DateTime dateTime = System.DateTime.Now;

      try
      {
        dateTime = (System.DateTime)value;
      }
      catch { }
      // For any target type other than TimeSpan the result stays TimeSpan.Zero.
      if (targetType == typeof(System.TimeSpan))
      {
        timeSpan = dateTime - System.DateTime.Today;
      }
      return timeSpan;
    }
  }
}
