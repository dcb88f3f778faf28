/*
 * Carries one committed text edit: the zone, its value before and after, and its vertical
 * alignment before and after. All values are set once by the constructor and are read-only to
 * other code. As raised by DocumentZoneEditor, OldValue is null, a string or StaticData.
 */
using Daltemex.Presentation.Zones;
using System;
using System.Windows;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Class describing the event arguments passed when a text value editing has ended and been committed.
    /// </summary>
    public class TextZoneEditCommittedEventArgs : EventArgs
    {
        public TextZone Zone { get; private set; }

        public object NewValue { get; private set; }
        public object OldValue { get; private set; }

        public VerticalAlignment OldVerticalAlignment { get; private set; }
        public VerticalAlignment NewVerticalAlignment { get; private set; }

        public TextZoneEditCommittedEventArgs(TextZone zone, object oldValue, object newValue, VerticalAlignment oldVerticalAlignment, VerticalAlignment newVerticalAlignment)
        {
            Zone = zone;
            NewValue = newValue;
            OldValue = oldValue;
            OldVerticalAlignment = oldVerticalAlignment;
            NewVerticalAlignment = newVerticalAlignment;
        }
    }
}
