using System;
using System.Windows;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Provides helper functionality related to the effective value of a specified value.
	/// </summary>
	internal static partial class EffectiveValueHelper
	{

		/// <summary>
		/// Returns the effective value of the specified value.
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="value">A value.</param>
		/// <returns>The effective value of the specified value.</returns>
		public static T GetEffectiveValue<T>(T value)
		{
			object result;

			if (value == null)
			{
				result = getDefaultValue(typeof(T));
				return (result is T ? (T)result : default(T));
			}
			
			return value;
		}

		/// <summary>
		/// Returns the default value of the specified type.
		/// </summary>
		/// <param name="type">A type.</param>
		/// <returns>The default value of the specified type.</returns>
		private static object getDefaultValue(Type type)
		{
			Type[] genericArguments;

			// If the type is nullable, get the underlying type
			if ((type.IsGenericType) && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
			{
				genericArguments = type.GetGenericArguments();
				if ((genericArguments != null) && (genericArguments.Length > 0))
					type = genericArguments[0];
			}

			// Special cases
			if (type == typeof(DateTime))
				return DateTime.Today;
			else if (type == typeof(Brush))
				return Brushes.White;
			else if (type == typeof(Color))
				return Colors.White;
			
			// Otherwise some generally appropriate values
			return (type.IsValueType ? Activator.CreateInstance(type) : null);
		}

	}

}
