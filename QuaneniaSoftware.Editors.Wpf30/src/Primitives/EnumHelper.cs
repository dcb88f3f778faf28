namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Text;

	/// <summary>
	/// Provides helper methods for working with enums.
	/// </summary>
	internal static partial class EnumHelper {

		/// <summary>
		/// Returns a friendly <see cref="String"/> representation of the specified <see cref="Enum"/> value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The friendly <see cref="String"/> representation of the specified <see cref="Enum"/> value.</returns>
		private static string ConvertToString(Enum value) {
			if (value != null) {
				Type enumType = value.GetType();
				string[] strValues = value.ToString().Split(',');
				if (strValues.Length == 1)
					return ConvertToString(enumType, strValues[0].Trim());

				StringBuilder sb = new StringBuilder();
				for (int index = 0; index < strValues.Length; index++) {
					if (index > 0) sb.Append(", ");
					sb.Append(ConvertToString(enumType, strValues[index].Trim()));
				}

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Returns the friendly name for the specified <see cref="Enum"/>.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of <see cref="Enum"/>.</param>
		/// <param name="name">The internal name of the <see cref="Enum"/> value.</param>
		/// <returns>The friendly name for the specified <see cref="Enum"/>.</returns>
		private static string ConvertToString(Type enumType, string name) {
			if ((enumType != null) && (name != null)) {
				FieldInfo fieldInfo = enumType.GetField(name);
				if (fieldInfo != null) {
					DescriptionAttribute[] descriptions = (fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[]);
					if ((descriptions != null) && (descriptions.Length > 0)) return descriptions[0].Description;
				}
				return name;
			}

			return null;
		}

		/// <summary>
		/// Converts the specified friendly <see cref="String"/> to an <see cref="Enum"/> value of the specified <see cref="Type"/>.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of <see cref="Enum"/>.</param>
		/// <param name="str">The friendly <see cref="String"/> to convert.</param>
		/// <returns>An <see cref="Enum"/> value representing the specified friendly <see cref="String"/>.  If no suitable equivalent could be located, <b>null</b> is returned.</returns>
		private static Enum ConvertFriendlyStringToEnum(Type enumType, string str) {

			// Locate the enum member with the specified name
			FieldInfo[] fields = enumType.GetFields();
			foreach (FieldInfo fieldInfo in fields) {
				DescriptionAttribute[] descs = (fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[]);
				if ((descs != null) && (descs.Length > 0) && (String.Compare(descs[0].Description, str, StringComparison.CurrentCultureIgnoreCase) == 0))
					return (fieldInfo.GetValue(fieldInfo.Name) as Enum);
				if (String.Compare(fieldInfo.Name, str, StringComparison.CurrentCultureIgnoreCase) == 0)
					return (fieldInfo.GetValue(fieldInfo.Name) as Enum);
			}

			return null;
		}

		/// <summary>
		/// Converts the specified <see cref="String"/> to an <see cref="Enum"/> value of the specified <see cref="Type"/>.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of <see cref="Enum"/>.</param>
		/// <param name="value">The <see cref="String"/> to convert.</param>
		/// <returns>An <see cref="Enum"/> value representing the specified <see cref="String"/>.  If no suitable equivalent could be located, <b>null</b> is returned.</returns>
		private static Enum ConvertStringToEnum(Type enumType, string value) {
			if (enumType == null) return null;
			if (String.IsNullOrEmpty(value)) return null;

			// Check if we should look at flags
			if (value.Split(',').Length > 1) {

				// Get each value and convert to int; add to a total
				int totValue = 0;
				string[] vals = value.Split(',');
				for (int index = 0; index < vals.Length; index++) {
					Enum enm = ConvertFriendlyStringToEnum(enumType, vals[index].Trim());
					if (enm == null) return null;
					totValue |= ((IConvertible)enm).ToInt32(null);
				}

				// Convert to an object
				return (Enum.ToObject(enumType, totValue) as Enum);
			}
			else return ConvertFriendlyStringToEnum(enumType, value.Split(',')[0].Trim());
		}

		/// <summary>
		/// Converts the specified <see cref="String"/> to an <see cref="Enum"/> value of the specified <see cref="Type"/>.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of <see cref="Enum"/>.</param>
		/// <param name="value">The <see cref="String"/> to convert.</param>
		/// <param name="igoreCase"><b>true</b> to first look for a matching friendly name or member name; othwrwise <b>false</b>.</param>
		/// <returns>An <see cref="Enum"/> value representing the specified <see cref="String"/>.  If <paramref name="value"/> is <b>null</b>, empty or white space, <b>null</b> is returned.</returns>
		/// <exception cref="ArgumentException">
		/// <paramref name="enumType"/> is <b>null</b>.
		/// <br/>-or-<br/>
		/// <paramref name="enumType"/> is not an enumeration type.
		/// <br/>-or-<br/>
		/// <paramref name="value"/> begins with a digit, <c>'+'</c> or <c>'-'</c>.
		/// <br/>-or-<br/>
		/// <paramref name="value"/> is a name, but not one of the named constants defined for the enumeration.
		/// </exception>
		public static Enum ConvertFromString(Type enumType, string value, bool igoreCase) {
			if (value == null) return null;
			value = value.Trim();

			// Check for empty values
			if (String.IsNullOrEmpty(value)) return null;

			if (igoreCase) {
				Enum enm = ConvertStringToEnum(enumType, value);
				if (enm != null) return enm;
			}

			if (Char.IsDigit(value[0]) || (value[0] == '-') || (value[0] == '+'))
				throw new ArgumentException("Leading '-' not allowed.");

			return Enum.Parse(enumType, value, true) as Enum;
		}

		/// <summary>
		/// Returns a <see cref="String"/> representing the specified <see cref="Enum"/> and <see cref="Boolean"/> indicating if the friendly name should be used.
		/// </summary>
		/// <param name="value">The <see cref="Enum"/> value to convert.</param>
		/// <param name="friendly"><b>true</b> if a friendly name for the specified <see cref="Enum"/> should be used; otherwise, <b>false</b>.</param>
		/// <returns>A <see cref="String"/> representation of the specified <see cref="Enum"/> value.</returns>
		[
		SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")
		]
		public static string ConvertToString(Enum value, bool friendly) {
			if (value == null) return null;

			// Check for a friendly name
			if (friendly)
				return ConvertToString(value);
			else return value.ToString();
		}

		/// <summary>
		/// Indicates whether the specified <see cref="Type"/> has the <see cref="FlagsAttribute"/> applied to it.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of <see cref="Enum"/> to evaluate.</param>
		/// <returns>
		/// <see langword="true"/> if the specified enum <see cref="Type"/> has the <see cref="FlagsAttribute"/> applied to it;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsFlagsEnum(Type enumType) {
			if (enumType != null)
				return enumType.IsDefined(typeof(FlagsAttribute), true);

			return false;
		}

	}
}
