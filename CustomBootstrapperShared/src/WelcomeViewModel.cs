/*
 * Backs the welcome page with bindable WPF state: a stage value, visibilities for the validate and
 * install controls, an enabled flag for install, a status label, and next and previous commands
 * assigned from outside. The page starts with the validate control shown and install hidden.
 * Setting InstallVisible collapses the validate control as a side effect. Most setters raise
 * PropertyChanged on every assignment, while the two command setters raise it only when a
 * different instance is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CustomBootstrapperShared.Properties;

namespace CustomBootstrapperShared
{
    public class WelcomeViewModel : INotifyPropertyChanged
    {
        #region Fields
        private InstallStage _InstallStage;

        private Visibility _InstallValidate = default(Visibility);

        private Visibility _InstallVisible = default(Visibility);

        private bool _IsInstallEnabled;

        private ICommand _NextCommand = default(ICommand);

        private ICommand _PreviousCommand = default(ICommand);

        private string _StatusLabel = default(string);
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructors
        public WelcomeViewModel()
        {
            // Set on the field, so no PropertyChanged is raised; no handler can be attached during
            // construction anyway.
            _IsInstallEnabled = true;
            // Must come before the next line: this setter also collapses InstallValidate, and the
            // next line then shows it again, leaving validate Visible and install Collapsed.
            InstallVisible = Visibility.Collapsed;
            InstallValidate = Visibility.Visible;
            // The label starts as the validate button text from resources.
            StatusLabel = Resources.WelcomeValidateButtonLabel;
        }
        #endregion

        #region Properties
        public InstallStage InstallStage
        {
            get
            {
                return this._InstallStage;
            }

            set
            {
                this._InstallStage = value;
                this.OnPropertyChanged("InstallStage");
            }
        }

        public Visibility InstallValidate
        {
            get
            {
                return this._InstallValidate;
            }

            set
            {
                this._InstallValidate = value;
                this.OnPropertyChanged("InstallValidate");
            }
        }

        public Visibility InstallVisible
        {
            get
            {
                return this._InstallVisible;
            }

            set
            {
                this._InstallVisible = value;
                // Any assignment, even Visible, collapses the validate control, and its change
                // event fires before InstallVisible's own.
                InstallValidate = Visibility.Collapsed;
                this.OnPropertyChanged("InstallVisible");
            }
        }

        public bool IsInstallEnabled
        {
            get
            {
                return this._IsInstallEnabled;
            }

            set
            {
                this._IsInstallEnabled = value;
                this.OnPropertyChanged("IsInstallEnabled");
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return this._NextCommand;
            }

            set
            {
                // Compared by reference, so assigning the same command raises nothing.
                if (this._NextCommand != value)
                {
                    this._NextCommand = value;
                    this.OnPropertyChanged("NextCommand");
                }
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return this._PreviousCommand;
            }

            set
            {
                if (this._PreviousCommand != value)
                {
                    this._PreviousCommand = value;
                    this.OnPropertyChanged("PreviousCommand");
                }
            }
        }

        public string StatusLabel
        {
            get
            {
                return this._StatusLabel;
            }

            set
            {
                this._StatusLabel = value;
                this.OnPropertyChanged("StatusLabel");
            }
        }
        #endregion Properties

        #region Methods
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises nothing while no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Methods
    }
}
