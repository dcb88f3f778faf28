// Stand-in for the DevComponents library DevComponents.WpfEditors (not served by any registry), written from
// the callers in this suite: the numeric part boxes of a date and time editor.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// A box holding one whole number between a minimum and a maximum, or none. Typed text is read back when
    /// the box loses the focus; a change of <see cref="Value"/> raises <see cref="ValueChangedEvent"/>.
    /// </summary>
    public abstract class NumericInput : TextBox
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericInput));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(NumericInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private readonly int _minimum;
        private readonly int _maximum;
        private readonly string _format;

        protected NumericInput(int minimum, int maximum, string format)
        {
            _minimum = minimum;
            _maximum = maximum;
            _format = format;
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            int typed;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out typed))
                Value = typed;
            ShowValue();
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var input = (NumericInput)d;
            var number = (int?)value;
            return number.HasValue ? Math.Max(input._minimum, Math.Min(input._maximum, number.Value)) : number;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (NumericInput)d;
            input.ShowValue();
            input.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, input));
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString(_format, CultureInfo.CurrentCulture) : string.Empty;
        }
    }

    public class NumericYearInput : NumericInput
    {
        public NumericYearInput() : base(1, 9999, "0000") { }
    }

    public class NumericMonthInput : NumericInput
    {
        public NumericMonthInput() : base(1, 12, "00") { }
    }

    public class NumericDayInput : NumericInput
    {
        public NumericDayInput() : base(1, 31, "00") { }
    }

    public class NumericHourInput : NumericInput
    {
        public NumericHourInput() : base(0, 23, "00") { }
    }

    public class NumericMinuteInput : NumericInput
    {
        public NumericMinuteInput() : base(0, 59, "00") { }
    }

    public class NumericSecondInput : NumericInput
    {
        public NumericSecondInput() : base(0, 59, "00") { }
    }
}
