/*
 * Picks the editor template for a property row by asking the editor template cache for the
 * template of its dependency property, whether the row is a PropertyWrapper or a
 * SceneElementProperty; rows without a property get the base selector's result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls
{
    public sealed class PropertyEditorTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            PropertyWrapper wrapper = item as PropertyWrapper;
            if (wrapper != null && wrapper.Property != null)
            {
                return EditorTemplateCache.GetTemplate(wrapper.Property);
            }
            SceneElementProperty elementProperty = item as SceneElementProperty;
            if (elementProperty != null && elementProperty.Property != null)
            {
                return EditorTemplateCache.GetTemplate(elementProperty.Property);
            }
            return base.SelectTemplate(item, container);
        }
    }
}
