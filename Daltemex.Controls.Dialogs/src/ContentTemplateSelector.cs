/*
 * Picks the data template for an item: the sheet template for BackboneDataSheet items, the list
 * template for DataList items, and the base selector's choice for anything else.
 */
using System.Windows;
using System.Windows.Controls;

using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    public sealed class ContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataListTemplate { get; set; }
        public DataTemplate SheetTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackboneDataSheet)
            {
                return this.SheetTemplate;
            }
            return item is DataList ? this.DataListTemplate : base.SelectTemplate(item, container);
        }
    }
}
