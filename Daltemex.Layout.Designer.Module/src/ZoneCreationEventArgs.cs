using System;
using System.Windows;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>Provides arguments for an adorner grid events for zone creation.</summary>
    public class ZoneCreationEventArgs : EventArgs
    {
        private Rect _Bounds;
        private ContainerZone _Parent;

        /// <summary>Gets a <see cref="Rect"/> that contains the boundaries of the new zone.</summary>
        public Rect Bounds { get { return _Bounds; } }

        /// <summary>Gets a <see cref="ContainerZone"/> that contains the selected parent zone for the new zone.</summary>
        public ContainerZone Parent { get { return _Parent; } }

        /// <summary>Initializes a new instance of the <see cref="ZoneCreationEventArgs"/> class.</summary>
        /// <param name="parent">The selected zone to be used as the new zone's parent.</param>
        /// <param name="bounds">A <see cref="Rect"/> that contains the boundaries of the new zone to be created.</param>
        public ZoneCreationEventArgs(ContainerZone parent, Rect bounds)
        {
            _Parent = parent;
            _Bounds = bounds;
        }
    }
}
