/*
 * A plain holder for a pane, a title and an active flag, with no logic of its own; the Title
 * getter is marked as read by XAML binding.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    public class NavigationBarOptionsWindowItem {
        private bool isActive;
        private NavigationPane pane;
        private string title;
        /// <summary>
        /// Internal, so only code in this assembly can link an item back to its NavigationPane.
        /// </summary>
        internal NavigationPane Pane {
            get => pane;
            set => pane = value;
        }
        public bool Active {
            get => isActive;
            set => isActive = value;
        }
        public string Title {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Used in XAML binding.")]
            get => title;
            set => title = value;
        }
    }
}
