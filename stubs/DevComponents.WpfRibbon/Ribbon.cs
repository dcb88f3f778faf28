// Stand-in for the DevComponents library DevComponents.WpfRibbon (not served by any registry), written from
// the callers in this suite: the ribbon, a tab control of ribbon tabs, and its live preview.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevComponents.WpfRibbon
{
    /// <summary>
    /// Shows <see cref="RibbonTab"/>s. An element with live preview enabled raises, when the mouse enters it,
    /// <see cref="EnterLivePreviewEvent"/> and then <see cref="LivePreviewEvent"/>, and when the mouse leaves it,
    /// <see cref="ExitLivePreviewEvent"/>; the events bubble, so a bar can handle them for its buttons.
    /// </summary>
    public class Ribbon : TabControl
    {
        public static readonly RoutedEvent EnterLivePreviewEvent = EventManager.RegisterRoutedEvent("EnterLivePreview", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Ribbon));
        public static readonly RoutedEvent LivePreviewEvent = EventManager.RegisterRoutedEvent("LivePreview", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Ribbon));
        public static readonly RoutedEvent ExitLivePreviewEvent = EventManager.RegisterRoutedEvent("ExitLivePreview", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Ribbon));

        public static readonly DependencyProperty LivePreviewEnabledProperty = DependencyProperty.RegisterAttached(
            "LivePreviewEnabled", typeof(bool), typeof(Ribbon), new PropertyMetadata(false, OnLivePreviewEnabledChanged));

        public static bool GetLivePreviewEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(LivePreviewEnabledProperty);
        }

        public static void SetLivePreviewEnabled(DependencyObject element, bool value)
        {
            element.SetValue(LivePreviewEnabledProperty, value);
        }

        public static void AddEnterLivePreviewHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(EnterLivePreviewEvent, handler);
        }

        public static void RemoveEnterLivePreviewHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(EnterLivePreviewEvent, handler);
        }

        public static void AddExitLivePreviewHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(ExitLivePreviewEvent, handler);
        }

        public static void RemoveExitLivePreviewHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(ExitLivePreviewEvent, handler);
        }

        private static void OnLivePreviewEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
                return;
            element.MouseEnter -= Element_MouseEnter;
            element.MouseLeave -= Element_MouseLeave;
            if ((bool)e.NewValue)
            {
                element.MouseEnter += Element_MouseEnter;
                element.MouseLeave += Element_MouseLeave;
            }
        }

        private static void Element_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            element.RaiseEvent(new RoutedEventArgs(EnterLivePreviewEvent, element));
            element.RaiseEvent(new RoutedEventArgs(LivePreviewEvent, element));
        }

        private static void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            element.RaiseEvent(new RoutedEventArgs(ExitLivePreviewEvent, element));
        }
    }

    /// <summary>A tab of the <see cref="Ribbon"/>; the bars (or bar panels) put in it are lined up in a <see cref="RibbonBarPanel"/>.</summary>
    [ContentProperty("Items")]
    public class RibbonTab : TabItem
    {
        private readonly RibbonBarPanel _panel = new RibbonBarPanel();

        public RibbonTab()
        {
            Content = _panel;
        }

        public UIElementCollection Items
        {
            get { return _panel.Children; }
        }
    }

    /// <summary>A group of contextual ribbon tabs, shown together under one caption.</summary>
    public class ContextGroup : HeaderedItemsControl
    {
    }

    /// <summary>Lines up the <see cref="RibbonBar"/>s of a tab.</summary>
    public class RibbonBarPanel : StackPanel
    {
        public RibbonBarPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }

    /// <summary>A titled group of ribbon buttons.</summary>
    public class RibbonBar : HeaderedItemsControl
    {
    }

    /// <summary>A tooltip with a header above its content.</summary>
    public class SuperToolTip : ToolTip
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(SuperToolTip));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
