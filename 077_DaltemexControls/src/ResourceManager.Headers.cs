using System.Windows;

namespace Daltemex.Controls
{
    public static partial class ResourceManager
    {
        /// <summary>The property window's plain group header (046's script properties).</summary>
        public static DataTemplate DefaultHeaderTemplate
        {
            get { return Resources["DefaultHeaderTemplate"] as DataTemplate; }
        }
    }
}
