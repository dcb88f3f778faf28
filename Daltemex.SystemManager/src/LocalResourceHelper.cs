/*
 * Lazily loads the dialogs' Resources.xaml dictionary and caches it, and also caches the
 * DefaultGroupDescription template looked up from that dictionary.
 */
using System.Windows;

namespace Daltemex.SystemManager
{
	internal static class LocalResourceHelper
    {
		private const string ResourceLocation = "/Daltemex.System.Manager.Module;Component/Dialogs/Resources.xaml";
		private static ResourceDictionary _resourceDictionary;
		private static DataTemplate _defaultGroupDescriptionTemplate;

		/// <summary>
		/// The ?? assignment keeps the first non-null result. If the key yields no DataTemplate,
		/// the field stays null and the lookup repeats on every read.
		/// </summary>
		public static DataTemplate DefaultGroupDescriptionTemplate => _defaultGroupDescriptionTemplate ?? (_defaultGroupDescriptionTemplate = Resources["DefaultGroupDescription"] as DataTemplate);

		public static ResourceDictionary Resources
		{
			get
			{
				if (_resourceDictionary == null)
				{
					_resourceDictionary = Application.LoadComponent(new System.Uri(ResourceLocation, System.UriKind.Relative)) as ResourceDictionary;
				}
				return _resourceDictionary;
			}
		}
	}
}
