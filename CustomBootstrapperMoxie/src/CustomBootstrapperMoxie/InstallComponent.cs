/*
 * Describes one installable item whose names are fixed at construction and whose InstallState is
 * its only writable member. Changing InstallState raises PropertyChanged with "InstallState" so a
 * bound view can refresh, and assigning the current value raises nothing. The explicit event
 * accessors forward to a private event field.
 */
using CustomBootstrapperShared;
using System.ComponentModel;

namespace CustomBootstrapperMoxie
{
    public class InstallComponent : INotifyPropertyChanged
    {
        #region Fields

        private string _DisplayName;
        private string _FolderName;
        private string _Name;
        private InstallState _InstallState;
        
        #endregion

        /// <summary>
        /// No argument is checked, so any of the names may be null.
        /// </summary>
        public InstallComponent(string name, string displayName, string folderName, InstallState installState)
        {
            this._Name = name;
            this._DisplayName = displayName;
            this._FolderName = folderName;
            this._InstallState = installState;
        }

       
        #region Properties

        public string DisplayName
        {
            get { return _DisplayName; }
        }

        public string FolderName
        {
            get { return _FolderName; }
        }
      
        public InstallState InstallState
        {
            get { return _InstallState; }
            set
            {
                if (_InstallState != value)
                {
                    _InstallState = value;
                    OnPropertyChanged("InstallState");
                }
            }
        }
 
        public string Name
        {
            get { return _Name; }
        }

        #endregion


        #region Events

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }
        private event PropertyChangedEventHandler _PropertyChanged;
        #endregion
        #region Methods
        /// <summary>
        /// The null check skips raising when nobody has subscribed, since invoking a null event
        /// field would throw.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
