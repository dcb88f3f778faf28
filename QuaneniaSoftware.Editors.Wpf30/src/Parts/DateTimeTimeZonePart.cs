using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

#pragma warning disable 1591
namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>Represents a part that displays the time zone offset.</summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class DateTimeTimeZonePart : DateTimePartBase {
		/// <summary>Initializes the <see cref="DateTimeTimeZonePart" /> type.</summary>
		static DateTimeTimeZonePart() {
		
	#region Default Style Key
			
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeTimeZonePart), new FrameworkPropertyMetadata(typeof(DateTimeTimeZonePart)));
			
	#endregion
	
		}

		/// <summary>Coerces the specified format to the one supported by this part.</summary>
		protected override string CoerceFormat(string value) {
			// Only allowed format
			return "zzz";
			
		}
	
		/// <summary>Returns the effective value of the the specified string value.</summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">When this method returns, contains the effective value of the string value if it's valid; otherwise, <c>null</c>.</param>
		/// <returns>
		///   <c>true</c> if the value is valid and the <paramref name="value" /> parameter contains the effective value of the string value; otherwise, <c>false</c>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			value = default(Nullable<DateTime>);
			return false;
		}
	}
	
}
