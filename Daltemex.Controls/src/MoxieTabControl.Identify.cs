using DevComponents.WpfDock;

namespace Daltemex.Controls
{
    public partial class MoxieTabControl
    {
        /// <summary>
        /// Gives the tab the name it is known by (its tooltip) and the identifier the host finds it by (its
        /// description), leaving its header as it is.
        /// </summary>
        public void IdentifyMoxieTab(DockWindow dockWindow, string name, string identifier)
        {
            dockWindow.ToolTip = name;
            dockWindow.Description = identifier;
        }
    }
}
