/*
 * Loads two XAML resource dictionaries by relative component URI on first use and keeps each one
 * in a static field for the rest of the process. Each getter calls Application.LoadComponent only
 * while its cache is null. If the loaded component is not a ResourceDictionary, the cache stays
 * null, the getter returns null, and the next access tries to load it again.
 */
using System;
using System.Windows;

namespace Daltemex.PlayerView.Common
{
    internal static class ResourceHelper
    {
        private const string ResourceLocation = "/Daltemex.PlayerView.Common;Component/PlayersEditorResources.xaml";

        static ResourceDictionary _EditorDictionary;
        public static ResourceDictionary Resources
        {
            get
            {
                if (_EditorDictionary == null)
                {
                    _EditorDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
                }

                return _EditorDictionary;
            }
        }
    }

    internal static class ControlResourceHelper
    {
        /// <summary>
        /// This URI points into the Daltemex.Controls assembly, not the assembly this class lives
        /// in.
        /// </summary>
        private const string ResourceLocation = "/Daltemex.Controls;Component/ControlResources.xaml";

        static ResourceDictionary _editorDictionary;
        public static ResourceDictionary Resources
        {
            get
            {
                if (_editorDictionary == null)
                    _editorDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;

                return _editorDictionary;
            }
        }
    }
}
