/*
 * Loads ControlResources.xaml from the Daltemex.Controls assembly on the first read of Resources
 * and caches it. If the loaded object is not a ResourceDictionary, the field stays null and the
 * next read loads it again.
 */
using System.Windows;

namespace Daltemex.SystemManager
{
	internal static class ControlResourceHelper
    {
		private const string ResourceLocation = "/Daltemex.Controls;Component/ControlResources.xaml";
		private static ResourceDictionary _editorDictionary;

        public static ResourceDictionary Resources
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
