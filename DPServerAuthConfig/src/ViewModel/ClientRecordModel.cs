/*
 * Bindable record for one client. Each setter stores a changed value and raises PropertyChanged
 * with that property's name, and assigning an equal value raises nothing. Subject is derived from
 * FriendlyName by the FriendlyName setter.
 */
namespace DPServerAuthConfig.ViewModel
{
    using System;
    using System.ComponentModel;
    using DPServerAuthConfig.Properties;

    public sealed class ClientRecordModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The event is kept in a private field with explicit accessors, so OnPropertyChanged can
        /// copy the delegate and call it directly.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed by another thread
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
            set
            {
                // Strings are compared by value, so assigning an equal string neither derives
                // Subject again nor raises a notification.
                if (value != _friendlyName)
                {
                    _friendlyName = value;
                    // Subject is derived, so setting FriendlyName overwrites any Subject set
                    // directly. Subject notifies before FriendlyName. For example, "Build01" gives
                    // the DaltemexClient resource text followed by " [Build01]".
                    Subject = string.Format("{0} [{1}]", Resources.DaltemexClient, value);
                    OnPropertyChanged("FriendlyName");
                }
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                if (value != _subject)
                {
                    _subject = value;
                    OnPropertyChanged("Subject");
                }
            }
        }

        public string Thumbprint
        {
            get { return _thumbprint; }
            set
            {
                if (value != _thumbprint)
                {
                    _thumbprint = value;
                    OnPropertyChanged("Thumbprint");
                }
            }
        }

        public DateTime? AddedDate
        {
            get { return _addedDate; }
            set
            {
                // For nullable values, null and any date count as different while two nulls count
                // as equal, so clearing an already empty date raises nothing.
                if (value != _addedDate)
                {
                    _addedDate = value;
                    OnPropertyChanged("AddedDate");
                }
            }
        }

        public string AddedBy
        {
            get { return _addedBy; }
            set
            {
                if (value != _addedBy)
                {
                    _addedBy = value;
                    OnPropertyChanged("AddedBy");
                }
            }
        }

        private string _friendlyName;
        private string _subject;
        private string _thumbprint;
        private DateTime? _addedDate;
        private string _addedBy;
    }
}
