using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>
	/// Comparer for property descriptors by type, name and category.  The comparison excludes header as this setting
	/// will likely be same however the value of the target will be different.
	/// </summary>
	public class PropertyEditDescriptorBasicComparer : IComparer<IPropertyEditDescriptor>, IEqualityComparer<IPropertyEditDescriptor>
	{
		#region IComparer<IPropertyEditDescriptor>

		public int Compare(IPropertyEditDescriptor x, IPropertyEditDescriptor y)
		{
			if (x == null && y == null) { return 0; }
			if (x == null && y != null) { return -1; }
			if (x != null && y == null) { return 1; }
			// Two null entries, or one instance compared with itself, count as equal.
			if (ReferenceEquals(x, y)) { return 0; }

			// Differing types are ordered by their qualified type name so the order stays antisymmetric.
			if (x.PropertyType != y.PropertyType)
			{
				int typeRetVal = string.Compare(x.PropertyType?.AssemblyQualifiedName ?? x.PropertyType?.ToString(),
					y.PropertyType?.AssemblyQualifiedName ?? y.PropertyType?.ToString(), StringComparison.Ordinal);
				return typeRetVal != 0 ? typeRetVal : 1;
			}

			int retVal = 0;
			retVal = string.Compare(x.Name, y.Name, StringComparison.Ordinal);
			if (retVal != 0)
				return retVal;
			retVal = string.Compare(x.CategoryLocator, y.CategoryLocator, StringComparison.Ordinal);
			if (retVal != 0)
				return retVal;

			return 0;
		}

		#endregion // IComparer<IPropertyEditDescriptor>

		#region IEqualityComparer<IPropertyEditDescriptor>

		public bool Equals(IPropertyEditDescriptor x, IPropertyEditDescriptor y)
		{
			return Compare(x, y) == 0;
		}

		public int GetHashCode(IPropertyEditDescriptor obj)
		{
			if (obj == null) { throw new ArgumentNullException(nameof(obj)); }
			unchecked
			{
				// Type is left out of the hash so it stays consistent with Equals; entries
				// differing only by type share a bucket. The 397 multiplier spreads name hashes
				// before combining.
				return ((obj.Name ?? string.Empty).GetHashCode() * 397) ^ (obj.CategoryLocator ?? string.Empty).GetHashCode();
			}
		}

		#endregion // IEqualityComparer<IPropertyEditDescriptor>
	}
}
