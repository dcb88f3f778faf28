// Stand-in for the DevComponents library DevComponents.WpfRibbon (not served by any registry), written from
// the callers in this suite: the ribbon's command button with a drop-down of further items.
using System.Windows;

namespace DevComponents.WpfRibbon
{
    /// <summary>
    /// What a ribbon button hands to its command as the parameter: a command's CanExecute handler sets the
    /// button's check state through it and flags the change.
    /// </summary>
    public interface IButtonCommandParameter
    {
        bool IsChecked { get; set; }

        /// <summary>Set by a handler that changed the button's value.</summary>
        bool ValueChanged { get; set; }

        object Tag { get; set; }
    }

    /// <summary>The role of a button in its container.</summary>
    public enum eButtonRole
    {
        Button,
        ChoiceItem,
        Option,
        Popup
    }

    /// <summary>Which parts of a button are shown.</summary>
    public enum eButtonPartVisibility
    {
        ImageAndText,
        OnlyImage,
        OnlyText
    }

    /// <summary>Where a button's image stands beside its text.</summary>
    public enum eButtonImagePosition
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// A ribbon button: a header, an image, a command that gets the button itself as its parameter when no
    /// other parameter is set, a check state, and a drop-down (its items) opened by <see cref="IsPopupOpen"/>.
    /// </summary>
    public class ButtonDropDown : System.Windows.Controls.MenuItem, IButtonCommandParameter
    {
        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonDropDown));

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(object), typeof(ButtonDropDown));
        public static readonly DependencyProperty ImageSmallProperty = DependencyProperty.Register("ImageSmall", typeof(object), typeof(ButtonDropDown));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(object), typeof(ButtonDropDown));
        public static readonly DependencyProperty ImagePositionProperty = DependencyProperty.Register("ImagePosition", typeof(eButtonImagePosition), typeof(ButtonDropDown), new PropertyMetadata(eButtonImagePosition.Left));
        public static readonly DependencyProperty PartVisibilityProperty = DependencyProperty.Register("PartVisibility", typeof(eButtonPartVisibility), typeof(ButtonDropDown), new PropertyMetadata(eButtonPartVisibility.ImageAndText));
        public static new readonly DependencyProperty RoleProperty = DependencyProperty.Register("Role", typeof(eButtonRole), typeof(ButtonDropDown), new PropertyMetadata(eButtonRole.Button, OnRoleChanged));

        static ButtonDropDown()
        {
            CommandParameterProperty.OverrideMetadata(typeof(ButtonDropDown), new FrameworkPropertyMetadata(null, null, (d, value) => value ?? d));
        }

        public ButtonDropDown()
        {
            CoerceValue(CommandParameterProperty);
        }

        public event RoutedEventHandler PopupOpened
        {
            add { AddHandler(PopupOpenedEvent, value); }
            remove { RemoveHandler(PopupOpenedEvent, value); }
        }

        public object Image
        {
            get { return GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public object ImageSmall
        {
            get { return GetValue(ImageSmallProperty); }
            set { SetValue(ImageSmallProperty, value); }
        }

        public object ImageSource
        {
            get { return GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public eButtonImagePosition ImagePosition
        {
            get { return (eButtonImagePosition)GetValue(ImagePositionProperty); }
            set { SetValue(ImagePositionProperty, value); }
        }

        public eButtonPartVisibility PartVisibility
        {
            get { return (eButtonPartVisibility)GetValue(PartVisibilityProperty); }
            set { SetValue(PartVisibilityProperty, value); }
        }

        /// <summary>Choice items and options can be checked; a plain button cannot.</summary>
        public new eButtonRole Role
        {
            get { return (eButtonRole)GetValue(RoleProperty); }
            set { SetValue(RoleProperty, value); }
        }

        /// <summary>Opens or closes the drop-down.</summary>
        public bool IsPopupOpen
        {
            get { return IsSubmenuOpen; }
            set { IsSubmenuOpen = value; }
        }

        public bool ValueChanged { get; set; }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e);
            RaiseEvent(new RoutedEventArgs(PopupOpenedEvent, this));
        }

        private static void OnRoleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var role = (eButtonRole)e.NewValue;
            ((ButtonDropDown)d).IsCheckable = role == eButtonRole.ChoiceItem || role == eButtonRole.Option;
        }
    }

    /// <summary>A plain ribbon button.</summary>
    public class ButtonItem : ButtonDropDown
    {
    }

    /// <summary>An item of a ribbon drop-down menu.</summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }
}
