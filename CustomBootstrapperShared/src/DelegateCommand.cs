/*
 * Wraps an action and an optional predicate as a WPF ICommand, casting each command parameter to T
 * before calling them.
 */
using System;
using System.Windows.Input;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// A command that calls the delegates it is given, for the wizard's buttons.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join CommandManager.RequerySuggested, so WPF asks CanExecute again whenever
            // it requeries commands.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run; a parameter that cannot be cast to T
            // throws.
            return canExecuteMethod == null || canExecuteMethod((T)parameter);
        }

        public void Execute(object parameter)
        {
            executeMethod((T)parameter);
        }
    }
}
