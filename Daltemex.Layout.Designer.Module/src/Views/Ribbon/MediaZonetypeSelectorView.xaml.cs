/*
 * Code-behind for a media zone type selector that passes the list's selection changes on through
 * its own SelectionChanged event. Before raising the event, the list handler warns with a message
 * box when VLC is not installed and the newly picked item uses a player other than Windows or Mpv.
 * CurrentSelection reports null for disabled items, so owners reading it after the event never get
 * one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for MediaZoneTypeSelectorView.xaml
    /// </summary>
    public sealed partial class MediaZoneTypeSelectorView : UserControl
    {
        #region Events

        public event EventHandler SelectionChanged;

        #endregion

        #region Properties

        public MediaZoneTypeWrapper CurrentSelection
        {
            get
            {
                var item = _selectorMediaZoneType.SelectedItem as MediaZoneTypeWrapper;
                // A disabled item counts as no selection, so callers get null both when nothing is
                // selected and when a disabled entry is selected.
                if (item != null && !item.IsEnabled) return null;
                return _selectorMediaZoneType.SelectedItem as MediaZoneTypeWrapper;
            }
        }

        #endregion

        #region Constructor

        public MediaZoneTypeSelectorView()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void ResetSelection()
        {
            _selectorMediaZoneType.SelectedItem = null;
        }

        #region Event Handlers

        private void _selectorMediaZoneTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check runs only when an item was added, so a change that only removes the
            // selection skips the warning. Only the first added item is examined.
            if (!VlcHelper.IsVlcInstalled() && e.AddedItems.Count > 0)
            {
                var theItem = e.AddedItems[0] as MediaZoneTypeWrapper;
                // Windows and Mpv need no VLC, so any other player, such as VLC or WebStream,
                // triggers the warning. The warning does not cancel the selection, and the event
                // below is raised either way.
                if (theItem.MediaPlayer != MediaPlayerTypes.Windows
                    && theItem.MediaPlayer != MediaPlayerTypes.Mpv)
                {
                    System.Windows.Forms.MessageBox.Show("In order to add VLC media content, you must have the VLC media player(TM) installed on your computer." +
                        System.Environment.NewLine + System.Environment.NewLine +
                        "When assigning a layout containing VLC media content to a Player, ensure that the VLC media player is installed on the Player computer.",
                        "VLC Media Content",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk,
                        System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }
            }

            OnSelectionChanged();
        }

        #endregion
        #endregion

        #region Private Methods

        private void OnSelectionChanged()
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot leave a null to invoke.
            EventHandler handler = SelectionChanged;

            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        #endregion
    }
}
