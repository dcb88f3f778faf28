/*
 * Gives typed access to the Events string resources, the display names of presentation events.
 * Every property reads one string by its key from a ResourceManager that is made once and then
 * shared, in the culture set on Culture. With Culture null, the current UI culture of the calling
 * thread decides, and a key absent from every resource set returns null.
 */
namespace Daltemex.Presentation.Controls.Resources
{
    /// <summary>The names of the presentation events the action dialogs show (Events.resx).</summary>
    internal class Events
    {
        /// <summary>
        /// Built lazily by the ResourceManager getter, then kept for all later reads.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null by default: lookups then use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The name given must match the embedded resource exactly, namespace and file
                // name, or each lookup throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.Presentation.Controls.Resources.Events", typeof(Events).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            // Shared by all threads and all properties of this class, since the field is static.
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Like every property below, looked up on each get rather than cached, so it reflects the
        /// culture in force at the time.
        /// </summary>
        internal static string ClockZoneTimerEnded
        {
            get { return ResourceManager.GetString("ClockZoneTimerEnded", resourceCulture); }
        }

        internal static string ClockZoneTimerStarted
        {
            get { return ResourceManager.GetString("ClockZoneTimerStarted", resourceCulture); }
        }

        internal static string ContentEndedEvent
        {
            get { return ResourceManager.GetString("ContentEndedEvent", resourceCulture); }
        }

        internal static string ContentStartedEvent
        {
            get { return ResourceManager.GetString("ContentStartedEvent", resourceCulture); }
        }

        internal static string DirectoryZoneHeaderSelectedEvent
        {
            get { return ResourceManager.GetString("DirectoryZoneHeaderSelectedEvent", resourceCulture); }
        }

        internal static string DirectoryZoneItemSelectedEvent
        {
            get { return ResourceManager.GetString("DirectoryZoneItemSelectedEvent", resourceCulture); }
        }

        internal static string EndOfDataEvent
        {
            get { return ResourceManager.GetString("EndOfDataEvent", resourceCulture); }
        }

        internal static string EndedEvent
        {
            get { return ResourceManager.GetString("EndedEvent", resourceCulture); }
        }

        internal static string MapPointSelectedEvent
        {
            get { return ResourceManager.GetString("MapPointSelectedEvent", resourceCulture); }
        }

        internal static string MapRouteDrawEndedEvent
        {
            get { return ResourceManager.GetString("MapRouteDrawEndedEvent", resourceCulture); }
        }

        internal static string MapRouteDrawStartedEvent
        {
            get { return ResourceManager.GetString("MapRouteDrawStartedEvent", resourceCulture); }
        }

        internal static string MapZoneInactivityEvent
        {
            get { return ResourceManager.GetString("MapZoneInactivityEvent", resourceCulture); }
        }

        internal static string MouseDownEvent
        {
            get { return ResourceManager.GetString("MouseDownEvent", resourceCulture); }
        }

        internal static string MouseUpEvent
        {
            get { return ResourceManager.GetString("MouseUpEvent", resourceCulture); }
        }

        internal static string StartedEvent
        {
            get { return ResourceManager.GetString("StartedEvent", resourceCulture); }
        }
    }
}
