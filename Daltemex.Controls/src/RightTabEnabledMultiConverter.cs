/*
 * Decides whether scrolling the tab strip to the right makes sense, by checking whether any tabs
 * lie past the right end of the visible window.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    class RightTabEnabledMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        #region Convert
        /// <summary>
        /// values[0] is the left tab index, values[1] the maximum number of visible tabs and
        /// values[2] the total number of tabs, and each must be a boxed int or the cast throws.
        /// With 8 tabs and 5 visible, a left index of 2 gives 7 &lt; 8, which is true, and a left
        /// index of 3 gives 8 &lt; 8, which is false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var leftTabIndec = (int)values[0];
            var maxVisibleTabs = (int)values[1];
            var totalTabs = (int)values[2];

            return (leftTabIndec + maxVisibleTabs) < totalTabs;
        }
        #endregion

        #region ConvertBack
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
