// Stand-in for the DevComponents library DevComponents.WpfEditors (not served by any registry), written from
// the callers in this suite: a date and time input box.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Shows <see cref="Value"/> in <see cref="CustomFormat"/> (the general date and time pattern when empty)
    /// and reads a typed value back when the box loses the focus; a change of Value raises
    /// <see cref="ValueChangedEvent"/>.
    /// </summary>
    public class DateTimeInput : TextBox
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimeInput));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeInput), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public static readonly DependencyProperty CustomFormatProperty = DependencyProperty.Register("CustomFormat", typeof(string), typeof(DateTimeInput), new PropertyMetadata(null, (d, e) => ((DateTimeInput)d).ShowValue()));
        public static readonly DependencyProperty ShowDropDownProperty = DependencyProperty.Register("ShowDropDown", typeof(bool), typeof(DateTimeInput), new PropertyMetadata(true));
        public static readonly DependencyProperty ClearButtonVisibilityProperty = DependencyProperty.Register("ClearButtonVisibility", typeof(Visibility), typeof(DateTimeInput), new PropertyMetadata(Visibility.Visible));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string CustomFormat
        {
            get { return (string)GetValue(CustomFormatProperty); }
            set { SetValue(CustomFormatProperty, value); }
        }

        /// <summary>Whether the calendar drop-down is offered.</summary>
        public bool ShowDropDown
        {
            get { return (bool)GetValue(ShowDropDownProperty); }
            set { SetValue(ShowDropDownProperty, value); }
        }

        public Visibility ClearButtonVisibility
        {
            get { return (Visibility)GetValue(ClearButtonVisibilityProperty); }
            set { SetValue(ClearButtonVisibilityProperty, value); }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime typed;
            var format = string.IsNullOrEmpty(CustomFormat) ? "G" : CustomFormat;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (DateTime.TryParseExact(Text, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out typed))
                Value = typed;
            ShowValue();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (DateTimeInput)d;
            input.ShowValue();
            input.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, input));
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString(string.IsNullOrEmpty(CustomFormat) ? "G" : CustomFormat, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
