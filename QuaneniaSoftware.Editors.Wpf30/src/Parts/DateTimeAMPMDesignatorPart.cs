using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts{
	/// <summary>
	/// Represents a masked editor part that accepts date and time values.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "AMPM")]
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public partial class DateTimeAMPMDesignatorPart : DateTimePartBase, ISpinnable {

		// Fields
		private static readonly string[] abbreviatedDesignators;
		private static readonly string[] designators;

		/// <summary>
		/// Initalizes static members of the <see cref="DateTimeAMPMDesignatorPart"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static DateTimeAMPMDesignatorPart() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeAMPMDesignatorPart), new FrameworkPropertyMetadata(typeof(DateTimeAMPMDesignatorPart)));

			string amDesignator = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
			string pmDesignator = CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
			if ((string.IsNullOrEmpty(amDesignator)) && (string.IsNullOrEmpty(pmDesignator)))
				return;
			if (string.IsNullOrEmpty(amDesignator)) {
				abbreviatedDesignators = new string[] { pmDesignator[0].ToString() };
				designators = new string[] { pmDesignator };
				return;
			}
			if (string.IsNullOrEmpty(pmDesignator)) {
				abbreviatedDesignators = new string[] { amDesignator[0].ToString() };
				designators = new string[] { amDesignator };
				return;
			}
			abbreviatedDesignators = new string[] { amDesignator[0].ToString(), pmDesignator[0].ToString() };
			designators = new string[] { amDesignator, pmDesignator };
		}

		static bool CheckAM(string amPmString) {
			string amDesignator = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
			if (string.IsNullOrEmpty(amDesignator)) return false;
			if (amDesignator.Equals(amPmString, StringComparison.CurrentCultureIgnoreCase)) return true;
			amDesignator = amDesignator[0].ToString();
			if (amDesignator.Equals(amPmString, StringComparison.CurrentCultureIgnoreCase)) return true;
			return false;
		}

		static bool CheckPM(string amPmString) {
			string pmDesignator = CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
			if (string.IsNullOrEmpty(pmDesignator)) return false;
			if (pmDesignator.Equals(amPmString, StringComparison.CurrentCultureIgnoreCase)) return true;
			pmDesignator = pmDesignator[0].ToString();
			if (pmDesignator.Equals(amPmString, StringComparison.CurrentCultureIgnoreCase)) return true;
			return false;
		}

		/// <summary>
		/// Gets the abbreviated designators.
		/// </summary>
		/// <value>The abbreviated designators.</value>
		public static IEnumerable<string> AbbreviatedDesignators {
			get { return abbreviatedDesignators; }
		}

		/// <summary>
		/// Gets whether the part can be decremented.
		/// </summary>
		/// <value></value>
		public bool CanDecrement {
			get {
				if (this.SpinBehavior != PartSpinBehavior.Stop) return true;
				return !CheckAM(this.StringValue);
			}
		}

		/// <summary>
		/// Gets whether the part can be incremented.
		/// </summary>
		/// <value></value>
		public bool CanIncrement {
			get {
				if (this.SpinBehavior != PartSpinBehavior.Stop) return true;
				return !CheckPM(this.StringValue);
			}
		}

		/// <summary>
		/// Returns a coerced format string.
		/// </summary>
		/// <param name="value">The string value.</param>
		/// <returns>The coerced value.</returns>
		protected override string CoerceFormat(string value) {
			if ((value == null) || ((value != AbbreviatedSingleChar) && (value != SingleChar)))
				return SingleChar;
			return value;
		}

		/// <summary>
		/// Decrements the part.
		/// </summary>
		public void Decrement() {
			if (CheckAM(this.StringValue)) {
				if ((this.SpinBehavior != PartSpinBehavior.Stop) && (!CheckPM(this.StringValue)))
					this.StringValue = CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
			}
			else this.StringValue = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Gets the designators.
		/// </summary>
		/// <value>The designators.</value>
		public static IEnumerable<string> Designators {
			get { return designators; }
		}

		/// <summary>
		/// Increments the part.
		/// </summary>
		public void Increment() {
			if (CheckPM(this.StringValue)) {
				if ((this.SpinBehavior != PartSpinBehavior.Stop) && (!CheckAM(this.StringValue)))
					this.StringValue = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
			}
			else this.StringValue = CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
			CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Attempts to return the string as a type-specific value.
		/// </summary>
		/// <param name="stringValue">The string value.</param>
		/// <param name="value">When this method returns, contains the type-specific value, if the conversion succeeded.</param>
		/// <returns>
		/// <c>true</c> if the string value can be converted; otherwise <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
			value = null;
			if (string.IsNullOrEmpty(stringValue)) return IsNullAllowed;
			if (CheckAM(stringValue)) {
				DateTime? dateTime = this.EffectiveValue;
				if ((dateTime.HasValue) && (dateTime.Value.Hour >= 12))
					dateTime = dateTime.Value.AddHours(-12);
				value = dateTime;
				return true;
			}
			if (CheckPM(stringValue)) {
				DateTime? dateTime = this.EffectiveValue;
				if ((dateTime.HasValue) && (dateTime.Value.Hour < 12))
					dateTime = dateTime.Value.AddHours(12);
				value = dateTime;
				return true;
			}
			return false;
		}

	}
}
