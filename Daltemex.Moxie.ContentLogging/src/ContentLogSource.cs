/*
 * Describes where a log came from: forest, domain, computer, user, application and application
 * instance, each defaulting to an empty string. Every setter raises PropertyChanged with the
 * property name. ContentLogSourceComparer orders sources by these six fields in the order they are
 * declared here.
 */
using System.ComponentModel;

namespace Daltemex.Moxie.ContentLogging
{
    public class ContentLogSource : IContentLogSource, INotifyPropertyChanged
    {
        #region property changed stuff

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached, and on each assignment even if the
        /// value is unchanged.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Setters accept null in place of the empty default; the comparer then sorts that source
        /// before one holding any string, including an empty one.
        /// </summary>
        private string _Forest = string.Empty;
        public string Forest
        {
            get
            {
                return _Forest;
            }
            set
            {
                _Forest = value;
                OnPropertyChanged("Forest");
            }
        }

        private string _Domain = string.Empty;
        public string Domain
        {
            get
            {
                return _Domain;
            }
            set
            {
                _Domain = value;
                OnPropertyChanged("Domain");
            }
        }

        private string _ComputerName = string.Empty;
        public string ComputerName
        {
            get
            {
                return _ComputerName;
            }
            set
            {
                _ComputerName = value;
                OnPropertyChanged("ComputerName");
            }
        }

        private string _UserName = string.Empty;
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        private string _ApplicationName = string.Empty;
        public string ApplicationName
        {
            get
            {
                return _ApplicationName;
            }
            set
            {
                _ApplicationName = value;
                OnPropertyChanged("ApplicationName");
            }
        }

        private string _ApplicationInstanceName = string.Empty;
        public string ApplicationInstanceName
        {
            get
            {
                return _ApplicationInstanceName;
            }
            set
            {
                _ApplicationInstanceName = value;
                OnPropertyChanged("ApplicationInstanceName");
            }
        }
    }
}
