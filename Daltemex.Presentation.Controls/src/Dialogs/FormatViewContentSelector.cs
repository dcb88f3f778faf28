using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls.Dialogs
{
    /// <summary>
    /// A TEmplate Selector for the View Content that gets bound to the
    /// Child forms of the Data Format Dialog.
    /// </summary>
    public class FormatViewContentSelector : DataTemplateSelector
    {

        /// <summary>
        /// Selects the view template for the given format descriptor view model.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only a FrameworkElement container can look up resources, and only an
            // IFormatDescriptorViewModel item carries a format kind. Anything else falls through
            // to the base selector.
            FrameworkElement fe = container as FrameworkElement;
            DataTemplate template = null;
            IFormatDescriptorViewModel descViewMod = item as IFormatDescriptorViewModel;

            if (fe != null && descViewMod != null)
            {
                switch (descViewMod.DataFormatKind)
                {
                    case DataFormatDescriptorKind.Currency:
                        // FindResource throws when the key is not found from the container up
                        // through the application resources, so every key used here must be
                        // defined.
                        template = fe.FindResource("formatCurrencyView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.CustomDateTime:
                        template = fe.FindResource("formatCustDateTimeView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.CustomNumeric:
                        template = fe.FindResource("formatCustNumView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.DateTime:
                        template = fe.FindResource("formatDateTimeView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.General:
                        template = fe.FindResource("formatGeneralView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.Numeric:
                        template = fe.FindResource("formatNumericView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.Percentage:
                        template = fe.FindResource("formatPercentageView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.Scientific:
                        template = fe.FindResource("formatScientificView") as DataTemplate;
                        break;
                    case DataFormatDescriptorKind.Text:
                        template = fe.FindResource("formatTextView") as DataTemplate;
                        break;
                    // Kinds not listed here get the General view, the same as General.
                    default:
                        template = fe.FindResource("formatGeneralView") as DataTemplate;
                        break;
                }
            }

            // passed all checks so return the result from the base implemenentation
            // this may be null in which case the DataPresenter will use a DataTemplate
            // definition from the Application wide or Local Resource collection if
            // one can be found with the appropriate keywords defined
            if (template == null)
            {
                template = base.SelectTemplate(item, container);
            }

            return template;
        }
    }
}
