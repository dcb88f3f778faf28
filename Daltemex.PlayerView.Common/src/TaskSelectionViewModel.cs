/*
 * View model for the task selection dialog. It holds the players, the candidate tasks and the
 * chosen TaskInfo entries, and each raises PropertyChanged when it is reassigned. Its OK command
 * is enabled whenever SelectedTasks is non-null, and running it closes any attached view with
 * true. One constructor binds a view and sets itself as the view's Model; the other only copies
 * the tasks and leaves View null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Daltemex.Controls.Commands;
using Daltemex.Tasks.Common;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// <para><b>View Model</b></para>
    ///
    /// <para>This component handles Task View View Model.</para>
    ///
    /// </summary>
    public class TaskSelectionViewModel : ITaskSelectionViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private List<PlayerFolder> _players;
        private readonly DelegateCommand<object> _okCommand;
        private List<ScriptTask> _tasks;
        private List<TaskInfo> _selectedTasks;

        public ITaskSelectionView View { get; private set; }

        public ICommand OKCommand => _okCommand;

        /// <summary>
        /// The change event names "SelectedPlayers", so bindings to SelectedPlayers
        /// are refreshed.
        /// </summary>
        public List<PlayerFolder> SelectedPlayers
        {
            get
            {
                return _players;
            }

            set
            {
                // Compares references, so changing the contents of the same list raises no event.
                if (_players != value)
                {
                    _players = value;
                    OnPropertyChanged("SelectedPlayers");
                }
            }
        }

        public List<TaskInfo> SelectedTasks
        {
            get { return _selectedTasks; }
            set
            {
                if (_selectedTasks != value)
                {
                    _selectedTasks = value;
                    OnPropertyChanged("SelectedTasks");
                }
            }
        }

        private void OnPropertyChanged(string property)
        {
            PropertyChangedEventHandler propChanged = PropertyChanged;
            if (propChanged != null)
            {
                propChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public List<ScriptTask> Tasks
        {
            get { return _tasks; }
            set
            {
                if (_tasks != value)
                {
                    _tasks = value;
                    OnPropertyChanged("Tasks");
                }
            }
        }

        public TaskSelectionViewModel(ITaskSelectionView view)
        {
            // _okCommand is readonly, so each constructor creates its own command.
            _okCommand = new DelegateCommand<object>(ExecuteOk, CanExecuteOk);

            View = view;
            View.Model = this;
        }

        /// <summary>
        /// Copies the tasks into a new list. No view is attached here, so running OK has no view
        /// to close.
        /// </summary>
        public TaskSelectionViewModel(IEnumerable<ScriptTask> tasks)
        {
            _okCommand = new DelegateCommand<object>(ExecuteOk, CanExecuteOk);
            // ToList enumerates the source once into a new list; a null argument throws
            // ArgumentNullException.
            Tasks = tasks.ToList();
        }

        private bool CanExecuteOk(object parameter)
        {
            // An empty list still enables OK; only a null SelectedTasks disables it.
            return SelectedTasks != null;
        }

        private void ExecuteOk(object parameter)
        {
            // The null-conditional call does nothing when the model was built from a task list
            // with no view.
            View?.Close(true);
        }
    }
}
