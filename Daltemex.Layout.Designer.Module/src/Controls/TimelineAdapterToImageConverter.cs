/*
 * Turns a TimelineAdapter into the small icon shown for its row. Zone rows pick the icon by zone
 * type, web zone types use icons from the web folder, and nested group rows use the group icon.
 * The canvas, animation timelines and values that are not adapters give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Zones;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Presentation.Design.Controls
{
    internal class TimelineAdapterToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimelineAdapter ta = value as TimelineAdapter;
            if (ta != null)
            {
                // The zone type name doubles as the resource name, with "_Small" added at the end.
                if (ta.TimelineType == TimelineType.Zone)
                {
                    var imageName = ((ta.Timeline as ZoneTimeline).Zone.ZoneType).ToString();

                    if (String.Compare((((ta.Timeline as ZoneTimeline).Zone.ZoneType).ToString()), "WebZone", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        imageName = "IE";

                        return ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/" + imageName + "_Small");
                    }
                    if (String.Compare((((ta.Timeline as ZoneTimeline).Zone.ZoneType).ToString()), "WebZoneModern", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The icon depends on whether the renderer's name starts with "Gecko",
                        // ignoring case.
                        imageName=(((ta.Timeline as ZoneTimeline).Zone) as WebZoneModern).WebRenderer.ToString().StartsWith("Gecko", StringComparison.OrdinalIgnoreCase) ? "FireFox" : "Chromium";

                        return ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Web/" + imageName + "_Small");
                    }
                    return ImageDpiHelper.GetImageResourse("Common/Zones/" + imageName + "_Small");
                }

                // Only groups that have a parent zone get an icon; the canvas root gets none.
                if (ta.TimelineType == TimelineType.Group)
                {
                    var zoneTimeline = ta.Timeline as ZoneTimeline;
                    if (zoneTimeline.Zone.Parent != null)
                        return ImageDpiHelper.GetImageResourse("Common/Zones/GroupZone_Small");
                }



            }
            return null;
        }

        /// <summary>
        /// One-way only: converting back always gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
