using System;
using System.Windows.Input;
using DPServerAuthConfig.ViewModel;

namespace Daltemex.Controls.Commands
{
    /// <summary>
    /// Typed ICommand that forwards to delegates, with CanExecuteChanged held through weak
    /// references so subscribers are not kept alive by the command.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;
        private bool _isActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="executeMethod">The execute method.</param>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="executeMethod">The execute method.</param>
        /// <param name="canExecuteMethod">The can execute method.</param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            // Only both delegates being null is rejected; a command with only a can-execute check
            // is allowed, and then Execute does nothing.
            if ((executeMethod == null) && (canExecuteMethod == null))
            {
                throw new ArgumentNullException("executeMethod", "Delegates cannot be null");
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(T parameter)
        {
            // When no predicate is given, the command can always execute.
            return (canExecuteMethod == null || canExecuteMethod(parameter));
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(T parameter)
        {
            if (executeMethod != null)
            {
                executeMethod(parameter);
            }
        }

        /// <summary>
        /// Fires the <see cref="DelegateCommand&lt;T&gt;.CanExecuteChanged"/> event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Notifies only the subscribers that are still alive; callers must raise it
            // themselves, as nothing here hooks into WPF requery.
            WeakEventHandlerManager.CallWeakReferenceHandlers(this, _canExecuteChangedHandlers);
        }

        /// <summary>
        /// Fires the <see cref="DelegateCommand&lt;T&gt;.IsActiveChanged"/> event.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
            EventHandler handler = IsActiveChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises <see cref="ICommand.CanExecuteChanged"/> on the UI thread so every 
        /// command invoker can requery <see cref="ICommand.CanExecute"/> to check if the
        /// <see cref="DelegateCommand{T}"/> can execute.<br />
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

        #region ICommand Members
        private System.Collections.Generic.List<System.WeakReference> _canExecuteChangedHandlers;
        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are stored as weak references with a starting list size of 2, so a
            // subscriber that is only referenced here can be collected.
            add { WeakEventHandlerManager.AddWeakReferenceHandler(ref this._canExecuteChangedHandlers, value, 2); }
            remove { WeakEventHandlerManager.RemoveWeakReferenceHandler(this._canExecuteChangedHandlers, value); }
        }

        bool ICommand.CanExecute(object parameter)
        {
            // The untyped parameter is cast directly, so a null parameter with a value-type T, or
            // a mismatched type, throws here.
            return CanExecute((T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute((T)parameter);
        }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether this command is active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // The event is raised only on a real change, so setting the same value twice does
                // not notify.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        /// <summary>
        /// Raised when <see cref="IsActive"/> changes.
        /// </summary>
        public event EventHandler IsActiveChanged;
    }
}
