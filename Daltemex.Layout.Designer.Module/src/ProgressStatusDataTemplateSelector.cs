/*
 * Chooses the shared UploadProgressTemplate resource for PublishProgress items; any other item
 * falls back to the base selector's choice.
 */
using Daltemex.Data;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design
{
    public sealed class ProgressStatusDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PublishProgress)
            {
                return ResourceHelper.Resources["UploadProgressTemplate"] as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
