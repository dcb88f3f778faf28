/*
 * Gives every PropertyWrapper item the same "PropertyWrapperTemplate" from
 * PropertyResourceHelper.Resources and leaves all other items to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.Controls;

namespace Daltemex.MapBuilder {
    public sealed class PropertyTemplateSelector : DataTemplateSelector {
        #region Private fields&properties

        private DataTemplate _PropertyWrapperTemplate;
        private DataTemplate PropertyWrapperTemplate {
            get {
                // The template is looked up once per selector instance; if the lookup yields null,
                // it is repeated on the next call.
                if(_PropertyWrapperTemplate == null) {
                    _PropertyWrapperTemplate = PropertyResourceHelper.Resources["PropertyWrapperTemplate"] as DataTemplate;
                }
                return _PropertyWrapperTemplate;
            }
        }
        #endregion

        #region Public methods
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            PropertyWrapper wrapper = item as PropertyWrapper;
            if(wrapper != null) {
                return PropertyWrapperTemplate;
            }
            return base.SelectTemplate(item, container);
        }
        #endregion
    }
}
