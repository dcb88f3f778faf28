using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="NavigationPane" /> to UI Automation.
	/// </summary>
	public class NavigationPaneAutomationPeer : ExpanderAutomationPeer, IInvokeProvider {

		#region Constructors/Destructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationPaneAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The <see cref="NavigationPane" /> to provide the <see cref="NavigationPaneAutomationPeer" /> for.</param>
		public NavigationPaneAutomationPeer(NavigationPane owner) : base(owner) { }
		#endregion
		#region IInvokeProvider Interface

		/// <summary>
		/// Sends a request to activate a control and initiate its single, unambiguous action.
		/// </summary>
		public void Invoke() {

			if (!this.IsEnabled()) throw new ElementNotEnabledException();
			
			NavigationPane navPane = this.Owner as NavigationPane;
			if (navPane == null)
				return;
			
			navPane.IsExpanded = true;
			
		}
		#endregion
		#region Protected Methods

		/// <summary>
		/// Gets the control type for the element that is associated with the UI Automation peer.
		/// </summary>
		/// <returns>The <see cref="F:AutomationControlType.Button" /> value.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Button;
		}
		/// <summary>
		/// Gets a collection of peers that are child elements of this peer.
		/// </summary>
		/// <returns>A collection of peers that are child elements of this peer.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore() {
			return null;
		}
		/// <summary>
		/// Gets the name of the <see cref="NavigationPaneAutomationPeer" />.
		/// </summary>
		/// <returns>The name of the <see cref="NavigationPaneAutomationPeer" />.</returns>
		protected override string GetClassNameCore() {
			return "NavigationPane";
		}
		/// <summary>
		/// Gets the object that supports the specified control pattern of the element that is associated 
		/// with this <see cref="NavigationPaneAutomationPeer" />.
		/// </summary>
		/// <param name="patternInterface">A value from the <see cref="PatternInterface" /> enumeration.</param>
		/// <returns>The object that supports the specified pattern, or <c>null</c> if unsupported.</returns>
		public override object GetPattern(PatternInterface patternInterface) {
			if (patternInterface == PatternInterface.Invoke) return this;
			return base.GetPattern(patternInterface);
		}
		#endregion
	}

}
