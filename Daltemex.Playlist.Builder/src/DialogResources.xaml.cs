using System;
using System.Windows;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Provides the dialog resource dictionary local to the playlist module.
    /// </summary>
    static class ResourceHelper
    {
        #region Private Fields
        private const string ResourceLocation = "/Daltemex.Playlist.Builder.Module;Component/Dialogs/DialogResources.xaml";
        /// <summary>
        /// Cached after the first successful load; every later caller gets the same dictionary
        /// instance.
        /// </summary>
        private static ResourceDictionary _EditorDictionary = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the dialog resource dictionary, loading it on first use
        /// </summary>
        public static ResourceDictionary Resources
        {
            get
            {
                if (_EditorDictionary == null)
                {
                    // If the loaded component is not a ResourceDictionary the field stays null, so
                    // the load is retried on every later get.
                    _EditorDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
                }

                return _EditorDictionary;
            }
        }
        #endregion
    }

    /// <summary>
    /// Provides the Daltemex.Presentation.Controls editor resource dictionary local to the playlist module.
    /// </summary>
	static class PresentationControlsResourceHelper
    {
    	#region Private Fields
    	private const string ResourceLocation = "/Daltemex.Presentation.Controls;Component/EditorResources.xaml";
    	/// <summary>
    	/// Kept separate from the dialog cache because it loads from another assembly.
    	/// </summary>
    	private static ResourceDictionary _EditorDictionary = null;
    	#endregion

    	#region Public Properties
    	/// <summary>
    	/// Gets the editor resource dictionary, loading it on first use
    	/// </summary>
		public static ResourceDictionary Resources
		{
			get
			{
				if (_EditorDictionary == null)
				{
					// A null result is not cached, so a failed cast leads to another load attempt
					// on the next access.
					_EditorDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as
						ResourceDictionary;
				}

				return _EditorDictionary;
			}
		}
    	#endregion 
	}
}
