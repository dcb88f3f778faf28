using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    /// <summary>
    /// A button with a drop-down menu: Items are the menu's entries, which the button's Click handler opens under
    /// it (ContextMenu); Header, when set, is what the button shows.
    /// </summary>
    public class MoxieSplitButton : Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(MoxieSplitButton), new PropertyMetadata(null, OnHeaderChanged));

        public MoxieSplitButton()
        {
            ContextMenu = new ContextMenu();
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ItemCollection Items
        {
            get { return ContextMenu.Items; }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MoxieSplitButton)d).Content = e.NewValue;
        }
    }
}
