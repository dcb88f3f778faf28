// Stand-in for the DevComponents library DevComponents.WpfEditors (not served by any registry), written from
// the callers in this suite: a pair of up and down buttons.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors
{
    /// <summary>Two stacked repeat buttons; pressing them raises <see cref="UpButtonClickEvent"/> or <see cref="DownButtonClickEvent"/>.</summary>
    public class UpDownButton : StackPanel
    {
        public static readonly RoutedEvent UpButtonClickEvent = EventManager.RegisterRoutedEvent("UpButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpDownButton));
        public static readonly RoutedEvent DownButtonClickEvent = EventManager.RegisterRoutedEvent("DownButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpDownButton));

        public UpDownButton()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 6 };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6 };
            up.Click += (s, e) => RaiseEvent(new RoutedEventArgs(UpButtonClickEvent, this));
            down.Click += (s, e) => RaiseEvent(new RoutedEventArgs(DownButtonClickEvent, this));
            Children.Add(up);
            Children.Add(down);
        }

        public event RoutedEventHandler UpButtonClick
        {
            add { AddHandler(UpButtonClickEvent, value); }
            remove { RemoveHandler(UpButtonClickEvent, value); }
        }

        public event RoutedEventHandler DownButtonClick
        {
            add { AddHandler(DownButtonClickEvent, value); }
            remove { RemoveHandler(DownButtonClickEvent, value); }
        }
    }
}
