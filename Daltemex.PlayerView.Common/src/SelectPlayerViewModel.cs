/*
 * View model for the player picker. It holds the player list and the chosen player, enables OK
 * only when a player is chosen, and on OK closes its view with true. The constructor sets itself
 * as the view's Model, so the view and the model reference each other.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;
using Daltemex.Controls.Commands;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// <para><b>View Model</b></para>
    /// 
    /// <para>This component handles My View View Model</para>
    /// 
    /// </summary>
    public sealed class SelectPlayerViewModel : ISelectPlayerViewModel, INotifyPropertyChanged
    {
        private IEnumerable _Players;
        private DelegateCommand<object> _OKCommand;

        private PlayerFolder _SelectedPlayer;

        public IEnumerable Players
        {
            get
            {
                return this._Players;
            }
            set
            {
                // Compares references, so assigning the same collection again raises no event.
                if (this._Players != value)
                {
                    this._Players = value;
                    this.OnPropertyChanged("Players");
                }
            }
        }

        public PlayerFolder SelectedPlayer
        {
            get
            {
                return this._SelectedPlayer;
            }
            set
            {
                // Each change re-queries the OK command so bound controls enable or disable with
                // the selection.
                if (this._SelectedPlayer != value)
                {
                    this._SelectedPlayer = value;
                    this.OnPropertyChanged("SelectedPlayer");
                    this._OKCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ISelectPlayerView View
        {
            get;
            private set;
        }

        public ICommand OKCommand
        {
            get
            {
                return this._OKCommand;
            }
        }

        public SelectPlayerViewModel(ISelectPlayerView view)
        {
            // The command is created first because the SelectedPlayer setter dereferences
            // _OKCommand, which must exist before any selection arrives.
            this._OKCommand = new DelegateCommand<object>(this.ExecuteOK, this.CanExecuteOK);

            View = view;
            View.Model = this;
        }

        private bool CanExecuteOK(object parameter)
        {
            return !(this.SelectedPlayer == null);
        }

        private void ExecuteOK(object parameter)
        {
            View.Close(true);
        }

        private void OnPropertyChanged(string property)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if the last subscriber detaches in between.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
