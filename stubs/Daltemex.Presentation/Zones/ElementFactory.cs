// Stand-in for the layout engine's zone factory (Daltemex.Presentation.ElementFactory): the kind of zone a designer
// inserts and the property values a new zone of it starts with; Build creates the zone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation
{
    public class ElementFactory
    {
        static readonly Dictionary<Daltemex.Presentation.Zones.ZoneType, System.Type> _ZoneClasses = new Dictionary<Daltemex.Presentation.Zones.ZoneType, System.Type>
        {
            { Daltemex.Presentation.Zones.ZoneType.Chart, typeof(ChartZone) },
            { Daltemex.Presentation.Zones.ZoneType.GanttChartZone, typeof(ChartZone) },
            { Daltemex.Presentation.Zones.ZoneType.Clock, typeof(ClockZone) },
            { Daltemex.Presentation.Zones.ZoneType.Directory, typeof(DirectoryZone) },
            { Daltemex.Presentation.Zones.ZoneType.Gauge, typeof(GaugeZone) },
            { Daltemex.Presentation.Zones.ZoneType.Group, typeof(ContainerZone) },
            { Daltemex.Presentation.Zones.ZoneType.Image, typeof(ImageZone) },
            { Daltemex.Presentation.Zones.ZoneType.Layout, typeof(LayoutZone) },
            { Daltemex.Presentation.Zones.ZoneType.Map, typeof(MapZone) },
            { Daltemex.Presentation.Zones.ZoneType.Media, typeof(MediaZone) },
            { Daltemex.Presentation.Zones.ZoneType.Pdf, typeof(PdfZone) },
            { Daltemex.Presentation.Zones.ZoneType.Playlist, typeof(PlaylistZone) },
            { Daltemex.Presentation.Zones.ZoneType.QRCode, typeof(QRCodeZone) },
            { Daltemex.Presentation.Zones.ZoneType.Shape, typeof(ShapeZone) },
            { Daltemex.Presentation.Zones.ZoneType.Table, typeof(TableZone) },
            { Daltemex.Presentation.Zones.ZoneType.Text, typeof(TextZone) },
            { Daltemex.Presentation.Zones.ZoneType.VideoCapture, typeof(VideoCapture64Zone) },
            { Daltemex.Presentation.Zones.ZoneType.Web, typeof(WebZone) },
            { Daltemex.Presentation.Zones.ZoneType.WebModern, typeof(WebZoneModern) },
        };

        readonly Dictionary<DependencyProperty, object> _Values = new Dictionary<DependencyProperty, object>();

        /// <summary>A factory for XAML (the designer's insert buttons): the kind is set through Type.</summary>
        public ElementFactory()
        {
        }

        public ElementFactory(ZoneType type)
        {
            Type = type;
        }

        /// <summary>The kind of zone built.</summary>
        public ZoneType Type { get; set; }

        /// <summary>The name new zones of this kind are named after (followed by a number).</summary>
        public string ZoneType
        {
            get { return Type.ToString(); }
        }

        /// <summary>The values a new zone starts with.</summary>
        public IDictionary<DependencyProperty, object> Values
        {
            get { return _Values; }
        }

        public void SetValue(DependencyProperty property, object value)
        {
            if (property == null)
                throw new ArgumentNullException("property");
            _Values[property] = value;
        }

        public void RemoveValue(DependencyProperty property)
        {
            if (property != null)
                _Values.Remove(property);
        }

        public object GetValue(DependencyProperty property)
        {
            object value;
            return property != null && _Values.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>A new zone of the kind with the factory's values (the values its class does not own are left out).</summary>
        public BaseZone Build()
        {
            System.Type zoneClass;
            if (!_ZoneClasses.TryGetValue(Type, out zoneClass))
                zoneClass = typeof(BaseZone).Assembly.GetType("Daltemex.Presentation.Zones." + Type + (Type.ToString().EndsWith("Zone", StringComparison.Ordinal) ? "" : "Zone"), false);
            if (zoneClass == null || zoneClass.IsAbstract || !typeof(BaseZone).IsAssignableFrom(zoneClass))
                throw new NotSupportedException("No zone of the kind " + Type + " can be built.");
            var zone = (BaseZone)Activator.CreateInstance(zoneClass);
            foreach (var pair in _Values)
            {
                if (!pair.Key.OwnerType.IsAssignableFrom(zoneClass) && System.ComponentModel.DependencyPropertyDescriptor.FromProperty(pair.Key, zoneClass) == null)
                    continue;
                var freezable = pair.Value as Freezable;
                zone.SetValue(pair.Key, freezable != null ? freezable.Clone() : pair.Value);
            }
            return zone;
        }

        public ElementFactory Clone()
        {
            var clone = new ElementFactory(Type);
            foreach (var pair in _Values)
                clone._Values[pair.Key] = pair.Value;
            return clone;
        }
    }
}
