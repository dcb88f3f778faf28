using System;

namespace Daltemex.Playlists.Builder
{
/// <summary>
/// ItemClickedEventArgs access the PlayItem the user was selected from the ToolBox.
/// </summary>
	public class ItemClickedEventArgs : EventArgs
	{
		#region Members

		/// <summary>
		/// Gets whether Item is a Playlist.
		/// </summary>
		public bool IsPlaylist
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the selected PlayItem.
		/// </summary>
		public Presentation.Playlists.PlayItem SelectedItem
		{
			get;
			private set;
		}

		#endregion	// Members

		#region Methods

		/// <summary>
		/// Initializes a new instance of ItemClickedEventArgs.
		/// </summary>
		/// <param name="selectedItem">The item selected in the ToolBox</param>
		public ItemClickedEventArgs(Presentation.Playlists.PlayItem selectedItem)
		{
			SelectedItem = selectedItem;
			// This is fixed once from the runtime type, so it does not follow any later change to
			// the item.
			IsPlaylist = selectedItem is Presentation.Playlists.Playlist;
		}

		#endregion	// Methods
	}
}
