/*
 * Maps a PresentationEvent to its localised display text. It compares the event in turn against
 * the event instances declared on the zone types and returns the matching string from the Events
 * resources.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Windows.Data;
    using Daltemex.Presentation.Zones;

    // Converts a PresentationEvent into it's UI string
    public sealed class PresentationEventConverter : IValueConverter
    {
        // Methods...
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var presentationEvent = value as PresentationEvent;
            // Null, or a value of another type, gives an empty string. A PresentationEvent that
            // matches none of the checks below gives null, so callers see two different results.
            if (presentationEvent == null)
                return string.Empty;

            // Each test uses the == operator against a static event field, and the first match
            // returns.
            if (presentationEvent == BaseZone.StartedEvent)
                return Resources.Events.StartedEvent;

            if (presentationEvent == BaseZone.EndedEvent)
                return Resources.Events.EndedEvent;

            if (presentationEvent == BaseZone.MouseButtonDownEvent)
                return Resources.Events.MouseDownEvent;

            if (presentationEvent == BaseZone.MouseButtonUpEvent)
                return Resources.Events.MouseUpEvent;

            if (presentationEvent == BaseZone.DataEndedEvent)
                return Resources.Events.EndOfDataEvent;

            // Zone-specific events come after the BaseZone ones. Their resource names can differ
            // from the field names; for example, MapZone.SelectedEvent maps to
            // MapPointSelectedEvent.
            if (presentationEvent == ContentZone.ContentStartedEvent)
                return Resources.Events.ContentStartedEvent;

            if (presentationEvent == ContentZone.ContentEndedEvent)
                return Resources.Events.ContentEndedEvent;

            if (presentationEvent == MapZone.SelectedEvent)
                return Resources.Events.MapPointSelectedEvent;

            if (presentationEvent == MapZone.DrawStartedEvent)
                return Resources.Events.MapRouteDrawStartedEvent;

            if (presentationEvent == MapZone.DrawEndedEvent)
                return Resources.Events.MapRouteDrawEndedEvent;

            if (presentationEvent == MapZone.InactivityEvent)
                return Resources.Events.MapZoneInactivityEvent;

            if (presentationEvent == DirectoryZone.HeaderSelectedEvent)
                return Resources.Events.DirectoryZoneHeaderSelectedEvent;

            if (presentationEvent == DirectoryZone.ItemSelectedEvent)
                return Resources.Events.DirectoryZoneItemSelectedEvent;

            if (presentationEvent == ClockZone.TimerStartedEvent)
                return Resources.Events.ClockZoneTimerStarted;

            if (presentationEvent == ClockZone.TimerEndedEvent)
                return Resources.Events.ClockZoneTimerEnded;

            return null;
        }

        /// <summary>
        /// Display text cannot be turned back into an event, so converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
