using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="NavigationBarHeader" /> to UI Automation.
	/// </summary>
	public class NavigationBarHeaderAutomationPeer : FrameworkElementAutomationPeer {
	
		#region Constructors/Destructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarHeaderAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The <see cref="NavigationBarHeader" /> to provide the <see cref="NavigationBarHeaderAutomationPeer" /> for.</param>
		public NavigationBarHeaderAutomationPeer(NavigationBarHeader owner) : base(owner) { }
		#endregion
		#region Protected Methods

		/// <summary>
		/// Gets the control type for the element that is associated with the UI Automation peer.
		/// </summary>
		/// <returns>The <see cref="F:AutomationControlType.Custom" /> value.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Custom;
		}
		/// <summary>
		/// When implemented in a derived class, gets the name of the class that is associated with this 
		/// UI Automation peer.
		/// </summary>
		/// <returns>The name of the class associated with this UI Automation peer.</returns>
		protected override string GetClassNameCore() {
			return "NavigationBarHeader";
		}
		#endregion
	}

}
