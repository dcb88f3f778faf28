/*
 * Decides whether a property editor is enabled, based on a PropertyWrapper passed as the first
 * bound value and the current selection held by its Manager. For a MultiplePropertyWrapper editing
 * a zone Source property, the answer depends on there being one selected item and that item's
 * property type. Other properties on such a wrapper take the wrapper's Enabled flag. In every
 * other case, a selected zone whose renderer matches its own zone kind forces true, and otherwise
 * Enabled decides.
 */
namespace Daltemex.Presentation.Design
{
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;

    public class EnableIsEditableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two bound values, or a first value that is not a PropertyWrapper,
            // control reaches the final return and the editor stays enabled.
            if (values.Length > 1)
            {
                var wrapper = values[0] as PropertyWrapper;

                if (wrapper != null)
                {
                    if (wrapper is MultiplePropertyWrapper)
                    {

                        if (wrapper.Property == WebZone.SourceProperty || wrapper.Property == WebZoneModern.SourceProperty)
                        {
                            // With zero or several items selected, the Source editor is disabled.
                            // With exactly one item whose property type is not Content, control
                            // drops through to the renderer scan below.
                            if (wrapper.Manager.SelectedItems.Count == 1)
                            {
                                var type = wrapper.Manager.GetPropertyType(wrapper.Manager.SelectedItems[0], wrapper.Property);

                                if (type == PropertyType.Content)
                                {
                                    return wrapper.Enabled;
                                }
                            }
                            else
                            {
                                return false;
                            }
                            
                        }
                        else
                        {
                            return wrapper.Enabled;
                        }
                    }

                    // The scan runs for every non-multiple wrapper, and for a single non-Content
                    // Source selection. The first match returns true regardless of Enabled, and an
                    // empty selection falls straight to Enabled.
                    foreach (var zone in wrapper.Manager.SelectedItems)
                    {
                        var webZone = zone as WebZone;
                        var webZoneModern = zone as WebZoneModern;
                        if (webZone != null)
                        {
                            if (webZone.WebRenderer == WebRendererType.Classic)
                            {
                                return true;
                            }
                        }
                        else if (webZoneModern != null)
                        {
                            if (webZoneModern.WebRenderer == WebRendererType.Modern)
                            {
                                return true;
                            }
                        }

                    }

                    return wrapper.Enabled;
                }
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
