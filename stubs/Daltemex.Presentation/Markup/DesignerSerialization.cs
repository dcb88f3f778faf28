// Stand-in for the layout engine's serialization calls the Layout Designer makes beside Serialize/Deserialize
// (Daltemex.Presentation.Markup.ZoneSerializer): a zone written and read back with the reading designer's services (its
// undo steps, copy and paste), and a data converter written for a file or data item.
using System;
using System.Linq;
using System.Windows.Data;
using Daltemex.Data;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Markup
{
    public static partial class ZoneSerializer
    {
        public static string SerializeZone(BaseZone zone)
        {
            if (zone == null)
                throw new ArgumentNullException("zone");
            return Serialize(zone);
        }

        /// <summary>Reads a zone SerializeZone wrote; it and the zones below it get the services.</summary>
        public static BaseZone DeserializeZone(string xaml, IServiceProvider services)
        {
            var zone = Deserialize(xaml, services) as BaseZone;
            if (zone == null)
                throw new Daltemex.Presentation.Data.PresentationLoadException("The text is no zone.");
            zone.Services = services;
            var container = zone as ContainerZone;
            if (container != null)
                foreach (var below in container.Descendants)
                    below.Services = services;
            return zone;
        }

        /// <summary>The converter as XAML (the local server is the one its data references are read through again).</summary>
        public static string SerializeDataConverter(IValueConverter converter, LocalBackboneServer localServer)
        {
            if (converter == null)
                throw new ArgumentNullException("converter");
            return Serialize(converter);
        }
    }
}
