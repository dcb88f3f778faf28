/*
 * Holds the next and previous commands for the EULA page and raises PropertyChanged whenever
 * either one is replaced, so anything bound to it picks up the new command.
 */
using System.Windows.Input;
using System.ComponentModel;

namespace CustomBootstrapperShared
{
    public class EulaViewModel : INotifyPropertyChanged
    {
        private ICommand _NextCommand;

        public ICommand NextCommand
        {
            get { return _NextCommand; }
            set
            {
                // Assigning the same command again changes nothing and raises no event.
                if (_NextCommand != value)
                {
                    _NextCommand = value;
                    OnPropertyChanged("NextCommand");
                }
            }
        }

        private ICommand _PreviousCommand;

        public ICommand PreviousCommand
        {
            get { return _PreviousCommand; }
            set
            {
                if (_PreviousCommand != value)
                {
                    _PreviousCommand = value;
                    OnPropertyChanged("PreviousCommand");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
