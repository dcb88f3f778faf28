namespace QuaneniaSoftware.Windows.Controls.Navigation {
    using System.Windows;

    /// <summary>
    /// Provides data for the item PropertyChanged events.
    /// </summary>
    public class BreadcrumbItemPropertyChangedRoutedEventArgs : PropertyChangedRoutedEventArgs<BreadcrumbItem> {

        /// <summary>
        /// Initializes a new instance of the <see cref="BreadcrumbItemPropertyChangedRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        public BreadcrumbItemPropertyChangedRoutedEventArgs(BreadcrumbItem oldValue, BreadcrumbItem newValue) : base(oldValue, newValue) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BreadcrumbItemPropertyChangedRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">The <see cref="RoutedEvent"/> identifier for this instance of the <see cref="RoutedEventArgs"/> class.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        public BreadcrumbItemPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, BreadcrumbItem oldValue, BreadcrumbItem newValue) : base(routedEvent, oldValue, newValue) { }

    }
}
