// Stand-in for the layout engine's web automation (Daltemex.Presentation.Zones.Resources.Web.Automation): the steps a
// web zone runs on its page (an action on an element, a value, a delay), kept with the zone.
using System.Collections.ObjectModel;

namespace Daltemex.Presentation.Zones.Resources.Web.Automation
{
    public class WebAutomationTask
    {
        public string Name { get; set; }

        public string Action { get; set; }

        public string Method { get; set; }

        public string Value { get; set; }

        public int DelayMilliseconds { get; set; }
    }

    public class WebAutomationTaskCollection : ObservableCollection<WebAutomationTask>
    {
    }
}
