using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Represents the collection of style properties that correspond to the overall style settable on a zone.
    /// </summary>
    public class ZoneStyle
    {
        public struct ZoneStyleProperty
        {
            public DependencyProperty Property { get; set; }
            public object Value { get; set; }
        }
        public string Name { get; set; }
        public ImageSource ImageSource { get; set; }
        public IList<ZoneStyleProperty> PropertyValues { get; set; } 

        public static ZoneStyle CreateStyle(BaseZone zone)
        {
            // The zone argument is never read; the result has no name, image or property values.
            ZoneStyle ret = new ZoneStyle();

            return ret;
        }
        
    }
}
