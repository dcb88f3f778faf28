/*
 * View model for a progress dialog: a title, status text, an integer progress value and a close
 * command, each raising PropertyChanged only when its value changes. It implements
 * INotifyPropertyChanged itself instead of inheriting the wizard base, so it carries none of the
 * page commands or button visibilities.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public class EvaluateCacheMoveViewModel : INotifyPropertyChanged
    {
        #region Properties (4) 

        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _progressStatus;
        public string ProgressStatus
        {
            get
            {
                return _progressStatus;
            }
            set
            {
                if (_progressStatus != value)
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        private int _progressValue;
        /// <summary>
        /// No range check is made: any int, including negative values, is stored and announced.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        private ICommand _CloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                return _CloseCommand;
            }
            set
            {
                if (_CloseCommand != value)
                {
                    _CloseCommand = value;
                    OnPropertyChanged("CloseCommand");
                }
            }
        }
        #endregion Properties 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Private, unlike the base class helper, so a subclass cannot raise notifications through
        /// it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the handler from turning null between the check and the call if
            // it is unsubscribed on another thread.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
