using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>Gives the edit descriptors of the objects of one type (ForType and the types derived from it).</summary>
	public abstract class PropertyEditDescriptorProvider
	{
		public abstract Type ForType { get; }

		public IPropertyEditDescriptor[] GetPropertyEditDescriptors()
		{
			return OnGetPropertyEditDescriptors() ?? new IPropertyEditDescriptor[0];
		}

		protected abstract IPropertyEditDescriptor[] OnGetPropertyEditDescriptors();
	}

	/// <summary>The registered providers: an object's descriptors come from the provider of its closest type.</summary>
	public static class PropertyEditDescriptorFactory
	{
		private static readonly List<PropertyEditDescriptorProvider> _Providers = new List<PropertyEditDescriptorProvider>();

		/// <summary>Registers a provider; it replaces an earlier one for the same type.</summary>
		public static void Register(PropertyEditDescriptorProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException(nameof(provider));
			lock (_Providers)
			{
				_Providers.RemoveAll(p => p.ForType == provider.ForType);
				_Providers.Add(provider);
			}
		}

		/// <summary>The provider for the type: the one whose ForType is the type or its nearest base; null when none.</summary>
		public static PropertyEditDescriptorProvider GetProvider(Type type)
		{
			lock (_Providers)
			{
				for (var current = type; current != null; current = current.BaseType)
				{
					var provider = _Providers.FirstOrDefault(p => p.ForType == current);
					if (provider != null)
						return provider;
				}
				return _Providers.FirstOrDefault(p => p.ForType.IsInterface && p.ForType.IsAssignableFrom(type));
			}
		}

		public static IPropertyEditDescriptor[] GetPropertyEditDescriptors(Type type)
		{
			var provider = GetProvider(type);
			return provider == null ? new IPropertyEditDescriptor[0] : provider.GetPropertyEditDescriptors();
		}

		/// <summary>
		/// The descriptors every target has (the same property in the same category), in the first target's order;
		/// none when a target has no provider.
		/// </summary>
		public static IEnumerable<IPropertyEditDescriptor> GetPropertyEditDescriptorIntersection(IEnumerable<object> targets)
		{
			if (targets == null)
				throw new ArgumentNullException(nameof(targets));
			var comparer = new PropertyEditDescriptorBasicComparer();
			IEnumerable<IPropertyEditDescriptor> result = null;
			foreach (var target in targets)
			{
				if (target == null)
					return new IPropertyEditDescriptor[0];
				var descriptors = GetPropertyEditDescriptors(target.GetType());
				result = result == null ? descriptors : result.Where(d => descriptors.Contains(d, comparer)).ToArray();
			}
			return result ?? new IPropertyEditDescriptor[0];
		}
	}
}
