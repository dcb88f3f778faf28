using System;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>Provides data for a single <see cref="BaseZone"/> event.</summary>
    public class ZoneEventArgs: EventArgs
    {
        private BaseZone _Zone;

        /// <summary>Gets a reference to the <see cref="BaseZone"/> that raised the event that the current instance represents.</summary>
        public BaseZone Zone { get { return _Zone; } }

        /// <summary>Initializes a new instance of the <see cref="ZoneEventArgs"/> class.</summary>
        /// <param name="zone">The <see cref="BaseZone"/> that raised the event that the current instance represents.</param>
        public ZoneEventArgs(BaseZone zone)
        {
            _Zone = zone;
        }
    }
}
