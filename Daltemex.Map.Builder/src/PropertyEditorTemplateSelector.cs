/*
 * Chooses the editor template for one property row. A PropertyWrapper whose Property is one of a
 * few specific MapPoint or MapLink properties gets a named template from
 * PropertyResourceHelper.Resources. Any other wrapped property gets its template from
 * EditorTemplateCache. Only items that are not wrappers, or wrappers with no property, fall back
 * to the base selector.
 */
using System.Windows.Controls;
using System.Windows;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Wayfinding.Data;

namespace Daltemex.MapBuilder {
    public sealed class PropertyEditorTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            PropertyWrapper wrapper = item as PropertyWrapper;
            if(wrapper != null && wrapper.Property != null) {
                // Status on either a MapPoint or a MapLink shares the "RouteStatus" editor.
                if(wrapper.Property == MapPoint.StatusProperty || wrapper.Property == MapLink.StatusProperty) {
                    // A key whose resource is not a DataTemplate makes this return null rather
                    // than fall through to the later checks.
                    return PropertyResourceHelper.Resources["RouteStatus"] as DataTemplate;
                }
            }
            if(wrapper != null && wrapper.Property != null && wrapper.Property == MapLink.DirectionProperty) {
                return PropertyResourceHelper.Resources["RouteDirection"] as DataTemplate;
            }
            if(wrapper != null && wrapper.Property != null && wrapper.Property == MapPoint.TypeProperty) {
                return PropertyResourceHelper.Resources["MapPointType"] as DataTemplate;
            }
            if(wrapper != null && wrapper.Property != null && wrapper.Property == MapPoint.CoordinatesProperty) {
                return PropertyResourceHelper.Resources["MapPointCoordinates"] as DataTemplate;
            }
            if(wrapper != null && wrapper.Property != null && wrapper.Property == MapPoint.PIDProperty) {
                return PropertyResourceHelper.Resources["MapPointPID"] as DataTemplate;
            }
            if ((wrapper != null) && (wrapper.Property != null) && wrapper.Property == MapPoint.TagsProperty) {
                return PropertyResourceHelper.Resources["MapPointTags"] as DataTemplate;
            }
            if(wrapper != null && wrapper.Property != null && wrapper.Property == MapPoint.IsLockedProperty) {
                return PropertyResourceHelper.Resources["IsLocked"] as DataTemplate;
            }
            // Every wrapped property not matched above ends here, so the base selector below is
            // reached only when there is no wrapper or no property.
            if(wrapper != null && wrapper.Property != null) {
                return EditorTemplateCache.GetTemplate(wrapper.Property);
            }
            return base.SelectTemplate(item, container);
        }
    }
}
