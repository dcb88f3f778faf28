/*
 * Turns a list of DataItemPermissions, an Identity and an optional target collection, bound as a
 * WPF multi-binding, into one ItemPermissionByGroup per permission entry. Every entry carries the
 * same identity. A target collection passed as the third value is cleared and refilled in place,
 * so that same instance comes back; otherwise a new one is made.
 */
using Daltemex.BackboneShared;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Daltemex.Permission.Manager
{
	public class FilterPermissionByIdentityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ObservableCollection<DataItemPermissions> _listPerms = values[0] as ObservableCollection<DataItemPermissions>;
			Identity _Id = values[1] as Identity;
			ObservableCollection<ItemPermissionByGroup> _GroupItems = values[2] as ObservableCollection<ItemPermissionByGroup>;

			// Without the permission list nothing is built, but a null identity is accepted and
			// copied into every entry.
			if (_listPerms == null) return null;

			if (_GroupItems == null)
			{
				_GroupItems = new ObservableCollection<ItemPermissionByGroup>();
			}
			else _GroupItems.Clear();

			foreach (DataItemPermissions _perm in _listPerms)
			{
				ItemPermissionByGroup _temp =
					new ItemPermissionByGroup();
				_temp.Pointer = _perm.Pointer;
				_temp.PermList = _perm;
				_temp.CurentId = _Id;
				_GroupItems.Add(_temp);
			}
			return _GroupItems;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

	}
}
