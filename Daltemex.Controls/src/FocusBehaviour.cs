/*
 * Attached bool property that calls Focus on a UIElement when the value becomes true, so focus can
 * be set from XAML bindings.
 */
using System.Windows;

namespace Daltemex.Controls
{
    public static class FocusBehaviour
    {
        public static bool GetForceFocus(DependencyObject d)
        {
            return (bool)d.GetValue(ForceFocusProperty);
        }

        public static void SetForceFocus(DependencyObject d, bool val)
        {
            d.SetValue(ForceFocusProperty, val);
        }

        public static readonly DependencyProperty ForceFocusProperty =
            DependencyProperty.RegisterAttached("ForceFocus", typeof(bool), typeof(FocusBehaviour),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                    new PropertyChangedCallback((d, e) =>
                    {
                        // WPF calls this only when the value changes. Setting true while it is
                        // already true does nothing, so reset to false before focusing again.
                        if ((bool)(e).NewValue && d is UIElement)
                        {
                            ((UIElement)d).Focus();
                        }
                    }
                )
            )
        );
    }
}
