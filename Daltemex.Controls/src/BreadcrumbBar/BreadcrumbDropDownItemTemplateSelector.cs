/*
 * Chooses a shared drop-down template for breadcrumb folder and item entries, and leaves every
 * other entry to the default selection.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;

namespace Daltemex.Controls.BreadcrumbBar
{
    public class BreadcrumbDropDownItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackboneDataFolder || item is BackboneDataItem)
            {

                var fe = container as FrameworkElement;
                if (fe != null)
                {
                    // FindResource searches upward from the container through its resource scopes
                    // and throws if the key is not found anywhere.
                    return (DataTemplate)fe.FindResource("BreadcrumbDefaultDropDownItemTemplate");
                }

            }

            return base.SelectTemplate(item, container);
        }

    }
}
