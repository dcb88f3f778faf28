namespace DevComponents.WPF.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Attached behavior: a window gets a larger minimum size only while it loads, so its first
    /// layout is at least that big, and the old minimums return once it has loaded.
    /// </summary>
    internal static class WindowBehavior
    {
        /// <summary>
        /// Gets or sets the minimum size the <see cref="Window"/> has until it is loaded (<see cref="Size.Empty"/> by default)
        /// </summary>
        public static readonly DependencyProperty InitialMinSizeProperty =
            DependencyProperty.RegisterAttached(
                "InitialMinSize",
                typeof(Size),
                typeof(WindowBehavior),
                new PropertyMetadata(
                    Size.Empty,
                    (s, e) =>
                    {
                        var size = (Size)e.NewValue;

                        // Size.Empty has negative dimensions, so the default and any zero or
                        // negative size are ignored here.
                        if (size.Height <= 0 || size.Width <= 0)
                            return;

                        EnsureInitialMinWidthAndHeight((Window)s, size.Height, size.Width);
                    }));

        public static Size GetInitialMinSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(InitialMinSizeProperty);
        }

        public static void SetInitialMinSize(DependencyObject obj, Size value)
        {
            obj.SetValue(InitialMinSizeProperty, value);
        }

        /// <summary>
        /// Applies the initial <see cref="Window.MinHeight"/> and <see cref="Window.MinWidth"/> before the <see cref="Window"/> is loaded and restores the previous values AFTER the <see cref="Window"/> has been loaded.
        /// </summary>
        /// <param name="window"><see cref="Window"/> to operate on.</param>
        private static void EnsureInitialMinWidthAndHeight(Window window, double initialMinHeight, double initialMinWidth)
        {
            // After load there is no Loaded event left to undo the change, so a value set then has
            // no effect.
            if (window.IsLoaded)
                return;

            // NaN marks "not changed"; only dimensions that were raised are restored later.
            var newMinHeight = double.NaN;
            var newMinWidth = double.NaN;

            // Record value if the size hasn't been set and it is below the initial minimum
            if (FrameworkElement.HeightProperty.IsUnsetValue(window, true) && window.MinHeight < initialMinHeight)
            {
                newMinHeight = window.MinHeight;
                window.SetCurrentValue(FrameworkElement.MinHeightProperty, initialMinHeight);
            }

            // Record value if the size hasn't been set and it is below the initial minimum
            if (FrameworkElement.WidthProperty.IsUnsetValue(window, true) && window.MinWidth < initialMinWidth)
            {
                newMinWidth = window.MinWidth;
                window.SetCurrentValue(FrameworkElement.MinWidthProperty, initialMinWidth);
            }

            // Neither minimum was raised, so no Loaded handler is attached.
            if (double.IsNaN(newMinHeight) && double.IsNaN(newMinWidth))
                return;

            // Waiting for the window to finish loading allows us to bypass the
            // necessity of invalidating the layout.
            window.Loaded += delegate
            {
                // ContextIdle runs the restore after the loaded layout pass has finished, so the
                // window has already been sized with the raised minimums.
                window.Dispatcher.BeginInvoke(
                    new Action(
                        delegate
                        {
                            var newSizeToContent = window.SizeToContent;

                            // Restore the recorded minimum values.
                            if (!double.IsNaN(newMinHeight))
                            {
                                // Restoring only the height leaves the window sizing to content by
                                // width, so the height given by the raised minimum stays.
                                if (newSizeToContent != SizeToContent.Manual)
                                    newSizeToContent = SizeToContent.Width;

                                window.SetCurrentValue(
                                    FrameworkElement.MinHeightProperty, 
                                    newMinHeight);
                            }

                            if (!double.IsNaN(newMinWidth))
                            {
                                // If the height was restored too, Width becomes Manual, so neither
                                // dimension is sized to content any more; otherwise only Height is
                                // kept.
                                if (newSizeToContent != SizeToContent.Manual)
                                    newSizeToContent = newSizeToContent == SizeToContent.Width ? SizeToContent.Manual : SizeToContent.Height;

                                window.SetCurrentValue(
                                    FrameworkElement.MinWidthProperty,
                                    newMinWidth);
                            }

                            // Written only when it differs, so an unchanged value is not set
                            // again.
                            if (newSizeToContent != window.SizeToContent)
                            {
                                window.SetCurrentValue(
                                    Window.SizeToContentProperty,
                                    newSizeToContent);
                            }
                        }),
                    DispatcherPriority.ContextIdle, new object[0]);
            };
        }
    }
}
