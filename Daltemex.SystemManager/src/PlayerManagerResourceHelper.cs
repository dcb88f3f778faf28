/*
 * Loads PlayersEditorResources.xaml from the Daltemex.PlayerView.Common assembly on the first read
 * of EditorResources and reuses it. If the cast yields null, the field stays empty and the next
 * read retries.
 */
using System.Windows;

namespace Daltemex.SystemManager
{
	internal static class PlayerManagerResourceHelper
    {
		private const string ResourceLocation = "/Daltemex.PlayerView.Common;Component/PlayersEditorResources.xaml";

        private static ResourceDictionary _editorDictionary;

		public static ResourceDictionary EditorResources
		{
			get
			{
				if (_editorDictionary == null)
				{
					_editorDictionary = Application.LoadComponent(new System.Uri(ResourceLocation, System.UriKind.Relative)) as ResourceDictionary;
				}
				return _editorDictionary;
			}
		}
	}
}
