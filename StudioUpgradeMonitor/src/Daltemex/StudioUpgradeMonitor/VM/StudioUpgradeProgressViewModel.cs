/*
 * Holds the progress window's bindable state (the message, the title and whether the upgrade has
 * started) and raises PropertyChanged only when a setter receives a different value.
 */
using System.ComponentModel;

namespace Daltemex.StudioUpgradeMonitor.VM
{
    public class StudioUpgradeProgressViewModel : INotifyPropertyChanged
    {
        #region events
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        private event PropertyChangedEventHandler _propertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a concurrent unsubscribe from making the null test stale.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region public properties
        public string Message
        {
            get { return _message; }

            set
            {
                // Assigning the current value raises nothing; strings are compared by content, so
                // an equal new instance also raises nothing.
                if (_message == value) return;

                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }

            set
            {
                if (_windowTitle == value) return;

                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public bool UpgradeStarted
        {
            get { return _upgradeStarted; }

            set
            {
                if (_upgradeStarted == value) return;

                _upgradeStarted = value;
                OnPropertyChanged("UpgradeStarted");
            }
        }
        #endregion

        #region constructors
        public StudioUpgradeProgressViewModel()
        {
            // Going through the property raises PropertyChanged, but no one can be subscribed yet
            // during construction.
            WindowTitle = Properties.Resources.WindowTitle;
        }
        #endregion

        #region private fields

        private string _message;
        private string _windowTitle;
        /// <summary>
        /// Starts false, and the setter raises a change only when the value actually flips.
        /// </summary>
        private bool _upgradeStarted;

        #endregion
    }
}
