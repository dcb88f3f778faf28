/*
 * Chooses the header template for grouped items: a group whose name is a PropertyGroup gets the
 * shared default header template, and anything else falls back to the base selector's choice.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Presentation.Controls
{
    public class HeaderTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _DefaultHeaderTemplate;
        
        private DataTemplate DefaultHeaderTemplate
        {
            get
            {
                // Fetched once on first use and then reused; if the resource yields null, the
                // lookup repeats on the next call.
                if (_DefaultHeaderTemplate == null)
                {
                    _DefaultHeaderTemplate = Daltemex.Controls.ResourceManager.DefaultHeaderTemplate;
                }
                return _DefaultHeaderTemplate;
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CollectionViewGroup)
            {
                CollectionViewGroup groupDescription = (CollectionViewGroup)item;
                if (groupDescription != null && groupDescription.Name is PropertyGroup)
                {
                    return DefaultHeaderTemplate;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
