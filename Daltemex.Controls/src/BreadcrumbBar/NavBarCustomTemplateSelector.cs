using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;

namespace Daltemex.Controls.BreadcrumbBar
{
    /// <summary>
    /// Template selector whose folder/item template is set from markup through the property below.
    /// </summary>
    public class NavBarCustomTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FolderOrItemTemplate { get; set; }

        public DataTemplate CellOrMetadataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var fe = container as FrameworkElement;

            if (item is BackboneDataFolder || item is BackboneDataItem)
            {
                if (fe != null)
                {
                    // This returns null if the property was never set, which leaves the item with
                    // no template.
                    return FolderOrItemTemplate;
                }
            }
            else
            {
                // Cells, ranges, metadata fields and any other entry take the cell template.
                return CellOrMetadataTemplate;
            }
            // A folder or item whose container is not a FrameworkElement defers to the base
            // selector.
            return base.SelectTemplate(item, container);
        }
    }
}
