// Stand-in for the layout engine's web automation (Daltemex.Presentation.Zones.Resources.Web.Automation): the steps a
// web zone runs on its page (an action on an element, a value, a delay), kept with the zone.
using System.Collections.ObjectModel;

namespace Daltemex.Presentation.Zones.Resources.Web.Automation
{
    public class WebAutomationTask
    {
        public string Name { get; set; }

        public WebAutomationAction Action { get; set; }

        public WebAutomationMethod Method { get; set; }

        public string Value { get; set; }

        public int DelayMilliseconds { get; set; }
    }

    public class WebAutomationTaskCollection : ObservableCollection<WebAutomationTask>
    {
        /// <summary>Moves the task one step earlier; false when it is first or not in the list.</summary>
        public bool MoveUp(WebAutomationTask task)
        {
            int index = IndexOf(task);
            if (index <= 0)
                return false;
            Move(index, index - 1);
            return true;
        }

        public bool MoveDown(WebAutomationTask task)
        {
            int index = IndexOf(task);
            if (index < 0 || index >= Count - 1)
                return false;
            Move(index, index + 1);
            return true;
        }
    }
}
