namespace Daltemex.Presentation.Design
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Scroll viewer that scrolls only vertically with the wheel and turns Ctrl+wheel into a
    /// bubbling zoom event.
    /// </summary>
    public class MoxieScrollViewer : ScrollViewer
    {
        #region Events
        /// <summary>Catches the Control+Scroll events</summary>
        public static readonly RoutedEvent ControlZoomEvent = EventManager.RegisterRoutedEvent("ControlScrollChanged", RoutingStrategy.Bubble, typeof(ControlZoomEventHandler), typeof(MoxieScrollViewer));

        /// <summary>Event handlers for Control+Scroll events.</summary>
        /// <param name="sender">The event originator.</param>
        /// <param name="e">The event arguments.</param>
        public delegate void ControlZoomEventHandler(object sender, MoxieScrollViewerEventArgs e);

        /// <summary>Event raised when the mouse wheel is scrolled while Control is held.</summary>
        public event ControlZoomEventHandler ControlScrollChanged
        {
            // Handlers go through the routed event system, so ancestors can also listen for the
            // bubbled event.
            add { AddHandler(ControlZoomEvent, value); }
            remove { RemoveHandler(ControlZoomEvent, value); }
        }
        #endregion

        /// <summary>
        /// Null until a template with PART_VerticalScrollBar has been applied.
        /// </summary>
        private ScrollBar _VerticalScrollbar = null;


        /// <summary>
        /// When override in derived classes, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, the implication is that control author can place code in OnApplyTemplate to hook into the visual tree: for instance, getting a reference to a part defined as a part of a control template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Assign references to parts of the template
            _VerticalScrollbar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
        }

        /// <summary>
        /// Invoked when an unhandled MouseWheel attached event reaches an element in its route that is derived from this class.
        /// The base scrolling is used only while the vertical scroll bar is visible and enabled and Control is not held;
        /// with Control held the wheel raises the Control+Scroll zoom event instead.
        /// Our implementation of MoxieScrollViewer is slightly overriden to drop support for horizontal scrolling
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Base scrolling needs a visible, enabled vertical scroll bar and no Ctrl; otherwise
            // the wheel never scrolls.
            if (_VerticalScrollbar != null && 
                _VerticalScrollbar.Visibility == Visibility.Visible && 
                _VerticalScrollbar.IsEnabled == true && 
                (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            { 
                base.OnMouseWheel( e ); 
                return;
            }
            //lets check if the user is zooming in or out
            else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                OnControlZoom(new MoxieScrollViewerEventArgs(e.MouseDevice, e.Timestamp, e.Delta));
            }
        }

        /// <summary>
        /// Notifies of control+scroll event
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnControlZoom(MoxieScrollViewerEventArgs e)
        {
            // The event args are reused as the routed event payload, so RoutedEvent and Source
            // must be set before raising.
            e.RoutedEvent = ControlZoomEvent;
            e.Source = this;
            RaiseEvent(e);
        }
    }
}
