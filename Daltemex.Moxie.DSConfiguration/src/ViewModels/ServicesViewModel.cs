/*
 * Holds the dialog's caption and status line and raises PropertyChanged when either one actually
 * changes, so the bound dialog text refreshes. RestartServices sets both values after construction
 * and updates ProgressStatus through the owner window's dispatcher as status events arrive.
 */
using Daltemex.Moxie.DSConfiguration.Properties;
using System.ComponentModel;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    /// <summary>
    /// View model for the modal progress dialog shown while services stop or start.
    /// </summary>
    public class ServicesViewModel : INotifyPropertyChanged
    {
        #region Fields (2) 

        private string _title;
        private string _progressStatus;

        #endregion Fields 

        #region Properties (2) 

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // String equality is by value, so assigning the same text again, or null over
                // null, raises no notification.
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string ProgressStatus
        {
            get
            {
                return _progressStatus;
            }
            set
            {
                // A repeated identical status from the service helper leaves the dialog untouched.
                if (_progressStatus != value)
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        #endregion Properties 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

        #region Constructors (1) 

        public ServicesViewModel() 
        {
            // Defaults to the restarting texts; StopAllServices and RestartDataServer overwrite
            // both right after construction.
            ProgressStatus = Properties.Resources.Txt_ServiceStatus_Starting;
            Title = Properties.Resources.Lbl_WindowTitleRestartingDataServer;
        }

        #endregion Constructors 
    }
}
