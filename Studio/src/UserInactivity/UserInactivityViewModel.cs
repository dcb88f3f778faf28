/*
 * Holds the state an inactivity window binds to. Each property setter stores its value and then
 * raises PropertyChanged with that property's name, so bound controls re-read it. It raises the
 * event even when the new value equals the old one. The two commands are plain auto-properties
 * that raise no notification, so they must be assigned before the window binds to them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Studio.UserInactivity
{
    /// <summary>The state of the inactivity window: its message, the reconnect countdown and which buttons show.</summary>
    internal sealed class UserInactivityViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as null, so the message is empty until something sets Message.
        /// </summary>
        private string _message;
        private bool _canReconnect;
        private bool _canClose;
        /// <summary>
        /// Defaults to TimeSpan.Zero until the first CountDown assignment.
        /// </summary>
        private TimeSpan _countDown;
        /// <summary>
        /// Both buttons start visible; a caller hides one by setting its Visibility property.
        /// </summary>
        private Visibility _reconnectVisibility = Visibility.Visible;
        private Visibility _okVisibility = Visibility.Visible;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            get { return _message; }
            // The name string must match the property name exactly, or bindings to Message never
            // refresh.
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public bool CanReconnect
        {
            get { return _canReconnect; }
            set { _canReconnect = value; OnPropertyChanged("CanReconnect"); }
        }

        public bool CanClose
        {
            get { return _canClose; }
            set { _canClose = value; OnPropertyChanged("CanClose"); }
        }

        /// <summary>The time left before the reconnect attempt is given up.</summary>
        public TimeSpan CountDown
        {
            get { return _countDown; }
            set { _countDown = value; OnPropertyChanged("CountDown"); }
        }

        public Visibility ReconnectVisibility
        {
            get { return _reconnectVisibility; }
            set { _reconnectVisibility = value; OnPropertyChanged("ReconnectVisibility"); }
        }

        public Visibility OKVisibility
        {
            get { return _okVisibility; }
            set { _okVisibility = value; OnPropertyChanged("OKVisibility"); }
        }

        public ICommand CloseCommand { get; set; }

        public ICommand ReconnectCommand { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber leaving between the null check
            // and the call cannot turn the call into a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
