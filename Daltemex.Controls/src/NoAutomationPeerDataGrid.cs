using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Daltemex.Controls
{
	/// <summary>
	/// With no peer for the grid, no row or cell peers are created beneath it.
	/// </summary>
	public class NoAutomationPeerDataGrid : System.Windows.Controls.DataGrid
	{
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// Turn off all drill-in UI Automation support for all controls on the DataGrid
			return null;
		}
	}
}
