using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;

namespace Daltemex.Moxie.ManageFonts
{
    /// <summary>The fonts the text zones can use (the ribbon's font list).</summary>
    public static class Fonts
    {
        /// <summary>
        /// A list that the fonts of this machine fill by name once the dispatcher runs again, so that opening the ribbon
        /// does not wait for them.
        /// </summary>
        public static ObservableCollection<FontFamily> GetAvailableFontsAsync()
        {
            var fonts = new ObservableCollection<FontFamily>();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                foreach (var family in System.Windows.Media.Fonts.SystemFontFamilies.OrderBy(f => f.Source))
                {
                    fonts.Add(family);
                }
            }));
            return fonts;
        }
    }
}
