using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Primitives;
using System.Windows.Controls.Primitives;
using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="NavigationBarSplitter" /> to UI Automation.
	/// </summary>
	public class NavigationBarSplitterAutomationPeer : ThumbAutomationPeer {
		
		#region Constructors/Destructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarSplitterAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The <see cref="NavigationBarSplitter" /> to provide the <see cref="NavigationBarSplitterAutomationPeer" /> for.</param>
		public NavigationBarSplitterAutomationPeer(NavigationBarSplitter owner) : base(owner) { }
		#endregion
		#region Protected Methods

		/// <summary>
		/// When implemented in a derived class, gets the name of the class that is associated with this 
		/// UI Automation peer.
		/// </summary>
		/// <returns>The name of the class associated with this UI Automation peer.</returns>
		protected override string GetClassNameCore() {
			return "NavigationBarSplitter";
		}
		/// <summary>
		/// Gets the text label of the <see cref="T:Thumb" /> that is associated with this peer.
		/// </summary>
		/// <returns>The text label of the element that is associated with this peer.</returns>
		protected override string GetNameCore() {
			string result = base.GetNameCore();
			if (String.IsNullOrEmpty(result))
				result = "NavigationBarSplitter";
			return result;
		}
		#endregion
	}

}
