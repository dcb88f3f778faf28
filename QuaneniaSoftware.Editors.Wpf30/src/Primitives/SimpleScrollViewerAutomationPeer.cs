namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;

	/// <summary>
	/// Represents an automation peer for a <see cref="SimpleScrollViewer"/> object.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	internal class SimpleScrollViewerAutomationPeer : ScrollViewerAutomationPeer
	{
		public SimpleScrollViewerAutomationPeer(SimpleScrollViewer owner)
			: base(owner)
		{
		}
		protected override bool IsControlElementCore()
		{
			// Always return false to ensure that screen readers do not treat this like a standard scroll viewer in their verbiage, which is always "items displayed"
			return false;
		}
	}
}
