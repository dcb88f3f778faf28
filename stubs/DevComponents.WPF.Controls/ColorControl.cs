// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: a colour editor control.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Edits one <see cref="Color"/>; it starts as transparent white (alpha 0) and raises the bubbling
    /// <see cref="ColorChangedEvent"/> with the old and the new colour whenever the colour changes.
    /// </summary>
    public class ColorControl : Control
    {
        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorControl));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorControl),
            new FrameworkPropertyMetadata(Color.FromArgb(0, 255, 255, 255), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorControl)d).RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, ColorChangedEvent))));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
