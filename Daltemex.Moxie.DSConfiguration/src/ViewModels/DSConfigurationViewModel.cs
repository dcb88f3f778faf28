/*
 * Abstract base for the wizard pages' view models. It holds the Help, Next, Previous and Finish
 * commands and the visibility of the Next, Previous and Finish buttons, and implements
 * INotifyPropertyChanged. Each setter here raises PropertyChanged only when the new value differs
 * from the stored one. Derived pages raise their own notifications through the protected
 * OnPropertyChanged.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Daltemex.Moxie.DSConfiguration.Properties;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public abstract class DSConfigurationViewModel : INotifyPropertyChanged
    {
        #region Fields (7) 

        private ICommand _HelpCommand;
        private ICommand _NextCommand;
        private ICommand _PreviousCommand;
        private ICommand _FinishCommand;
        /// <summary>
        /// The visibility fields start at the enum default, Visibility.Visible (value 0), until a
        /// page sets them.
        /// </summary>
        private Visibility _NextButtonVisibility;
        private Visibility _PreviousButtonVisibility;
        private Visibility _FinishButtonVisibility;

        #endregion Fields 

        #region Properties (7) 

        public ICommand HelpCommand
        {
            get
            {
                return _HelpCommand;
            }
            set
            {
                // The != test on an ICommand compares references, so assigning the same command
                // instance raises nothing.
                if (_HelpCommand != value)
                {
                    _HelpCommand = value;
                    OnPropertyChanged("HelpCommand");
                }
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return _NextCommand;
            }
            set
            {
                if (_NextCommand != value)
                {
                    _NextCommand = value;
                    OnPropertyChanged("NextCommand");
                }
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return _PreviousCommand;
            }
            set
            {
                if (_PreviousCommand != value)
                {
                    _PreviousCommand = value;
                    OnPropertyChanged("PreviousCommand");
                }
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                return _FinishCommand;
            }
            set
            {
                if (_FinishCommand != value)
                {
                    _FinishCommand = value;
                    OnPropertyChanged("FinishCommand");
                }
            }
        }

        public Visibility NextButtonVisibility
        {
            get
            {
                return _NextButtonVisibility;
            }
            set
            {
                if (_NextButtonVisibility != value)
                {
                    _NextButtonVisibility = value;
                    OnPropertyChanged("NextButtonVisibility");
                }
            }
        }

        public Visibility PreviousButtonVisibility
        {
            get
            {
                return _PreviousButtonVisibility;
            }
            set
            {
                if (_PreviousButtonVisibility != value)
                {
                    _PreviousButtonVisibility = value;
                    OnPropertyChanged("PreviousButtonVisibility");
                }
            }
        }

        public Visibility FinishButtonVisibility
        {
            get
            {
                return _FinishButtonVisibility;
            }
            set
            {
                if (_FinishButtonVisibility != value)
                {
                    _FinishButtonVisibility = value;
                    OnPropertyChanged("FinishButtonVisibility");
                }
            }
        }

        #endregion Properties 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as strings and must match the public property names exactly,
        /// or bound controls will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so that an unsubscribe on another thread, between
            // the null check and the call, cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the calling thread before the setter returns.
                handler(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
