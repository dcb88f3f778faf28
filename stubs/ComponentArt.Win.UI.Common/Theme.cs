// Stand-in for the ComponentArt theme types (ComponentArt.Win.UI.Theme, Theming): a theme names a
// resource dictionary, and a control's style is looked up in it by the control's type. Written from
// part 003's callers.
using System;
using System.Windows;

namespace ComponentArt.Win.UI
{
    public class Theme
    {
        /// <summary>The resource dictionary that holds the theme's styles.</summary>
        public Uri Source { get; set; }
    }

    public static class Theming
    {
        /// <summary>The resource keyed by <paramref name="key"/> (a control type) in the theme's dictionary, or null.</summary>
        public static object GetResource(Theme theme, object key)
        {
            ResourceDictionary dictionary = new ResourceDictionary { Source = theme.Source };
            return dictionary.Contains(key) ? dictionary[key] : null;
        }
    }
}
