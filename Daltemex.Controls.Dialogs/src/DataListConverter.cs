/*
 * Converts a bound folder into a view over its shared DataList, sorted naturally in ascending
 * order and filtered by BackboneDataPermissions.IsItemVisible; values that are not folders convert
 * to null, and converting back is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

using Daltemex.Data;
using System.Windows;

namespace Daltemex.Controls.Dialogs
{
    public sealed class DataListConverter : IValueConverter
    {
        /// <summary>
        /// implements binding between a folder and a list of its contents
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BackboneDataFolder folder = value as BackboneDataFolder;
            if (folder != null)
            {
                IList list = DataList.GetDataList(folder);
                // Each conversion wraps the shared list in a new view, so sort and filter state
                // belong to this binding, while change notifications come from the single DataList
                // kept per folder.
                return new ListCollectionView(list) { CustomSort = new NaturalSortComparer(ListSortDirection.Ascending), Filter = BackboneDataPermissions.IsItemVisible };
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
