using DevComponents.WpfDock;

namespace Daltemex.Controls
{
    public partial class MoxieTabControl
    {
        /// <summary>Adds the tab in front of the others (the script manager's tasks tab), selecting it when asked.</summary>
        public void AddMoxieFirstTab(DockWindow dockWindow, bool select)
        {
            AddMoxieTab(dockWindow, false, select);
        }
    }
}
