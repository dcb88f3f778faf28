#define CODE_ANALYSIS

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>
	/// Represents a <see cref="DateTimePart"/> that edits the era designator of a <see cref="DateTime"/>.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DateTimeEraPart : DateTimePartBase
	{
		/// <summary>
		/// Initializes static members of the <see cref="DateTimeEraPart"/> class.
		/// </summary>
		static DateTimeEraPart()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeEraPart), new FrameworkPropertyMetadata(typeof(DateTimeEraPart)));
		}

		/// <summary>
		/// Coerces the format value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>A coerced value.</returns>
		protected override string CoerceFormat(string value)
		{
			if ((value == null) || (PartFormat.Default == value))
				return PartFormat.EraFull;
			return PartFormat.EraFull;
		}

		/// <summary>
		/// Tries to parse the value from the specified string.
		/// </summary>
		/// <param name="stringValue">The string.</param>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if the parse is successful; otherwise, <see langword="false"/>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out System.DateTime? value)
		{
			value = null;
			return false;
		}
	}
}
