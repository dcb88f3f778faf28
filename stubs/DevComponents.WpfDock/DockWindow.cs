// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry), written from
// the callers in this suite: a dockable window, shown as a tab of its window group.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WpfDock
{
    /// <summary>
    /// A window of a dock site, held by a <see cref="DockWindowGroup"/>. Closing raises the bubbling
    /// <see cref="ClosingEvent"/> (cancellable) and, when not cancelled, removes the window from its group
    /// and raises <see cref="ClosedEvent"/> from the group. Selecting it in its group raises
    /// <see cref="ActivatedEvent"/>, and leaving it raises <see cref="DeactivatedEvent"/>.
    /// </summary>
    public class DockWindow : TabItem
    {
        public static readonly RoutedEvent ActivatedEvent = EventManager.RegisterRoutedEvent("Activated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));
        public static readonly RoutedEvent DeactivatedEvent = EventManager.RegisterRoutedEvent("Deactivated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));
        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent("Closing", RoutingStrategy.Bubble, typeof(CancelSourceRoutedEventHandler), typeof(DockWindow));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(DockWindow));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(DockWindow));
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register("CanClose", typeof(bool), typeof(DockWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty CanDockAsDocumentProperty = DependencyProperty.Register("CanDockAsDocument", typeof(bool), typeof(DockWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty IsAutoHideProperty = DependencyProperty.Register("IsAutoHide", typeof(bool), typeof(DockWindow), new PropertyMetadata(false, (d, e) => ((DockWindow)d).OnIsAutoHideChanged()));
        public static readonly DependencyProperty OptionsMenuProperty = DependencyProperty.Register("OptionsMenu", typeof(bool), typeof(DockWindow), new PropertyMetadata(true));

        static DockWindow()
        {
            IsSelectedProperty.OverrideMetadata(typeof(DockWindow), new FrameworkPropertyMetadata(false, (d, e) =>
                ((DockWindow)d).RaiseEvent(new RoutedEventArgs((bool)e.NewValue ? ActivatedEvent : DeactivatedEvent, d))));
        }

        public event RoutedEventHandler Activated
        {
            add { AddHandler(ActivatedEvent, value); }
            remove { RemoveHandler(ActivatedEvent, value); }
        }

        public event RoutedEventHandler Deactivated
        {
            add { AddHandler(DeactivatedEvent, value); }
            remove { RemoveHandler(DeactivatedEvent, value); }
        }

        public event CancelSourceRoutedEventHandler Closing
        {
            add { AddHandler(ClosingEvent, value); }
            remove { RemoveHandler(ClosingEvent, value); }
        }

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        /// <summary>Text kept with the window (the product keeps the path of what the window shows).</summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>False: a user cannot close the window; code still can.</summary>
        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public bool CanDockAsDocument
        {
            get { return (bool)GetValue(CanDockAsDocumentProperty); }
            set { SetValue(CanDockAsDocumentProperty, value); }
        }

        /// <summary>An auto-hidden window is collapsed until it is shown again.</summary>
        public bool IsAutoHide
        {
            get { return (bool)GetValue(IsAutoHideProperty); }
            set { SetValue(IsAutoHideProperty, value); }
        }

        /// <summary>Whether the window's options menu is offered.</summary>
        public bool OptionsMenu
        {
            get { return (bool)GetValue(OptionsMenuProperty); }
            set { SetValue(OptionsMenuProperty, value); }
        }

        /// <summary>Closes the window as code does.</summary>
        public void Close()
        {
            Close(eEventActionSource.Code, true);
        }

        /// <summary>
        /// Closes the window: with <paramref name="canCancel"/>, a Closing handler may keep it open; the window
        /// then leaves its group and Closed is raised. Returns false when a handler cancelled.
        /// </summary>
        public bool Close(eEventActionSource source, bool canCancel)
        {
            var closing = new CancelSourceRoutedEventArgs(ClosingEvent, this, source);
            RaiseEvent(closing);
            if (closing.Cancel && canCancel)
                return false;

            var group = ItemsControl.ItemsControlFromItemContainer(this) as ItemsControl ?? Parent as ItemsControl;
            UIElement raiser = this;
            if (group != null)
            {
                group.Items.Remove(this);
                raiser = group;
            }
            raiser.RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
            return true;
        }

        /// <summary>Gives the keyboard focus to the window's content.</summary>
        public void FocusContent()
        {
            var element = Content as IInputElement;
            if (element != null)
                System.Windows.Input.Keyboard.Focus(element);
            else
                Focus();
        }

        private void OnIsAutoHideChanged()
        {
            Visibility = IsAutoHide ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
