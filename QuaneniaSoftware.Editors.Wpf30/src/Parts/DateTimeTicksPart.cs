using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Controls.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

#pragma warning disable 1591
namespace QuaneniaSoftware.Windows.Controls.Editors.Parts
{
	/// <summary>Represents a part that displays and allows entry of ticks.</summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[DesignTimeVisible(false)]
	public class DateTimeTicksPart : DateTimePartBase, ISpinnable
	{
		private int _currentTickDigitCount;

		/// <summary>Initializes the <see cref="DateTimeTicksPart" /> type.</summary>
		static DateTimeTicksPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeTicksPart), new FrameworkPropertyMetadata(typeof(DateTimeTicksPart)));
	
		}

		/// <summary>Initializes a new instance of the <see cref="DateTimeTicksPart" /> class.</summary>
		public DateTimeTicksPart() {
			_updateMask();
		}

		/// <summary>Returns a value indicating whether the value can be decremented.</summary>
		public bool CanDecrement {
			get {
				DateTime? displayValue = this.DisplayValue;
				if (displayValue == null) return true;
				DateTime? newValue = this.GetMinimumValue();
				if ((newValue == null)) {
					return true;
				} else {
					return newValue.Value != this.DisplayValue.Value;
				}
			}
		}
	
		/// <summary>Returns a value indicating whether the value can be incremented.</summary>
		public bool CanIncrement {
			get {
				DateTime? displayValue = this.DisplayValue;
				if (displayValue == null) return true;
				DateTime? newValue = this.GetMaximumValue();
				if ((newValue == null)) {
					return true;
				} else {
					return newValue.Value != this.DisplayValue.Value;
				}
			}
		}
	
		/// <summary>Decrements the current value.</summary>
		public void Decrement() {
			this.DisplayValue = this.GetMinimumValue();
		
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>Increments the current value.</summary>
		public void Increment() {
			this.DisplayValue = this.GetMaximumValue();
		
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>Moves to the previous value.</summary>
		private DateTime? GetMinimumValue() {
			DateTime? displayValue = this.DisplayValue;
			if (displayValue == null)
				return this.EffectiveValue;

			DateTime? minimumValue = this.Minimum;
			DateTime minimumValueVal = (minimumValue != null) ? minimumValue.Value : DateTime.MinValue;
			DateTime? maximumValue = this.Maximum;
			DateTime maximumValueVal = (maximumValue != null) ? maximumValue.Value : DateTime.MaxValue;

			if (this.Format == null) {
				// No explicit format, so step by a single tick
				DateTime newDateTime = this.CreateSafeDateTimeWithBaseTicks(displayValue.Value.Ticks - 1);
				if (newDateTime != displayValue.Value)
					return newDateTime;

				// The value was limited by the minimum, so wrap to the maximum if allowed
				if ((this.SpinBehavior != SpinBehavior.NoWrap) && (newDateTime == minimumValueVal))
					return this.CreateSafeDateTimeWithBaseTicks(maximumValueVal.Ticks);

				return displayValue;
			}

			long spinAmount = this._getSpinTickAmount();
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return this.Range(displayValue.Value.AddTicks(-spinAmount));

			long wrapTicks = 10000000L - spinAmount;
			long currentTicks = displayValue.Value.Ticks % 10000000L;
			if (currentTicks == 0) {
				if (this.SpinBehavior == SpinBehavior.NoWrap)
					return displayValue;
				return this.CreateSafeDateTimeWithBaseTicks(wrapTicks);
			}

			DateTime newValue = this.CreateSafeDateTimeWithBaseTicks(currentTicks - spinAmount);
			if (newValue != displayValue.Value)
				return newValue;

			if ((this.SpinBehavior != SpinBehavior.NoWrap) && (newValue == minimumValueVal))
				return this.CreateSafeDateTimeWithBaseTicks(wrapTicks);

			return displayValue;
		}

		private DateTime CreateSafeDateTimeWithBaseTicks(long ticks) {
			if (this.Format != null) {
				var localDateTime = this.EffectiveValue.Value;
				
				// Replace the fraction of a second (10000000 ticks per second) with the specified ticks
				return localDateTime.AddTicks(ticks - localDateTime.Ticks % 10000000);
			}
			
			return this.Range(new DateTime(ticks));
		}
	
		/// <summary>Moves to the next value.</summary>
		private DateTime? GetMaximumValue() {
			DateTime? displayValue = this.DisplayValue;
			if (displayValue == null)
				return this.EffectiveValue;

			DateTime? minimumValue = this.Minimum;
			DateTime minimumValueVal = (minimumValue != null) ? minimumValue.Value : DateTime.MinValue;
			DateTime? maximumValue = this.Maximum;
			DateTime maximumValueVal = (maximumValue != null) ? maximumValue.Value : DateTime.MaxValue;

			if (this.Format == null) {
				// No explicit format, so step by a single tick
				DateTime newDateTime = this.CreateSafeDateTimeWithBaseTicks(displayValue.Value.Ticks + 1);
				if (newDateTime != displayValue.Value)
					return newDateTime;

				// The value was limited by the maximum, so wrap to the minimum if allowed
				if ((this.SpinBehavior != SpinBehavior.NoWrap) && (newDateTime == maximumValueVal))
					return this.CreateSafeDateTimeWithBaseTicks(minimumValueVal.Ticks);

				return displayValue;
			}

			long spinAmount = this._getSpinTickAmount();
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return this.Range(displayValue.Value.AddTicks(spinAmount));

			long lastTicks = 10000000L - spinAmount;
			long currentTicks = displayValue.Value.Ticks % 10000000L;
			if (currentTicks == lastTicks) {
				if (this.SpinBehavior == SpinBehavior.NoWrap)
					return displayValue;
				return this.CreateSafeDateTimeWithBaseTicks(0);
			}

			DateTime newValue = this.CreateSafeDateTimeWithBaseTicks(currentTicks + spinAmount);
			if (newValue != displayValue.Value)
				return newValue;

			if ((this.SpinBehavior != SpinBehavior.NoWrap) && (newValue == maximumValueVal))
				return this.CreateSafeDateTimeWithBaseTicks(0);

			return displayValue;
		}
	
		/// <summary>Gets the amount of ticks to change by based on the segment.</summary>
		/// <returns>An <see cref="Int64" />.</returns>
		private long _getSpinTickAmount() {
			if (this.Format != null) {
				return 10000000L / (long)Math.Pow(10, this._currentTickDigitCount);
				
			}
			return 1L;
		}

		private static long _safeCalcTickPow(long baseVal, long exponent) {
			// Check bounds
			double maxResult = Math.Pow(baseVal, exponent);
			if ((maxResult >= long.MaxValue)) {
				return long.MaxValue;
			}
			long result = (long)maxResult;
			if (result < 0) {
				return long.MaxValue;
			}
			return result;
		}
		
		private void _updateMask() {
			var format = this.Format;
			if (format == null) {
				// Count the digits of the largest possible tick value
				DateTime maxDateTime = DateTime.MaxValue;
				long ticks = maxDateTime.Ticks;
				int digitCount = 0;
				while ((ticks >= DateTimeTicksPart._safeCalcTickPow(10, (digitCount + 1)))) {
					digitCount++;
				}
				this._currentTickDigitCount = digitCount;
			} else if ((format == "t") || (format == "T")) {
				this._currentTickDigitCount = 1;
			} else if ((format == "tt") || (format == "TT")) {
				this._currentTickDigitCount = 2;
			} else if ((format == "ttt") || (format == "TTT")) {
				this._currentTickDigitCount = 3;
			} else if ((format == "tttt") || (format == "TTTT")) {
				this._currentTickDigitCount = 4;
			} else if ((format == "ttttt") || (format == "TTTTT")) {
				this._currentTickDigitCount = 5;
			} else if ((format == "tttttt") || (format == "TTTTTT")) {
				this._currentTickDigitCount = 6;
			} else if ((format == "ttttttt") || (format == "TTTTTTT")) {
				this._currentTickDigitCount = 7;
			} else {
				this._currentTickDigitCount = 0;
			}
		
			this.Mask = string.Format(CultureInfo.InvariantCulture, "t{0}", this._currentTickDigitCount);
			this.BeginStringValueUpdate();
			try {
				this.StringValue = this.GetString(this.DisplayValue);			
			} finally {
				this.EndStringValueUpdate();
			}
		}

		/// <summary>Coerces the specified format to one supported by this part.</summary>
		/// <param name="value">The format to coerce.</param>
		/// <returns>The coerced format.</returns>
		protected override string CoerceFormat(string value) {
			if (value == null)
				return null;

			// A date/time format names the fraction of a second with 'f'/'F' digits; this part keeps them as 't'/'T'
			value = value.Replace('f', 't').Replace('F', 'T');
			switch (value) {
				case "t":
				case "T":
				case "tt":
				case "TT":
				case "ttt":
				case "TTT":
				case "tttt":
				case "TTTT":
				case "ttttt":
				case "TTTTT":
				case "tttttt":
				case "TTTTTT":
				case "ttttttt":
				case "TTTTTTT":
					return value;
				default:
					return "ttttttt";
			}
		}

		/// <summary>Called when the value of the <see cref="P:QuaneniaSoftware.Windows.Controls.Editors.Parts.DateTimeTicksPart.Format" /> property changes.</summary>
		/// <param name="oldValue">The old value of the property.</param>
		/// <param name="newValue">The new value of the property.</param>
		protected override void OnFormatChanged(string oldValue, string newValue) {
			base.OnFormatChanged(oldValue, newValue);
		
			this._updateMask();
		}
	
		/// <summary>Gets the string representation of the specified <see cref="T:System.DateTime" />.</summary>
		/// <param name="value">The value.</param>
		/// <returns>A <see cref="T:System.String" />.</returns>
		protected sealed override string GetString(DateTime? value) {
			string formatStr;
			if (value != null) {
				var formatCopy = this.Format;
				if (formatCopy == null) {
					// Without an explicit format, show the ticks as a value
					DateTime val = value.Value;
					return val.Ticks.ToString(CultureInfo.CurrentCulture);
					
				} else {
					// The format's 't'/'T' digits stand for the fraction of a second ('f'/'F'); one letter alone needs '%' to be read as a custom format
					DateTime val = value.Value;
					string fractionFormat = formatCopy.Replace('t', 'f').Replace('T', 'F');
					formatStr = val.ToString((fractionFormat.Length == 1) ? "%" + fractionFormat : fractionFormat, CultureInfo.CurrentCulture);
					
				}
				if (string.IsNullOrEmpty(formatStr)) {
					return "0";
				}
				return formatStr;
			}
			
			// Empty
			return null;
			
		}
	
		/// <summary>Returns the effective value of the the specified string value.</summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">When this method returns, contains the effective value of the string value if it's valid; otherwise, <c>null</c>.</param>
		/// <returns>
		///   <c>true</c> if the value is valid and the <paramref name="value" /> parameter contains the effective value of the string value; otherwise, <c>false</c>.</returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			DateTime dateTime;
			long ticksOut = 0;
			string[] dateTimeFormats = { CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern, CultureInfo.CurrentCulture.DateTimeFormat.RFC1123Pattern, CultureInfo.CurrentCulture.DateTimeFormat.SortableDateTimePattern, CultureInfo.CurrentCulture.DateTimeFormat.UniversalSortableDateTimePattern, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + ' ' + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, "M/d/yyyy h:mm:ss tt"  };
			value = null;
			if (string.IsNullOrEmpty(stringValue)) {
				// Empty
				return this.IsNullAllowed;
				
			} else if (this.Format == null) {
				// Without an explicit format, parse the string as ticks
				if (long.TryParse(stringValue, out ticksOut)) {
					value = this.CreateSafeDateTimeWithBaseTicks(ticksOut);
					return true;
				}
				return false;
			} else if ((stringValue.Length <= 7) && long.TryParse(stringValue.PadRight(7, '0'), NumberStyles.None, CultureInfo.CurrentCulture, out ticksOut)) {
				// With a format, the digits are the fraction of a second as shown, so pad them to the seven digits of ticks
				value = this.CreateSafeDateTimeWithBaseTicks(ticksOut);
				return true;
			} else if (DateTime.TryParseExact(stringValue, dateTimeFormats, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out dateTime)) {
				// Get only the ticks amount in the value
				value = this.CreateSafeDateTimeWithBaseTicks(dateTime.Ticks % 10000000);
				return true;
			}
			
			// Invalid
			return false;
		}
	}
	
}
