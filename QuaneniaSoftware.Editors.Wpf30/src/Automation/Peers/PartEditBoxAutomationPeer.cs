using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers {
	/// <summary>
	/// Exposes <see cref="PartEditBox"/> types to UI automation.
	/// </summary>
	public class PartEditBoxAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider {

		/// <summary>
		/// Initializes a new instance of the <see cref="PartEditBoxAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="PartEditBox"/> that is associated with this <see cref="PartEditBoxAutomationPeer"/>.</param>
		public PartEditBoxAutomationPeer(PartEditBox owner)
			: base(owner) {
		}

		#region RaiseExpandCollapseAutomationEvent

		/// <summary>
		/// Raises the <see cref="ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty"/> property-changed event.
		/// </summary>
		/// <param name="oldValue">The value of the property before it changed.</param>
		/// <param name="newValue">The value of the property after it changed.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseExpandCollapseAutomationEvent(Boolean oldValue, Boolean newValue) {
			if (oldValue == newValue)
				return;

			this.RaisePropertyChangedEvent(ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty, oldValue ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed, newValue ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed);
		}
		#endregion

		#region AutomationPeer Overrides

		/// <summary>
		/// Gets the control type for the element that is associated with the <see cref="PartEditBoxAutomationPeer"/>. This method is called by
		/// <see cref="GetAutomationControlType"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="AutomationControlType"/> for the element that is associated with this
		/// <see cref="PartEditBoxAutomationPeer"/>.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Edit;
		}

		/// <inheritdoc />
		protected override String GetClassNameCore() {
			return this.Owner.GetType().Name;
		}

		/// <inheritdoc />
		public override Object GetPattern(PatternInterface patternInterface) {
			if (patternInterface == PatternInterface.ExpandCollapse)
				return this;

			return base.GetPattern(patternInterface);
		}
		#endregion

		#region IExpandCollapseProvider Members

		/// <summary>
		/// Closes the control.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IExpandCollapseProvider.Collapse() {
			PartEditBox owner = (PartEditBox)this.Owner;
			owner.IsDropDownOpen = false;
		}

		/// <summary>
		/// Displays all child nodes, controls, or content of the control.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IExpandCollapseProvider.Expand() {
			PartEditBox owner = (PartEditBox)this.Owner;
			owner.IsDropDownOpen = true;
		}

		/// <summary>
		/// Gets a value that indicates the visibility state of the control.
		/// </summary>
		/// <value>The <see cref="ExpandCollapseState"/> value that specifies the visibility state of the control.</value>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState {
			get {
				PartEditBox owner = (PartEditBox)this.Owner;
				if (owner.IsDropDownOpen)
					return ExpandCollapseState.Expanded;
				return ExpandCollapseState.Collapsed;
			}
		}
		#endregion
	}
}
