using System;
using System.Windows.Input;

namespace Daltemex.QuickLink.Configuration.Helpers
{
    /// <summary>
    /// Its a derivation of ICommand. Implements ICommand, by the viewmodels will be able to handle its complete functions
    /// as like Execute and CanEecute
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields
        /// <summary>
        /// Invoked unconditionally by Execute, so it must not be null.
        /// </summary>
        private readonly Action<object> _handler;
        /// <summary>
        /// Starts false, so a new command reports it cannot execute until IsEnabled is set to true.
        /// </summary>
        private bool _isEnabled;
        #endregion

        #region Constructor
        public RelayCommand(Action<object> handler)
        {
            _handler = handler;
        }
        #endregion

        #region Public Properties 

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Raising CanExecuteChanged only on a real change avoids needless re-queries by
                // bound controls.
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is ignored; enablement comes only from IsEnabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return IsEnabled;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _handler(parameter);
        }
        #endregion
    }
}
