using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

    /// <summary>
    /// Represents a default time editor provided by the Shared add-on assembly. Inherits from <see cref="UserControl"/>.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class TimeEditor : UserControl {

        private static readonly DependencyPropertyKey IsSecondHandVisiblePropertyKey = DependencyProperty.RegisterReadOnly("IsSecondHandVisible", typeof(bool), typeof(TimeEditor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="AnalogClockStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnalogClockStyleProperty = DateTimeEditBox.AnalogClockStyleProperty.AddOwner(typeof(TimeEditor));

        /// <summary>
        /// Identifies the <see cref="EditableParts"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditablePartsProperty = DateTimeEditBox.EditablePartsProperty.AddOwner(typeof(TimeEditor));

        /// <summary>
        /// Identifies the <see cref="IsCloseButtonVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(TimeEditor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the IsSecondHandVisible dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId="SecondHand")]
        public static readonly DependencyProperty IsSecondHandVisibleProperty = IsSecondHandVisiblePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = RangeTypeSpecificEditBoxBase<DateTime?>.MaximumProperty.AddOwner(typeof(TimeEditor));

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = RangeTypeSpecificEditBoxBase<DateTime?>.MinimumProperty.AddOwner(typeof(TimeEditor));

        /// <summary>
        /// Identifies the <see cref="TimeFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register(
            "TimeFormat",
            typeof(string),
            typeof(TimeEditor),
            new FrameworkPropertyMetadata(
                "h:mm tt",
                OnFormatChanged,
                OnCoerceTimeFormat));

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = TypeSpecificEditBoxBase<DateTime?>.ValueProperty.AddOwner(
            typeof(TimeEditor),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEditor"/> class.
        /// </summary>
        public TimeEditor() {

            // Required to initialize variables
            InitializeComponent();

            // Coerce the time format
            this.CoerceValue(TimeFormatProperty);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when the value of the <see cref="TimeFormat"/> property needs to be coerced.
        /// </summary>
        /// <param name="d">A <see cref="DependencyObject"/>.</param>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The coerced value.</returns>
        private static object OnCoerceTimeFormat(DependencyObject d, object value) {
            if (d is TimeEditor) {
                return DateTimeHelper.GetFullTimeFormat(value as string);
            }
            return value;
        }

        /// <summary>
        /// Called when the value of the <see cref="TimeFormat"/> property changes.
        /// </summary>
        /// <param name="d">A <see cref="DependencyObject"/>.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/>.</param>
        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

            // Check for second hand inclusion
            TimeEditor timeEditor = d as TimeEditor;
            if (timeEditor != null) {
                string format = timeEditor.TimeFormat;
                timeEditor.IsSecondHandVisible = ((format != null) && (format.IndexOf("s", StringComparison.OrdinalIgnoreCase) != -1));
            }
        }

        #endregion

        #region Public Properies

        /// <summary>
        /// Gets or sets the analog clock style.
        /// </summary>
        /// <value>The analog clock style. </value>
        public Style AnalogClockStyle {
            get {
                return (Style)GetValue(AnalogClockStyleProperty);
            }
            set {
                SetValue(AnalogClockStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the editable date/time parts.
        /// </summary>
        /// <value>A <see cref="DateTimeEditableParts"/> where each bit defines an editable part of the edit box.</value>
        public DateTimeEditableParts EditableParts {
            get {
                return (DateTimeEditableParts)GetValue(EditablePartsProperty);
            }
            set {
                SetValue(EditablePartsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the close button is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the close button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsCloseButtonVisible {
            get {
                return (bool)GetValue(IsCloseButtonVisibleProperty);
            }
            set {
                SetValue(IsCloseButtonVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the second hand is visible in the time editor's internal analog clock.
        /// </summary>
        /// <value>
        /// <c>true</c> if the second hand in the time editor's internal analog clock is visible; otherwise, <c>false</c>.
        /// </value>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SecondHand")]
        public bool IsSecondHandVisible {
            get {
                return (bool)GetValue(IsSecondHandVisibleProperty);
            }
            private set {
                SetValue(IsSecondHandVisiblePropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public DateTime? Maximum {
            get {
                return (DateTime?)GetValue(MaximumProperty);
            }
            set {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public DateTime? Minimum {
            get {
                return (DateTime?)GetValue(MinimumProperty);
            }
            set {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        /// <value>
        /// The time format.
        /// </value>
        public string TimeFormat {
            get {
                return (string)GetValue(TimeFormatProperty);
            }
            set {
                SetValue(TimeFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public DateTime? Value {
            get {
                return (DateTime?)GetValue(ValueProperty);
            }
            set {
                SetValue(ValueProperty, value);
            }
        }

        #endregion
    }
}
