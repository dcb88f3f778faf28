using System.Windows;

namespace Daltemex.Controls
{
    public static partial class ResourceManager
    {
        /// <summary>The template of a property row (the layout designer's (044) property windows).</summary>
        public static DataTemplate PropertyItemTemplate
        {
            get { return Resources["PropertyItemTemplate"] as DataTemplate; }
        }
    }
}
