/*
 * Runs a parameterless action as a command that is always enabled, ignores its command parameter,
 * and refuses a null action when it is built.
 */
using System;
using System.Windows.Input;

namespace Daltemex.QuickLink.Configuration.Helpers
{
    /// <summary>
    /// A command that runs an action; it can always run.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
        }

        /// <summary>
        /// Handlers are dropped because the enabled state never changes, so nothing ever raises
        /// this event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
