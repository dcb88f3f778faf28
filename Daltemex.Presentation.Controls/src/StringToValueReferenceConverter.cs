using System;
using System.Globalization;

using System.Windows.Data;
using Daltemex.Data;


namespace Daltemex.Presentation.Controls
{
    // Converts a string representation of a ValuePointer to a ValueReference instance
    public class StringToValueReferenceConverter : IMultiValueConverter
    {
        #region Properties

        private IDataSource _DataSource;
        public IDataSource DataSource
        {
            set { _DataSource = value; }
            get { return _DataSource; }
        }

        #endregion

        // Methods...

        /*! Convert the value from the ValueReference object to a string. The DataSource parameter 
            * is not used since there is not a labeled DataPointer yet.
            */
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object resObj = null;

            // values[0] is read without checking the length, so an empty array throws.
            if (values != null && values[0] != null)
            {
                Presentation.Data.ValueReference valueReference = values[0] as Presentation.Data.ValueReference;
                if (valueReference != null)
                     resObj = valueReference.ToString();
                else
                    resObj = null;
            }
            else
            {
                return null;
            }

            return resObj;
        }

        // Convert the string label to the appropriate ValueReference.
        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            Presentation.Data.ValueReference valueReference = null;

            string label = value as string;
            if (DataSource != null && !(string.IsNullOrEmpty(label)))
            {
                // The label is resolved against the current DataSource. That pointer and source
                // together form the new reference.
                IDataPointer dataPointer = DataSource.ResolvePointer(label);
                valueReference = new Presentation.Data.ValueReference(DataSource, dataPointer);
            }
            else
            {
               return new object[] { System.Windows.DependencyProperty.UnsetValue, DataSource };
            }
            return new object[] { valueReference, DataSource };
        }
    }
}
