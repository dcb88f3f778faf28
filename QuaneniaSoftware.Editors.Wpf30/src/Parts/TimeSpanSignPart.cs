using System;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
	// Class
	/// <summary>
	/// Represents a part of an <see cref="Editor"/> that is capable of showing and editing the sign of a <see cref="TimeSpan"/> value.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "AMPM")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class TimeSpanSignPart : QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives.TimeSpanPartBase, QuaneniaSoftware.Windows.Controls.Editors.Primitives.ISpinnable {

		// Fields
		private static readonly string[] signs;

		// Static constructor
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static TimeSpanSignPart() {
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanSignPart), new System.Windows.FrameworkPropertyMetadata(typeof(TimeSpanSignPart)));

			string positiveSign = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
			string negativeSign = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;

			if (!string.IsNullOrEmpty(positiveSign))
				if (!string.IsNullOrEmpty(negativeSign))
					signs = new string[] { positiveSign, negativeSign };
				else
					signs = new string[] { positiveSign };
			else
				if (!string.IsNullOrEmpty(negativeSign))
					signs = new string[] { negativeSign };
		}

		// Properties

		/// <summary>
		/// Gets a value indicating whether the value can be decremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value can be decremented; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This property is independent of the <see cref="SpinBehavior"/>.  It simply returns a value indicating whether
		/// the value can be modified at any given time.
		/// </remarks>
		public bool CanDecrement {
			get {
				if (this.SpinBehavior != QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
					return true;
				return !IsPositiveSign(this.StringValue);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the value can be incremented.
		/// </summary>
		/// <value>
		/// <c>true</c> if the value can be incremented; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This property is independent of the <see cref="SpinBehavior"/>.  It simply returns a value indicating whether
		/// the value can be modified at any given time.
		/// </remarks>
		public bool CanIncrement {
			get {
				if (this.SpinBehavior == QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop)
					return !IsNegativeSign(this.StringValue);
				return true;
			}
		}

		// Methods

		/// <summary>
		/// Decrements the value.
		/// </summary>
		public void Decrement() {
			if (!IsPositiveSign(this.StringValue))
				this.StringValue = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
			else
				if ((this.SpinBehavior != QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop) && (!IsNegativeSign(this.StringValue)))
					this.StringValue = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
			this.CommitChangesToValue(QuaneniaSoftware.Windows.Controls.Editors.PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Increments the value.
		/// </summary>
		public void Increment() {
			if (!IsNegativeSign(this.StringValue))
				this.StringValue = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
			else
				if ((this.SpinBehavior != QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior.Stop) && (!IsPositiveSign(this.StringValue)))
					this.StringValue = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
			this.CommitChangesToValue(QuaneniaSoftware.Windows.Controls.Editors.PartValueCommitTriggers.SpinnerChange);
		}

		/// <summary>
		/// Returns a value indicating whether the specified string is the negative sign.
		/// </summary>
		/// <param name="sign">The sign to validate.</param>
		/// <returns>
		/// <c>true</c> if the string is the negative sign; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsNegativeSign(string sign) {
			string negativeSign = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
			if (!string.IsNullOrEmpty(negativeSign))
				if (negativeSign.Equals(sign, StringComparison.CurrentCultureIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// Returns a value indicating whether the specified string is the positive sign.
		/// </summary>
		/// <param name="sign">The sign to validate.</param>
		/// <returns>
		/// <c>true</c> if the string is the positive sign; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsPositiveSign(string sign) {
			string positiveSign = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
			if (!string.IsNullOrEmpty(positiveSign))
				if (positiveSign.Equals(sign, StringComparison.CurrentCultureIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// Returns the <see cref="String"/> value of the specified value using the specified format provider.
		/// </summary>
		/// <param name="value">The value to convert to a <see cref="String"/>.</param>
		/// <returns>
		/// A <see cref="String"/> value of the specified value using the specified format provider.
		/// </returns>
		protected sealed override string GetString(TimeSpan? value) {
			if (!value.HasValue)
				return null;

			TimeSpan timeSpan = value.Value;
			if (timeSpan.TotalMilliseconds < 0)
				return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
			
			return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
		}
		
		// Static properties

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}"/> instance containing the signs.
		/// </summary>
		/// <value>
		/// An <see cref="IEnumerable{T}"/> instance containing the signs.
		/// </value>
		public static System.Collections.Generic.IEnumerable<string> Signs {
			get { return signs; }
		}

		/// <summary>
		/// Returns a value indicating whether a string can be successfully parsed to return the underlying value.
		/// </summary>
		/// <param name="stringValue">The string value to parse.</param>
		/// <param name="value">The parsed value.</param>
		/// <returns>
		/// <c>true</c> if the string could be parsed; otherwise, <c>false</c>.
		/// </returns>
		protected override bool TryGetEffectiveValue(string stringValue, out TimeSpan? value) {
			value = null;
			if (string.IsNullOrEmpty(stringValue))
				return this.IsNullAllowed;

			if (IsPositiveSign(stringValue)) {
				TimeSpan? oldValue = this.EffectiveValue;
				if ((oldValue.HasValue) && (oldValue.Value.TotalMilliseconds < 0))
					oldValue = oldValue.Value.Negate();
				value = oldValue;
			}
			else if (IsNegativeSign(stringValue)) {
				TimeSpan? oldValue = this.EffectiveValue;
				if ((oldValue.HasValue) && (oldValue.Value.TotalMilliseconds > 0))
					oldValue = oldValue.Value.Negate();
				value = oldValue;
			}
			else
				return false;

			return true;
		}
	}
}
