using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.Properties;

namespace Daltemex.Controls
{
    /// <summary>
    /// Picks the header template of the property window's groups: the metadata group (GroupName.Metadata), which the
    /// players' and items' property dialogs add after their own groups, and the others get the default group header.
    /// </summary>
    public class MetadataHeaderTemplateSelector : DataTemplateSelector
    {
        /// <summary>The names of the groups the dialogs share.</summary>
        public static class GroupName
        {
            public static string Metadata
            {
                get { return Resources.MoxieCommon_Metadata; }
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return ResourceManager.Resources["DefaultHeaderTemplate"] as DataTemplate;
        }
    }
}
