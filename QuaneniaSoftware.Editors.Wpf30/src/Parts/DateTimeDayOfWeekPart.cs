namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Data;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Windows;

	/// <summary>
	/// Represents a part of a <see cref="DateTimeTextBox"/> control used to edit the day of the week in a <see cref="DateTime"/> value.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class DateTimeDayOfWeekPart : DateTimePartBase, QuaneniaSoftware.Windows.Controls.Editors.Primitives.ISpinnable {

		#region Static Fields

		private static readonly string[] cachedAbbreviatedDayNameArray;
		private static readonly string[] cachedDayNameArray;

		#endregion

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="DateTimeDayOfWeekPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DateTimeDayOfWeekPart() {
			// Override default metadata
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeDayOfWeekPart), new FrameworkPropertyMetadata(typeof(DateTimeDayOfWeekPart)));

			// Cache the day name arrays
			var list = new List<string>();
			list.AddRange(CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames);
			for (var index = list.Count - 1; index >= 0; index--)
				if (string.IsNullOrEmpty(list[index]))
					list.RemoveAt(index);
			cachedAbbreviatedDayNameArray = list.ToArray();
			list.Clear();
			list.AddRange(CultureInfo.CurrentCulture.DateTimeFormat.DayNames);
			for (var index = list.Count - 1; index >= 0; index--)
				if (string.IsNullOrEmpty(list[index]))
					list.RemoveAt(index);
			cachedDayNameArray = list.ToArray();
		}

		#endregion

		#region Constructors

		#endregion

		#region ISpinnable Members

		/// <summary>
		/// Gets whether the value can decrement.
		/// </summary>
		/// <value><c>true</c> if the <see cref="DateTime"/> value can decrement; otherwise, <c>false</c>.</value>
		public bool CanDecrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;
				var value = this.GetNextSpinValueDown();
				return (!value.HasValue) || (value.Value != DisplayValue.Value);
			}
		}

		/// <summary>
		/// Gets whether the value can increment.
		/// </summary>
		/// <value><c>true</c> if the <see cref="DateTime"/> value can increment; otherwise, <c>false</c>.</value>
		public bool CanIncrement {
			get {
				if (!this.DisplayValue.HasValue)
					return true;
				var value = this.GetNextSpinValueUp();
				return (!value.HasValue) || (value.Value != DisplayValue.Value);
			}
		}

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			this.DisplayValue = this.GetNextSpinValueDown();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			this.DisplayValue = this.GetNextSpinValueUp();
			this.CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the next spin value to decrement to.
		/// </summary>
		private DateTime? GetNextSpinValueDown() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			// Stop at the lowest possible value
			if (this.DisplayValue.Value == DateTime.MinValue)
				return new DateTime?(DateTime.MinValue);

			// Wrap behavior moves to the previous day
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new DateTime?(this.Range(this.DisplayValue.Value.AddDays(-1)));

			DateTime value = this.DisplayValue.Value;
			if (value.DayOfWeek == CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) {
				if (this.SpinBehavior == SpinBehavior.Default)
					return this.DisplayValue;
				return new DateTime?(this.GetNextDayOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 6));
			}

			DateTime previousValue = this.GetNextDayOfWeek(value.DayOfWeek - 1);
			if (previousValue != this.DisplayValue)
				return new DateTime?(previousValue);

			if ((this.SpinBehavior != SpinBehavior.Default) && (this.Minimum.HasValue) && (previousValue == this.Minimum.Value))
				return new DateTime?(this.GetNextDayOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 6));

			return this.DisplayValue;
		}

		/// <summary>
		/// Gets the next spin value to increment to.
		/// </summary>
		private DateTime? GetNextSpinValueUp() {
			if (!this.DisplayValue.HasValue)
				return this.EffectiveValue;

			// Stop at the highest possible value
			if (this.DisplayValue.Value == DateTime.MaxValue)
				return new DateTime?(DateTime.MaxValue);

			// Wrap behavior moves to the next day
			if (this.SpinBehavior == SpinBehavior.Wrap)
				return new DateTime?(this.Range(this.DisplayValue.Value.AddDays(1)));

			DateTime value = this.DisplayValue.Value;
			if ((int)(value.DayOfWeek + 1) % 7 == (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) {
				if (this.SpinBehavior == SpinBehavior.Default)
					return this.DisplayValue;
				return new DateTime?(this.GetNextDayOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
			}

			DateTime nextValue = this.GetNextDayOfWeek(value.DayOfWeek + 1);
			if (nextValue != this.DisplayValue)
				return new DateTime?(nextValue);

			if ((this.SpinBehavior != SpinBehavior.Default) && (this.Maximum.HasValue) && (nextValue == this.Maximum.Value))
				return new DateTime?(this.GetNextDayOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));

			return this.DisplayValue;
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a list of abbreviated day names.
		/// </summary>
		public static IEnumerable<string> AbbreviatedDayNames {
			get { return cachedAbbreviatedDayNameArray; }
		}

		#endregion

		#region CoerceFormat

		/// <summary>
		/// Coerces the <see cref="DateTimePartBase.Format"/> value.
		/// </summary>
		/// <param name="value">The value to coerce.</param>
		/// <returns>The coerced value.</returns>
		protected override string CoerceFormat(string value) {
			if ((value != null) && (value.StartsWith("dddd", StringComparison.Ordinal)))
				return "dddd";
			return "ddd";
		}

		#endregion

		#region DayNames

		/// <summary>
		/// Gets a list of day names.
		/// </summary>
		public static IEnumerable<string> DayNames {
			get { return cachedDayNameArray; }
		}

		#endregion

		#region TryGetEffectiveValue

		/// <summary>
		/// Tries to get a non-string effective value given the specified string value.
		/// </summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">The non-string value.</param>
		/// <returns>
		/// <c>true</c> if the conversion was successful; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			value = null;
			if (!string.IsNullOrEmpty(stringValue)) {
				if (cachedAbbreviatedDayNameArray != null) {
					for (int index = 0; index < cachedAbbreviatedDayNameArray.Length; index++) {
						if (cachedAbbreviatedDayNameArray[index].Equals(stringValue, StringComparison.CurrentCultureIgnoreCase)) {
							value = this.GetNextDayOfWeek((DayOfWeek)index);
							return true;
						}
					}
				}
				if (cachedDayNameArray != null) {
					for (int index = 0; index < cachedDayNameArray.Length; index++) {
						if (cachedDayNameArray[index].Equals(stringValue, StringComparison.CurrentCultureIgnoreCase)) {
							value = this.GetNextDayOfWeek((DayOfWeek)index);
							return true;
						}
					}
				}
				return false;
			}
			else
				return this.IsNullAllowed;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the next day of the week.
		/// </summary>
		/// <param name="dayOfWeek">The day of week.</param>
		private DateTime GetNextDayOfWeek(DayOfWeek dayOfWeek) {
			// Add a week if the day of week comes earlier in the week then the first day of week
			if (dayOfWeek < CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
				dayOfWeek += 7;

			// Calculate the difference in days
			DateTime value = this.EffectiveValue.Value;
			var valueDayOfWeek = value.DayOfWeek;

			// Add a week if our original of week comes earlier in the week then the first day of week
			if (valueDayOfWeek < CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
				valueDayOfWeek += 7;

			int difference = dayOfWeek - valueDayOfWeek;

			// Range it and return
			return this.Range(value.AddDays(MathHelper.Range(difference, -6, 6)));
		}
		#endregion
	}
}
