using System;
using System.Collections.Generic;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>Provides arguments for zone selection change, combining info about what type of change (added/removed) and what IEnumerable of zone was affected.</summary>
    public class ZoneSelectionEventArgs : EventArgs
    {
        private IEnumerable<BaseZone> _ChangedZones;
        private ZoneSelectionChangeType _ZoneSelectionChangeType;

        /// <summary>Gets an <see cref="IEnumerable{BaseZone}"/> that contains the affected zones corresponding to the change type.</summary>
        public IEnumerable<BaseZone> ChangedZones { get { return _ChangedZones; } }

        /// <summary>Gets a <see cref="ZoneSelectionChangeType"/> value that indicates how the zone selection changed.</summary>
        public ZoneSelectionChangeType ZoneSelectionChangeType { get { return _ZoneSelectionChangeType; } }

        /// <summary>Initializes a new instance of the <see cref="ZoneSelectionEventArgs"/> class.</summary>
        /// <param name="zoneSelectionChangeType">A <see cref="ZoneSelectionChangeType"/> value that describes the selection change.</param>
        /// <param name="changedZones">An <see cref="IEnumerable{BaseZone}"/> of <see cref="BaseZone"/> that contain the zones that are affected by the change for the specified <i>zoneSelectionChangeType</i>.</param>
        public ZoneSelectionEventArgs(ZoneSelectionChangeType zoneSelectionChangeType, IEnumerable<BaseZone> changedZones)
        {
            _ZoneSelectionChangeType = zoneSelectionChangeType;
            // The sequence is kept as given and not copied, so a lazy or live collection is
            // enumerated when the handler reads it.
            _ChangedZones = changedZones;
        }
    }
}
