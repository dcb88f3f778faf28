namespace Daltemex.Presentation.Design
{
using System;
using System.Collections.Generic;
using System.Windows;
using Daltemex.Presentation.Zones;

    /// <summary>
    /// Event arguments indicating that a property editor is requesting acceptance from the changed property to the given zones.
    /// </summary>
    public class PropertyChangeRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the property being modified.
        /// </summary>
        public DependencyProperty Property
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the zones that will be modified with the new property value.
        /// </summary>
        public IEnumerable<BaseZone> Zones
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the flag that indicates whether the new property value has been accepted or not.
        /// </summary>
        public Boolean Accept
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value that the property is being changed to.
        /// </summary>
        public object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyChangeRequestEventArgs class for the given zones and property.
        /// </summary>
        /// <param name="zones">The zones the change will apply to.</param>
        /// <param name="property">The property being change to the zones.</param>
        public PropertyChangeRequestEventArgs(IEnumerable<BaseZone> zones, DependencyProperty property)
        {
            Property = property;
            Zones = zones;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyChangeRequestEventArgs class for the given zones and property.
        /// </summary>
        /// <param name="zones">The zones the change will apply to.</param>
        /// <param name="property">The property being change to the zones.</param>
        public PropertyChangeRequestEventArgs(IEnumerable<BaseZone> zones, DependencyProperty property, object value)
            : this(zones, property)
        {
            Value = value;
        }

    }
}
