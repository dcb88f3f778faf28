using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Provides supplemental functionality to the <see cref="Guid"/> structure.
	/// </summary>
	internal static partial class GuidHelper
	{

		/// <summary>
		/// Converts the string representation of a GUID to its <see cref="Guid"/> equivalent.
		/// </summary>
		/// <param name="input">A string that contains a GUID.</param>
		/// <returns>
		/// The <see cref="Guid"/> equivalent of the GUID contained in <paramref name="input"/>.
		/// </returns>
		public static Guid? Parse(string input)
		{
			if (string.IsNullOrEmpty(input))
				return null;
			return new Guid(input);
		}

		/// <summary>
		/// Converts the specified <see cref="Guid"/> to its equivalent string representation using the specified format.
		/// </summary>
		/// <param name="guid">A GUID.</param>
		/// <param name="format">A string specifying the format of the generated string.</param>
		/// <returns>
		/// A string that contains the value of the current <see cref="Guid"/> instance in the specified format.
		/// </returns>
		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
		public static string ToString(Guid? guid, string format)
		{
			string result;
			if (guid == null)
				return null;

			// Fall back to the default format if the format is unknown
			if (!IsFormat(format))
				format = "D";

			// Generate the standard string value ('C' has no framework specifier; it takes the form its mask takes)
			Parse(format, out string standardFormat);
			result = guid.Value.ToString(standardFormat);

			// If the first character of format is not uppercase, force the string into lowercase
			if (!char.IsUpper(format[0]))
				result = result.ToLowerInvariant();
			else
				result = result.ToUpperInvariant();

			return result;
		}

		/// <summary>
		/// Parses the provided format into its normalized format.
		/// </summary>
		/// <param name="guid">The string to parse.</param>
		/// <param name="format">On output, contains the normalized format.</param>
		public static void Parse(string guid, out string format)
		{
			if (!IsFormat(guid))
				guid = "D";

			switch (guid[0])
			{
				case 'N':
				case 'n':
					format = "N";
					break;

				case 'D':
				case 'd':
				case 'C':
				case 'c':
					format = "D";
					break;

				case 'B':
				case 'b':
					format = "B";
					break;

				case 'P':
				case 'p':
					format = "P";
					break;

				default:
					format = "D";
					break;
			}
		}

		/// <summary>
		/// Returns whether the provided format type is one of the known <see cref="Guid"/> formats.
		/// </summary>
		/// <param name="format">The format type.</param>
		/// <returns>
		/// <see langword="true"/> if the specified value is a known format type; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsFormat(string format)
		{
			return ((format != null) && (format.Length == 1) && "nNdDbBpPcC".Contains(format[0].ToString()));
		}
	}

}
