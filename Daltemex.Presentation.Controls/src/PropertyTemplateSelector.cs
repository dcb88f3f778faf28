/*
 * Chooses the row template for items in the property list by item type. PropertyWrapper,
 * SceneElementProperty, ZoneSceneElement and AmbientLightSceneElement each map to a named template
 * in the shared Resources.xaml dictionary, and anything else goes to the base selector. Each
 * template is looked up on first use and then held in its own field.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.Media3D;

namespace Daltemex.Presentation.Controls
{
    public sealed class PropertyTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _PropertyWrapperTemplate;
        private DataTemplate _SceneElementTemplate;
        private DataTemplate _ZoneSceneElementTemplate;
        private DataTemplate _AmbientLightSceneElementTemplate;

        private DataTemplate PropertyWrapperTemplate
        {
            get
            {
                // A missing key, or a resource that is not a DataTemplate, leaves the field null,
                // so the lookup is repeated on every later call; the other three getters behave
                // the same way.
                if (_PropertyWrapperTemplate == null)
                {
                    _PropertyWrapperTemplate = ResourceHelper.Resources["PropertyWrapperTemplate"] as DataTemplate;
                }
                return _PropertyWrapperTemplate;
            }
        }

        private DataTemplate SceneElementTemplate
        {
            get
            {
                if (_SceneElementTemplate == null)
                {
                    _SceneElementTemplate = ResourceHelper.Resources["SceneElementPropertyTemplate"] as DataTemplate;
                }
                return _SceneElementTemplate;
            }
        }

        private DataTemplate ZoneSceneElementTemplate
        {
            get
            {
                if (_ZoneSceneElementTemplate == null)
                {
                    _ZoneSceneElementTemplate = ResourceHelper.Resources["ZoneSceneElementTemplate"] as DataTemplate;
                }
                return _ZoneSceneElementTemplate;
            }
        }

        private DataTemplate AmbientLightSceneElementTemplate
        {
            get
            {
                if (_AmbientLightSceneElementTemplate == null)
                {
                    _AmbientLightSceneElementTemplate = ResourceHelper.Resources["AmbientLightSceneElementTemplate"] as DataTemplate;

                }
                return _AmbientLightSceneElementTemplate;
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            PropertyWrapper wrapper = item as PropertyWrapper;
            if (wrapper != null)
            {
                return PropertyWrapperTemplate;
            }
            SceneElementProperty sceneElementProperty = item as SceneElementProperty;
            if (sceneElementProperty != null)
            {
                return SceneElementTemplate;
            }
            // The checks run in order and the first match wins, so an item that is both a
            // ZoneSceneElement and an AmbientLightSceneElement gets the zone template.
            ZoneSceneElement zoneElement = item as ZoneSceneElement;
            if (zoneElement != null)
            {
                return ZoneSceneElementTemplate;
            }
            AmbientLightSceneElement ambientElement = item as AmbientLightSceneElement;
            if (ambientElement != null)
            {
                return AmbientLightSceneElementTemplate;
            }
            // Unmatched items get the base DataTemplateSelector result, which is null.
            return base.SelectTemplate(item, container);
        }
    }
}
