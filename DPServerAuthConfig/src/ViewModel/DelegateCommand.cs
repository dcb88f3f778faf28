namespace DPServerAuthConfig.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    /// <summary>
    /// This class allows delegating the commanding logic to methods passed as parameters,
    /// and enables a View to bind commands to objects that are not part of the element tree.
    /// </summary>
    /// <typeparam name="T">Type of the parameter passed to the delegates</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            // Throws only when both delegates are null. A null execute makes Execute a no-op, and
            // a null canExecute means always enabled.
            if (executeMethod == null && canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Delegates cannot be null");
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Method to determine if the command can be executed
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        /// <summary>
        /// Execution of the command
        /// </summary>
        public void Execute(T parameter)
        {
            if (executeMethod != null)
            {
                executeMethod(parameter);
            }
        }
        #endregion

        /// <summary>
        /// Handlers kept here are reached by RaiseCanExecuteChanged. The same handlers also sit on
        /// CommandManager.RequerySuggested.
        /// </summary>
        private List<WeakReference> _canExecuteChangedHandlers;
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Using helper class WeakEventHandlerManager with "this._canExecuteChangedHandlers" and 
                // "value" as arguments.
                // Helps using weak references in the CanExecuteChanged event handling.
                WeakEventHandlerManager.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
                // Also subscribing to RequerySuggested lets WPF's global requery re-check
                // CanExecute, not just RaiseCanExecuteChanged.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                // Removal mirrors add, taking the handler out of both places.
                WeakEventHandlerManager.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
                CommandManager.RequerySuggested -= value;
            }
        }

        public event EventHandler IsActiveChanged;

        #region Protected Methods

        protected virtual void OnCanExecuteChanged()
        {
            // Notifies only the handlers in the weak list. RequerySuggested subscribers hear it
            // only through WPF's own requery.
            WeakEventHandlerManager.CallWeakReferenceHandlers(this, _canExecuteChangedHandlers);
        }

        protected virtual void OnIsActiveChanged()
        {
            if (IsActiveChanged != null)
            {
                IsActiveChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// CanExecute does not consult IsActive. It only raises IsActiveChanged on a real change.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if(_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        /// <summary>
        /// Raises the CanExecuteChaged event
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }
        #endregion

        #region ICommand Members

        ///<summary>
        ///Defines the method that determines whether the command can execute in its current state.
        ///</summary>
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        ///<returns>
        ///true if this command can be executed; otherwise, false.
        ///</returns>
        bool ICommand.CanExecute(object parameter)
        {
            // Casting a null parameter to a non-nullable value type T throws
            // NullReferenceException. A parameter of another type throws InvalidCastException.
            return CanExecute((T)parameter);
        }

        ///<summary>
        ///Defines the method to be called when the command is invoked.
        ///</summary>
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        void ICommand.Execute(object parameter)
        {
            // The same cast rules apply as for CanExecute.
            Execute((T)parameter);
        }

        #endregion

        readonly Func<T, bool> canExecuteMethod;
        readonly Action<T> executeMethod;
        private bool _isActive;
    }
}
