/*
 * Produces tooltip text. Folders show their name, other values that are not data items pass
 * through unchanged, and items show their name. Items under either default data server path are
 * formatted together with their sheet index.
 */
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;
using System;
using Daltemex.BackboneShared;

namespace Daltemex.Controls
{
    public class ToolTipConverter : IValueConverter
    {
        private static readonly string DataPipePath = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DataSystem);
        private static readonly string DataPipeLocalPath = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.LocalSystem);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IBackboneDataItem item = value as IBackboneDataItem;

            IDataFolder folder = value as IDataFolder;

            if (folder != null)
            {
                return folder.Name;
            }

            if (item == null)
            {
                return value;
            }

            string path = item.Pointer.FullPath;

            // A case-insensitive prefix test against paths computed once when the type
            // initializes. A sheet index of zero or less falls back to the plain name.
            if (path.IndexOf(DataPipePath, StringComparison.OrdinalIgnoreCase) == 0 ||
               path.IndexOf(DataPipeLocalPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                int sheetIndex = item.GetSheetIndex();

                if (sheetIndex > 0)
                {
                    return string.Format(CultureInfo.CurrentCulture, Properties.Resources.SheetIndexToolTipFormat, item.GetSheetIndex(), item.Name);
                }
            }

            return item.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
