using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// The header of each group of a property window that shows metadata fields: the group's name (the shared default
    /// header). GroupName.Metadata names the group of the user's metadata fields.
    /// </summary>
    public class MetadataHeaderTemplateSelector : DataTemplateSelector
    {
        public static class GroupName
        {
            public const string Metadata = "Metadata";
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CollectionViewGroup)
            {
                return ResourceManager.Resources["DefaultHeaderTemplate"] as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
