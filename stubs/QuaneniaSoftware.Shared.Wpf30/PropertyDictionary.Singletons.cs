// Stand-in for the vendor shared base's property bag (QuaneniaSoftware.Text.Utility.PropertyDictionary): the
// singleton lookup that the syntax editor's adornment manager providers use.
using System;

namespace QuaneniaSoftware.Text.Utility {

	public partial class PropertyDictionary {

		/// <summary>
		/// Returns the value stored under <paramref name="key"/>, creating and storing it with <paramref name="creator"/>
		/// the first time; with no key a new value is created each time.
		/// </summary>
		public T GetOrCreateSingleton<T>(object key, Func<T> creator) {
			if (creator == null) throw new ArgumentNullException("creator");
			if (key == null)
				return creator();
			T value;
			if (TryGetValue(key, out value) && value != null)
				return value;
			value = creator();
			this[key] = value;
			return value;
		}
	}
}
