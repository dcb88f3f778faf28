/*
 * Lets the user build a list of new player ids by typing single ids, generating numbered series or
 * removing selected entries, and commits the list on OK. The window uses the model as its
 * DataContext, and every button handler acts on that one model.
 */
using System;
using System.Linq;
using System.Windows;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Inserts new player ids (the ribbon's Insert New Player ID): ids are typed (DialogPlayerID) or generated as a
    /// numbered series (DialogPlayerIDGenerate) into the model's list; OK adds them to the data server.
    /// </summary>
    public partial class NewPlayerID : Window
    {
        private readonly PlayerIdViewModel _Model;

        public NewPlayerID(Window owner, PlayerIdViewModel viewModel)
        {
            // Checked before InitializeComponent, so no window is built for a missing model.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            InitializeComponent();
            if (owner != null)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            Title = Properties.Resources.NewPlayerIdTitle;
            _Model = viewModel;
            DataContext = viewModel;
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new DialogPlayerID(this, PlayerIDAction.Add, _Model.TakenPlayerIDs()) { Title = Properties.Resources.PlayerIDAddTitle };
            // A refused id brings a warning, then a fresh dialog that keeps the refused text and
            // recomputes the taken ids, because a closed window can't be shown again. Cancelling
            // ends the loop.
            while (dialog.ShowDialog() == true)
            {
                if (_Model.AddPlayerID(dialog.PlayerID))
                {
                    return;
                }
                MessageBox.Show(this, Properties.Resources.PlayerIDDuplicate, Properties.Resources.PlayerIDDuplicateTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                var playerID = dialog.PlayerID;
                dialog = new DialogPlayerID(this, PlayerIDAction.Add, _Model.TakenPlayerIDs()) { Title = Properties.Resources.PlayerIDAddTitle, PlayerID = playerID };
            }
        }

        private void ButtonGenerate_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new DialogPlayerIDGenerate { Owner = this, Title = Properties.Resources.PlayerIDGenerateTitle };
            if (dialog.ShowDialog() == true)
            {
                // An empty spin counts as 0, so a count of 0 lists nothing. With 3 digits, start
                // 998 and count 5, the model lists 998 and 999, then stops at 1000.
                _Model.GeneratePlayerIDs(dialog._PrefixPlayerID.Text, (int)dialog._SpinNumberOfDigits.Value.GetValueOrDefault(),
                    (int)dialog._SpinStartingNumber.Value.GetValueOrDefault(), (int)dialog._SpinNumberOfIds.Value.GetValueOrDefault());
            }
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because removing items from the bound list changes
            // SelectedItems while it is enumerated.
            foreach (var playerID in _ListPlayerIDs.SelectedItems.Cast<string>().ToList())
            {
                _Model.PlayerIDs.Remove(playerID);
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Saving before closing sends the ids to the data server and empties the list.
            _Model.Save();
            DialogResult = true;
        }
    }
}
