using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// The colour of a player's current assignment: red while the player has an assignment and its progress reports
    /// missing content, black otherwise (bound values: the assignment, then the progress).
    /// </summary>
    public class MissingItemsColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var assignment = values != null && values.Length > 0 ? values[0] as string : null;
            var progress = values != null && values.Length > 1 ? values[1] as string : null;
            if (!string.IsNullOrEmpty(assignment) && progress != null && progress.IndexOf("missing", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Brushes.Red;
            }
            return Brushes.Black;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
