/*
 * Joins two bound doubles into a Size and splits a Size back into its width and height, for a
 * multi-binding between one Size property and two double properties.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Daltemex.Presentation.Design
{
    class SizeMultiValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(Size))
            {
                // Both inputs must be boxed doubles; any other value, such as an unset binding,
                // makes the cast throw.
                double width = (double)values[0];
                double height = (double)values[1];
                return new Size(width, height);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            Type doubleType = typeof(double);
            var thisSize = (Size)value;
            if (targetTypes[0] == doubleType && targetTypes[1] == doubleType)
            {
                return new object[] { thisSize.Width, thisSize.Height };
            }
            return null;
        }

        #endregion
    }
}
