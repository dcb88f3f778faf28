using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="ExpanderBar"/> to UI Automation.
	/// </summary>
	public class ExpanderBarAutomationPeer : FrameworkElementAutomationPeer {

		#region Constructors/Destructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpanderBarAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The <see cref="ExpanderBar" /> to provide the <see cref="ExpanderBarAutomationPeer" /> for.</param>
		public ExpanderBarAutomationPeer(ExpanderBar owner) : base(owner) { }
		#endregion
		#region Protected Methods

		/// <summary>
		/// Gets the control type for the element that is associated with the UI Automation peer.
		/// </summary>
		/// <returns>The <see cref="F:AutomationControlType.Group" /> value.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Group;
		}
		/// <summary>
		/// When implemented in a derived class, gets the name of the class that is associated with this UI Automation peer.
		/// </summary>
		/// <returns>The string that contains the name of the class associated with this UI Automation peer.</returns>
		protected override string GetClassNameCore() {
			return "NavigationBar";
		}
		#endregion
		#region Public Properties

		/// <summary>
		/// Gets the <see cref="ExpanderBar" /> for which this peer was created.
		/// </summary>
		/// <returns>The <see cref="ExpanderBar" /> for which this peer was created.</returns>
		public ExpanderBar ExpanderBar {
			get { return this.Owner as ExpanderBar; }
		}
		#endregion
	}

}
