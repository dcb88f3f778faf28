/*
 * Backs the final wizard page with bindable WPF state. The constructor takes the shared
 * MainViewModel and reads its ClientPackage to build the launch checkbox label and to decide
 * whether that option is shown. It keeps the reference because BuildLaunchLabel reads it. Every
 * property raises PropertyChanged so bound controls refresh. The two commands are assigned from
 * outside and raise the event only when a different instance is set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CustomBootstrapperShared.Properties;

namespace CustomBootstrapperShared
{
    public class FinishViewModel : INotifyPropertyChanged
    {
        #region Fields
        private MainViewModel _MainViewModel = default(MainViewModel);

        /// <summary>
        /// Starts true, so the launch option is selected until the user clears it.
        /// </summary>
        private bool _IsLaunchClient = true;

        private string _LaunchLabel = default(string);

        private ICommand _FinishCommand = default(ICommand);

        private ICommand _PreviousCommand = default(ICommand);

        private Visibility _LaunchClientVisible = default(Visibility);
        #endregion

        #region Constructors
        public FinishViewModel(MainViewModel mainViewModel)
        {
            // A null view model is rejected up front because both following steps read its
            // ClientPackage.
            if (mainViewModel == null)
            {
                throw new ArgumentNullException("mainViewModel");
            }

            _MainViewModel = mainViewModel;
            // BuildLaunchLabel must run after the field is assigned, since it reads
            // _MainViewModel.
            BuildLaunchLabel();
            // Hidden rather than Collapsed, so the option keeps its layout space when
            // RequiresLaunchClient is false.
            LaunchClientVisible = _MainViewModel.ClientPackage.RequiresLaunchClient ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region Properties

        public string LaunchLabel
        {
            get
            {
                return this._LaunchLabel;
            }

            set
            {
                // Null is ignored, leaving the previous label and raising no event.
                if (value != null)
                {
                    this._LaunchLabel = value;
                    this.OnPropertyChanged("LaunchLabel");
                }
            }
        }


        public ICommand FinishCommand
        {
            get
            {
                return this._FinishCommand;
            }

            set
            {
                // Reference comparison: reassigning the same command object raises nothing.
                if (this._FinishCommand != value)
                {
                    this._FinishCommand = value;
                    this.OnPropertyChanged("FinishCommand");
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

        public bool IsLaunchClient
        {
            get
            {
                return this._IsLaunchClient;
            }

            set
            {
                if (this._IsLaunchClient != value)
                {
                    this._IsLaunchClient = value;
                    this.OnPropertyChanged("IsLaunchClient");
                }
            }
        }

        public Visibility LaunchClientVisible
        {
            get
            {
                return this._LaunchClientVisible;
            }

            set
            {
                if (this._LaunchClientVisible != value)
                {
                    this._LaunchClientVisible = value;
                    this.OnPropertyChanged("LaunchClientVisible");
                }
            }
        }

        #endregion

        #region INPC Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when no binding has subscribed yet.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INPC Implementation

        #region Private Helpers

        private void BuildLaunchLabel()
        {
            // The resource text is a composite format, and its first placeholder receives the
            // package Id.
            LaunchLabel = string.Format(Resources.FinishLaunchClientLabel, _MainViewModel.ClientPackage.Id);
        }
        #endregion
    }
}
