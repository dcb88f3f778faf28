using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers {
	/// <summary>
	/// Exposes <see cref="MonthCalendar"/> types to UI automation.
	/// </summary>
	public class MonthCalendarAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider {

		/// <summary>
		/// Initializes a new instance of the <see cref="MonthCalendarAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="MonthCalendar"/> that is associated with this <see cref="MonthCalendarAutomationPeer"/>.</param>
		public MonthCalendarAutomationPeer(MonthCalendar owner)
			: base(owner) {
		}

		#region AutomationPeer Overrides

		/// <summary>
		/// Gets the control type for the element that is associated with the <see cref="MonthCalendarAutomationPeer"/>. This method is called by
		/// <see cref="GetAutomationControlType"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="AutomationControlType"/> for the element that is associated with this
		/// <see cref="MonthCalendarAutomationPeer"/>.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Calendar;
		}

		/// <summary>
		/// Returns the name of the class that is associated with this <see cref="MonthCalendar"/>. This method is called by
		/// <see cref="GetClassName"/>.
		/// </summary>
		/// <returns>
		/// The name of the owner type that is associated with this <see cref="MonthCalendar"/>.
		/// </returns>
		protected override String GetClassNameCore() {
			return this.Owner.GetType().Name;
		}

		/// <summary>
		/// Returns the object that supports the specified control pattern of the element that is
		/// associated with this <see cref="MonthCalendarAutomationPeer"/>.
		/// </summary>
		/// <param name="patternInterface">The <see cref="PatternInterface"/> that is being requested.</param>
		/// <returns>
		/// The object that supports the specified pattern, or <see langword="null"/> if unsupported.
		/// </returns>
		public override Object GetPattern(PatternInterface patternInterface) {
			if (PatternInterface.Selection == patternInterface)
				return this;

			return null;
		}

		/// <summary>
		/// Returns the collection of child elements of the
		/// <see cref="MonthCalendarAutomationPeer"/>, including a peer for each selected date.
		/// </summary>
		/// <returns>
		/// A list of child peers.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		protected override List<AutomationPeer> GetChildrenCore() {
			List<AutomationPeer> peers = base.GetChildrenCore();
			if (peers == null)
				peers = new List<AutomationPeer>();
			MonthCalendar monthCalendar = (MonthCalendar)this.Owner;

			foreach (DateTime d in monthCalendar.SelectedDates.Days) {
				peers.Add(new Peer(monthCalendar, d));
			}

			return peers;
		}
		#endregion

		#region ISelectionProvider Members
		/// <summary>
		/// Gets a value that indicates whether the associated <see cref="MonthCalendar" />
		/// control allows more than one date to be selected.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the control allows multiple dates to be selected; otherwise, <see langword="false"/>.
		/// </value>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		Boolean ISelectionProvider.CanSelectMultiple {
			get {
				MonthCalendar monthCalendar = (MonthCalendar)this.Owner;
				return (monthCalendar.SelectionMode != CalendarSelectionMode.Single);
			}
		}

		/// <summary>
		/// Gets the selected <see cref="MonthCalendar" /> control dates.
		/// </summary>
		/// <returns>
		/// The selected <see cref="MonthCalendar" /> control dates.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		IRawElementProviderSimple[] ISelectionProvider.GetSelection() {
			MonthCalendar monthCalendar = (MonthCalendar)this.Owner;
			if (monthCalendar.SelectedDates.Count == 0)
				return null;

			List<IRawElementProviderSimple> list = new List<IRawElementProviderSimple>(monthCalendar.SelectedDates.Count);

			foreach (AutomationPeer peer in this.GetChildren()) {
				if (peer is Peer)
					list.Add(this.ProviderFromPeer(peer));
			}

			return list.ToArray();
		}

		/// <summary>
		/// Gets a value that indicates whether the associated <see cref="MonthCalendar" /> control
		/// requires at least one date to be selected.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the control requires a date to be selected; otherwise, <see langword="false"/>.
		/// </value>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		Boolean ISelectionProvider.IsSelectionRequired {
			get { return false; }
		}
		#endregion

		#region Peer Class
		/// <summary>
		/// Exposes a selected date of a <see cref="MonthCalendar"/> to UI automation.
		/// </summary>
		private class Peer : AutomationPeer, ISelectionItemProvider {
			private DateTime date;
			private MonthCalendar monthCalendar;

			/// <summary>
			/// Initializes a new instance of the <see cref="Peer"/> class.
			/// </summary>
			/// <param name="monthCalendar">The <see cref="MonthCalendar"/> that contains the date.</param>
			/// <param name="d">The date that is associated with this <see cref="Peer"/>.</param>
			public Peer(MonthCalendar monthCalendar, DateTime d) {
				this.monthCalendar = monthCalendar;
				this.date = d;
			}

			#region AutomationPeer Overrides

			/// <summary>
			/// Gets the accelerator key of the date that is associated with this <see cref="Peer"/>. This method is called by
			/// <see cref="GetAcceleratorKey"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// single-key shortcut for this element.
			/// </returns>
			protected override String GetAcceleratorKeyCore() {
				return null;
			}

			/// <summary>
			/// Gets the access key of the date that is associated with this <see cref="Peer"/>. This method is called by
			/// <see cref="GetAccessKey"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// mnemonic key or access key for this element.
			/// </returns>
			protected override String GetAccessKeyCore() {
				return null;
			}
			
			/// <summary>
			/// Gets the control type for the element that is associated with this
			/// <see cref="Peer"/>. This method is called by
			/// <see cref="GetAutomationControlType"/>.
			/// </summary>
			/// <returns>
			/// The <see cref="AutomationControlType.Custom"/> value.
			/// </returns>
			protected override AutomationControlType GetAutomationControlTypeCore() {
				return AutomationControlType.Custom;
			}
			
			/// <summary>
			/// Gets the string that uniquely identifies the date.
			/// This method is called by <see cref="GetAutomationId"/>.
			/// </summary>
			/// <returns>
			/// The <see cref="GetNameCore"/> of the object.
			/// </returns>
			protected override String GetAutomationIdCore() {
				return this.GetNameCore();
			}

			/// <summary>
			/// Gets the <see cref="Rect"/> that represents the bounding rectangle of the
			/// date that is associated with this <see cref="Peer"/>. This method is called by
			/// <see cref="GetBoundingRectangle"/>.
			/// </summary>
			/// <returns>
			/// A <see cref="Rect"/> that contains empty values.
			/// </returns>
			protected override Rect GetBoundingRectangleCore() {
				// An empty Rect means the element is treated as offscreen
				return Rect.Empty;
			}

			/// <summary>
			/// Gets the collection of child elements of the date. This method is called by
			/// <see cref="GetChildren"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because this
			/// element doesn't have any children.
			/// </returns>
			protected override List<AutomationPeer> GetChildrenCore() {
				return null;
			}

			/// <summary>
			/// Returns the name of the class that is associated with this
			/// <see cref="Peer"/>. This method is called by
			/// <see cref="GetClassName"/>.
			/// </summary>
			/// <returns>
			/// The class name of the date item.
			/// </returns>
			protected override String GetClassNameCore() {
				return "MonthCalendarItem";
			}

			/// <summary>
			/// Returns the point on the date that is associated with this
			/// <see cref="Peer"/> through which a click would travel to activate the
			/// element.
			/// </summary>
			/// <returns>
			/// A <see cref="Point"/> that contains values of <see cref="Double.NaN"/> because
			/// the date is treated as offscreen.
			/// </returns>
			protected override Point GetClickablePointCore() {
				return new Point(Double.NaN, Double.NaN);
			}

			/// <summary>
			/// Gets a string that describes the functionality of the date that is associated with this
			/// <see cref="Peer"/>. This method is called by
			/// <see cref="GetHelpText"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// help text for this element.
			/// </returns>
			protected override String GetHelpTextCore() {
				return null;
			}

			/// <summary>
			/// Gets the control pattern for the date that is associated with this
			/// <see cref="Peer"/>. This method is called by
			/// <see cref="GetPattern"/>.
			/// </summary>
			/// <param name="patternInterface">A value from the <see cref="PatternInterface"/> enumeration.</param>
			/// <returns>
			/// This object for the <see cref="PatternInterface.SelectionItem"/> pattern; otherwise,
			/// <see langword="null"/>.
			/// </returns>
			public override Object GetPattern(PatternInterface patternInterface) {
				if (PatternInterface.SelectionItem == patternInterface)
					return this;

				return null;
			}

			/// <summary>
			/// Gets a string that represents the status of the date that is associated with this
			/// <see cref="Peer"/>. This method is called by
			/// <see cref="GetItemStatus"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// status for this element.
			/// </returns>
			protected override String GetItemStatusCore() {
				return null;
			}

			/// <summary>
			/// Gets a human-readable string that contains the item type that the date that is associated with this
			/// <see cref="Peer"/> represents. This method is called by
			/// <see cref="GetItemType"/>.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// item type for this element.
			/// </returns>
			protected override String GetItemTypeCore() {
				return null;
			}

			/// <summary>
			/// Gets the element that is the label for the date that is associated with this
			/// <see cref="Peer"/>. This method is called by GetLabeledBy.
			/// </summary>
			/// <returns>
			/// A null reference (<see langword="Nothing"/> in Visual Basic) because there is no
			/// label target element.
			/// </returns>
			protected override AutomationPeer GetLabeledByCore() {
				return null;
			}

			/// <summary>
			/// Gets the name of the date that is associated with this <see cref="Peer"/>. This method is called by
			/// <see cref="GetName"/>.
			/// </summary>
			/// <returns>
			/// The date formatted with the current culture.
			/// </returns>
			protected override String GetNameCore() {
				return String.Format(CultureInfo.CurrentCulture, "{0}", this.date);
			}

			/// <summary>
			/// Gets the orientation of the date that is associated with this <see cref="Peer"/>.
			/// </summary>
			/// <returns>
			/// <see cref="AutomationOrientation.None"/> because this element does not have an orientation.
			/// </returns>
			protected override AutomationOrientation GetOrientationCore() {
				return AutomationOrientation.None;
			}

			/// <summary>
			/// Indicates whether the element that is associated with this <see cref="Peer" />
			/// has keyboard input focus.
			/// </summary>
			/// <returns>
			/// <see langword="false"/>, always, because dates can
			/// never have keyboard focus.
			/// </returns>
			protected override Boolean HasKeyboardFocusCore() {
				return false;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is associated
			/// with this <see cref="Peer"/> contains data that is important
			/// to the user.
			/// </summary>
			/// <returns>
			/// <see langword="true"/>, always.
			/// </returns>
			protected override Boolean IsContentElementCore() {
				return true;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is associated
			/// with this <see cref="Peer"/> is a control.
			/// </summary>
			/// <returns>
			/// <see langword="true"/>, always.
			/// </returns>
			protected override Boolean IsControlElementCore() {
				return true;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is
			/// associated with this <see cref="Peer"/> is enabled.
			/// </summary>
			/// <returns>
			/// <see langword="true"/>, always.
			/// </returns>
			protected override Boolean IsEnabledCore() {
				return true;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is
			/// associated with this <see cref="Peer"/> can accept keyboard focus.
			/// </summary>
			/// <returns>
			/// <see langword="false"/>, always, because dates can never
			/// receive keyboard focus.
			/// </returns>
			protected override Boolean IsKeyboardFocusableCore() {
				return false;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is associated with this
			/// <see cref="Peer"/> is offscreen.
			/// </summary>
			/// <returns>
			/// <see langword="true"/>, always.
			/// </returns>
			protected override Boolean IsOffscreenCore() {
				return true;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is associated with this
			/// <see cref="Peer"/> contains protected content.
			/// </summary>
			/// <returns>
			/// <see langword="false"/>, always, because this element 
			/// does not contain protected content.
			/// </returns>
			protected override Boolean IsPasswordCore() {
				return false;
			}

			/// <summary>
			/// Gets a value that indicates whether the date that is associated with this
			/// <see cref="Peer"/> is required to be completed on a form.
			/// </summary>
			/// <returns>
			/// <see langword="false"/>, always.
			/// </returns>
			protected override Boolean IsRequiredForFormCore() {
				return false;
			}

			/// <summary>
			/// Does nothing, since dates cannot receive keyboard focus. This method is called by
			/// <see cref="SetFocus"/>.
			/// </summary>
			protected override void SetFocusCore() {
			}

			void ISelectionItemProvider.AddToSelection() {
				this.monthCalendar.SelectedDates.Add(this.date);
			}

			bool ISelectionItemProvider.IsSelected {
				get {
					return monthCalendar.SelectedDates.Contains(this.date);
				}
			}

			void ISelectionItemProvider.RemoveFromSelection() {
				this.monthCalendar.SelectedDates.Remove(this.date);
			}

			void ISelectionItemProvider.Select() {
				this.monthCalendar.SelectedDate = this.date;
			}

			IRawElementProviderSimple ISelectionItemProvider.SelectionContainer {
				get {
					AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this.monthCalendar);
					return (peer != null) ? this.ProviderFromPeer(peer) : null;
				}
			}
			#endregion
		}
		#endregion
	}
}
