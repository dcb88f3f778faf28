using Daltemex.BackboneShared;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Daltemex.Permission.Manager
{
	/// <summary>
	/// Multi-value converter: values[0] is the permission list and values[1] the identity; it
	/// returns every holder whose identity name matches.
	/// </summary>
	public class GetImageFromListByIdentiy : IMultiValueConverter
	{
		public Object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ObservableCollection<IdentityAccessHolder> _PermList = values[0] as ObservableCollection<IdentityAccessHolder>;
			Identity _Id = values[1] as Identity;
			if (_PermList == null || _Id == null)
				return Binding.DoNothing;
			// The query is deferred, so it is evaluated by whoever enumerates the result; a null
			// list or identity yields no value.
			return from _InAccess in _PermList where _InAccess.CoreIdentity.Name == _Id.Name select _InAccess;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
