/*
 * Backs the player selection dialog. On construction it hands itself to the view as its Model. It
 * exposes the Players list and the selected PlayerFolder for binding. OKCommand is enabled only
 * while a player is selected, and running it closes the view with a true result.
 */
using Daltemex.Controls.Commands;
using System.ComponentModel;
using System.Windows.Input;

namespace Daltemex.Presentation.Players
{
    public sealed class SelectPlayerViewModel : ISelectPlayerViewModel, INotifyPropertyChanged
    {

        #region public

        public System.Collections.IEnumerable Players
        {
            get
            {
                return _Players;
            }
            set
            {
                // The comparison is by reference, so assigning the same collection with changed
                // contents raises no notification.
                if (_Players != value)
                {
                    _Players = value;
                    OnPropertyChanged("Players");
                }
            }
        }

        public ISelectPlayerView View { get; private set; }

        public PlayerFolder SelectedPlayer
        {
            get
            {
                return _SelectedPlayer;
            }
            set
            {
                if (_SelectedPlayer != value)
                {
                    _SelectedPlayer = value;
                    OnPropertyChanged("SelectedPlayer");
                    // Re-querying the command keeps the OK button in step with the selection;
                    // without it, the button would keep its old enabled state.
                    _OKCommand.RaiseCanExecuteChanged();
                }
            }
        }

        object ISelectPlayerViewModel.SelectedPlayer
        {
            get
            {
                return this.SelectedPlayer;
            }
            set
            {
                // A value that isn't a PlayerFolder becomes null, which clears the selection and
                // disables OK.
                this.SelectedPlayer = value as PlayerFolder;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand OKCommand
        {
            get
            {
                return _OKCommand;
            }
        }

        #endregion

        #region internals

        public SelectPlayerViewModel(ISelectPlayerView view)
        {
            // The command is created before the view gets its Model, so bindings that read
            // OKCommand find it.
            _OKCommand = new DelegateCommand<object>(ExecuteOK, CanExecuteOK);
            View = view;

            // Assigning Model sets the view's DataContext, so bindings see this object from here
            // on.
            this.View.Model = this;
        }

        #endregion

        #region private

        System.Collections.IEnumerable _Players;
        DelegateCommand<object> _OKCommand;
        PlayerFolder _SelectedPlayer;

        bool CanExecuteOK(object parameter)
        {
            return this.SelectedPlayer != null;
        }

        void ExecuteOK(object parameter)
        {
            View.Close(true);
        }

        void OnPropertyChanged(string property)
        {
            var _temp = PropertyChanged;
            if (_temp != null)
                _temp(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
