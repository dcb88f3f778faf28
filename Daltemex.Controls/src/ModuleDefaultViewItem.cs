using System.ComponentModel;

namespace Daltemex.Controls
{
    /// <summary>
    /// One default view, whose full path is split at the last "|" into a view path and a view name.
    /// </summary>
    public class ModuleDefaultViewItem : INotifyPropertyChanged
    {
        private int _Rank;
        private string _ViewName;
        private string _ViewPath;
        private string _ViewFullPath;

        /// <summary>
        /// Initialize a new Default View Item with the full static path of the view.
        /// </summary>
        /// <param name="viewfullPath">The static full path containing the entire path of the view.</param>
        public ModuleDefaultViewItem(string viewfullPath)
        {
            // Setting the full path also recomputes ViewName and ViewPath.
            ViewFullPath = viewfullPath;
        }

        /// <summary>
        /// Returns a string containing the viewFullPath - so this is very useful for debugging.
        /// </summary>
        public override string ToString()
        {
            return ViewFullPath;
        }

        /// <summary>
        /// Gets or sets the Rank of the view - the lower the number the higher it is in the order.
        /// </summary>
        public int Rank
        {
            get
            {
                return _Rank;
            }
            set
            {
                if (value != _Rank)
                {
                    _Rank = value;
                    OnPropertyChanged("Rank");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the view as it is named in Backbone on the static Moxie Framework tree.
        /// </summary>
        public string ViewName
        {
            get { return _ViewName; }
            private set
            {
                _ViewName = value;
            }
        }

        /// <summary>
        /// Gets or sets the complete static path of the view on the static Moxie Framework of path up 
        /// until viewName (which contains the display name of the view).
        /// </summary>
        public string ViewPath
        {
            get { return _ViewPath; }
            private set
            {
                _ViewPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the view full path.
        /// </summary>
        public string ViewFullPath
        {
            get { return _ViewFullPath; }
            set
            {
                _ViewFullPath = value;
                UpdatePathComponents();
            }
        }

        /// <summary>
        /// Updates the components created from the viewFullPath. The two components are the
        /// name of the view ("Settings View for example") and the full path (entire unique
        /// path of the view - used to create the actual controls for the side settings control).
        /// </summary>
        private void UpdatePathComponents()
        {
            if (string.IsNullOrEmpty(ViewFullPath))
            {
                ViewName = string.Empty;
                ViewPath = string.Empty;
                return;
            }

            var viewPathPosition = ViewFullPath.LastIndexOf("|", System.StringComparison.OrdinalIgnoreCase);
            // A path with no "|" or starting with it gets an empty name and path.
            if (viewPathPosition < 1)
            {
                ViewName = string.Empty;
                ViewPath = string.Empty;
                return;
            }

            // LastIndexOf never returns the length, so this branch is never taken; a trailing "|"
            // gives an empty name instead.
            if (viewPathPosition == ViewFullPath.Length)
            {
                ViewName = string.Empty;
                ViewPath = ViewFullPath;
                return;
            }

            ViewName = ViewFullPath.Substring(viewPathPosition + 1);
            // Takes everything before the "|", so "a|b" gives the path "a" and
            // the name "b".
            ViewPath = ViewFullPath.Substring(0, viewPathPosition);
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Triggered whenever a property of this viewmodel has changed.
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Triggered whenever a property of this viewmodel has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Triggers the propertychanged event - the subscribers to the event receives this property.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so a subscriber removed between the null check and the call
            // does not cause a null reference.
            var propertyChanged = _PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
