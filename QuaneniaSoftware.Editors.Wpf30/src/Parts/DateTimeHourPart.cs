/*
 * Edits the hour of a DateTime as one part of a date-time editor, parsing typed hours and stepping
 * the hour by spinning. Typed text goes through TryParseText and GetClampedHourValue inside
 * TryGetEffectiveValue. Increment and Decrement use GetNextHour and GetPreviousHour, which follow
 * SpinBehavior and the 12- or 24-hour clock. Each new value is built from EffectiveValue by moving
 * only its hour and then passed through Range. CanIncrement and CanDecrement call the same step
 * methods and report whether a step would change the shown value.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {
    using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
    using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
    using QuaneniaSoftware.Windows.Data;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    /// <summary>Represents a part of a <see cref="DateTime" /> editor for the hour component.</summary>
    [DesignTimeVisible(false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class DateTimeHourPart : DateTimePartBase, ISpinnable {

        /// <summary>Initializes the <see cref="DateTimeHourPart" /> class.</summary>
        static DateTimeHourPart() {
            // Overriding the default style key lets a theme style keyed to this type apply instead
            // of the base part's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeHourPart), new FrameworkPropertyMetadata(typeof(DateTimeHourPart)));
        }

        /// <summary>Initializes a new instance of the <see cref="DateTimeHourPart" /> class.</summary>
        /// <remarks>The display mask defaults to <see cref="DateTimePartBase.HhMask" />.</remarks>
        public DateTimeHourPart()
            : base() {
            Mask = DateTimePartBase.HhMask;
        }

        #region ISpinnable Members

        /// <summary>Gets a value indicating whether the value can be decremented or wrapped.</summary>
        public bool CanDecrement {
            get {
                if (DisplayValue.HasValue) {
                    DateTime? prospectiveDateTime = GetPreviousHour();
                    // A null result counts as movable, so decrementing is disabled only when the
                    // step leaves the value unchanged, such as Stop at hour 0 or
                    // DateTime.MinValue.
                    return ((!prospectiveDateTime.HasValue) || (prospectiveDateTime.Value != DisplayValue.Value));
                }
                // With nothing displayed, spinning takes its value from EffectiveValue, so the
                // step is offered.
                return true;
            }
        }
        
        /// <summary>Gets a value indicating whether the value can be incremented or wrapped.</summary>
        public bool CanIncrement {
            get {
                if (DisplayValue.HasValue) {
                    DateTime? prospectiveDateTime = GetNextHour();
                    return ((!prospectiveDateTime.HasValue) || (prospectiveDateTime.Value != DisplayValue.Value));
                }
                return true;
            }
        }

        /// <summary>Decrements the value a step.</summary>
        public void Decrement() {
            // GetPreviousHour yields null only when both DisplayValue and EffectiveValue are null.
            DisplayValue = GetPreviousHour();
            CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
        }
        
        /// <summary>Increments the value a step.</summary>
        public void Increment() {
            DisplayValue = GetNextHour();
            CommitChangesToValue(PartValueCommitTriggers.SpinnerChange);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DateTime? GetPreviousHour() {
            var currentValue = DisplayValue;
            // An empty part takes the effective value instead of stepping.
            if (!currentValue.HasValue) return EffectiveValue;
            // DateTime.MinValue cannot go back an hour, and returning it unchanged makes
            // CanDecrement false.
            if (DateTime.MinValue == currentValue.Value) return DateTime.MinValue;
            // Wrap mode moves a full hour through the calendar, so 00:xx becomes 23:xx of the
            // previous day.
            if (SpinBehavior == SpinBehavior.Wrap) return Range(currentValue.Value.AddHours(-1));

            var hour = currentValue.Value.Hour;
            var wrapHour = 23;
            if (Is12HourClock) {
                // In 12-hour mode each half-day cycles on its own: 12 steps to 23 and 0 steps to
                // 11, keeping AM or PM.
                if ((hour == 0) || (hour == 12)) {
                    if (SpinBehavior == SpinBehavior.Stop) return currentValue;
                    return GetClampedHourValue(hour + 11, true);
                }
                // wrapHour is the top of the current half-day (11 for AM, 23 for PM), or 23 on the
                // 24-hour clock.
                if (hour < 12) wrapHour = 11;
            }
            else if (hour == 0) {
                if (SpinBehavior == SpinBehavior.Stop) return currentValue;
                return GetClampedHourValue(23, true);
            }

            var newDateTime = GetClampedHourValue(hour - 1, true);
            // An unchanged result means Range held the value at a limit.
            if (newDateTime != currentValue) return newDateTime;
            if (SpinBehavior == SpinBehavior.Stop) return currentValue;
            // At Minimum, behaviors other than Stop jump to the top of the half-day or day, and
            // otherwise the value stays.
            return (newDateTime == Minimum) ? GetClampedHourValue(wrapHour, true) : currentValue;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DateTime? GetNextHour() {
            var currentValue = DisplayValue;
            if (!currentValue.HasValue) return EffectiveValue;
            if (DateTime.MaxValue == currentValue.Value) return DateTime.MaxValue;
            // Wrap mode adds a real hour, so 23:xx becomes 00:xx of the next day.
            if (SpinBehavior == SpinBehavior.Wrap) return Range(currentValue.Value.AddHours(1));

            var hour = currentValue.Value.Hour;
            var wrapHour = 0;
            if (Is12HourClock) {
                // Mirrors the decrement: 11 steps to 0 and 23 steps to 12, staying within AM or
                // PM.
                if ((hour == 11) || (hour == 23)) {
                    if (SpinBehavior == SpinBehavior.Stop) return currentValue;
                    return GetClampedHourValue(hour - 11, true);
                }
                // wrapHour is the bottom of the current half-day (0 for AM, 12 for PM), or 0 on
                // the 24-hour clock.
                if (hour >= 12) wrapHour = 12;
            }
            else if (hour == 23) {
                if (SpinBehavior == SpinBehavior.Stop) return currentValue;
                return GetClampedHourValue(0, true);
            }

            var newDateTime = GetClampedHourValue(hour + 1, true);
            if (newDateTime != currentValue) return newDateTime;
            if (SpinBehavior == SpinBehavior.Stop) return currentValue;
            // At Maximum, behaviors other than Stop restart at the bottom of the half-day or day.
            return (newDateTime == Maximum) ? GetClampedHourValue(wrapHour, true) : currentValue;
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Replaces the hour of EffectiveValue, which must have a value, and keeps its date,
        /// minutes and seconds. When isAdditive is false on a 12-hour clock, hour is a clock
        /// reading from 1 to 12 placed in the current AM or PM half. With a current hour of 15, 3
        /// gives 15 and 12 gives 12. With a current hour of 9, 12 gives 0.
        /// </summary>
        private DateTime GetClampedHourValue(int hour, bool isAdditive) {
            var dateValue = EffectiveValue.Value;
            hour = MathHelper.Range(hour, 0, 23);
            
            if (!isAdditive) {
                if (Is12HourClock) {
                    hour = MathHelper.Range(hour, 1, 12);
                    if (dateValue.Hour < 12) {
                        if (hour == 12) {
                            hour = 0;
                        }
                    }
                    else if (hour != 12) {
                        hour += 12;
                    }
                }
            }

            // Adding the hour difference to the existing value keeps its other components and its
            // Kind.
            return Range(dateValue.AddHours(hour - dateValue.Hour));
        }

        private bool Is12HourClock {
            get { return (DateTimePart.Format12Hour == Format) || (DateTimePart.Format12Hour == Format); }
        }

        private bool TryParseText(string text, out Int32 result) {
            if (!Is12HourClock) {
                // 24-hour text must be an integer from 0 to 23.
                if (!Int32.TryParse(text, out result)) return false;
                if (result < 0) return false;
                return (result <= 23);
            }
            else {
                // 12-hour text must be an integer from 1 to 12, so 0 and 13 are rejected.
                if (!Int32.TryParse(text, out result)) return false;
                if (result < 1) return false;
                return (result <= 12);
            }
        }
        #endregion

        #region Overridden Methods

        /// <summary>Coerces the format specifier into a valid and normalized form.</summary>
        /// <param name="value">The format specifier.</param>
        /// <returns>The coerced value.</returns>
        protected override string CoerceFormat(string value) {
            // Only an exact HMask keeps the single-letter form. Null, anything starting with
            // HhMask, any longer string starting with HMask and anything else become HhMask.
            if (null == value) return DateTimePartBase.HhMask;
            if (value.StartsWith(DateTimePartBase.HhMask, StringComparison.Ordinal)) return DateTimePartBase.HhMask;
            if ((DateTimePartBase.HMask == value) || (DateTimePartBase.HMask == value)) return DateTimePartBase.HMask;
            if (value.StartsWith(DateTimePartBase.HMask, StringComparison.Ordinal)) return DateTimePartBase.HhMask;
            return DateTimePartBase.HhMask;
        }

        /// <summary>Validates text to be inserted into this editor.</summary>
        /// <param name="text">The text being validated.</param>
        /// <returns>
        /// A value indicating whether the text is valid.
        /// </returns>
        protected override bool IsValidText(string text) {
            // Empty text and the bare HMask string are accepted before any number is parsed.
            if (String.IsNullOrEmpty(text)) return true;
            if (DateTimePartBase.HMask == text) return true;
            // On a 12-hour clock the HhMask string is rejected, and any other text must pass
            // TryParseText.
            if ((DateTimePartBase.HhMask == text) && (Is12HourClock)) return false;

            Int32 intValue;
            return TryParseText(text, out intValue);
        }
        
        /// <summary>Attempts to convert the <see cref="String" /> to a <see cref="DateTime" /> value.</summary>
        /// <returns>
        /// A value indicating whether the conversion succeeded.
        /// </returns>
        protected override bool TryGetEffectiveValue(string stringValue, out DateTime? value) {
            value = null;
            if (!string.IsNullOrEmpty(stringValue)) {
                int intValue;
                if (TryParseText(stringValue, out intValue)) {
                    // A 24-hour number is an absolute hour, while a 12-hour number is placed in
                    // the AM or PM half of the current effective value.
                    value = GetClampedHourValue(intValue, !Is12HourClock);
                    return true;
                }
                return false;
            }
            // Empty text converts to null and succeeds only when IsNullAllowed is true.
            return IsNullAllowed;
        }
        #endregion
    }
}
