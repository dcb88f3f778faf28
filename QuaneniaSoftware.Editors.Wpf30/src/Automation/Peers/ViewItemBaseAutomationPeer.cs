namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Primitives.Calendar;

/// <summary>
/// Represents the <see cref="AutomationPeer"/> for a <see cref="ViewItemBase"/>.
/// </summary>
public class ViewItemBaseAutomationPeer : ViewContentControlBaseAutomationPeer, IInvokeProvider, ISelectionItemProvider {
	/// <summary>
	/// Initializes a new instance of the <see cref="ViewItemBaseAutomationPeer"/> class.
	/// </summary>
	/// <param name="owner">The owner item being represented by this peer.</param>
	public ViewItemBaseAutomationPeer(ViewItemBase owner) : base(owner) {
	}
	
	/// <summary>
	/// Returns the <see cref="AutomationControlType"/> that is appropriate for the element that is associated with this peer.
	/// </summary>
	/// <returns><see cref="AutomationControlType.Button"/>.</returns>
	protected override AutomationControlType GetAutomationControlTypeCore() {
		return System.Windows.Automation.Peers.AutomationControlType.Button;
	}
	
	/// <summary>
	/// Gets a text label for the element that is associated with this peer.
	/// </summary>
	/// <returns>
	/// The text that labels the element that is associated with this automation peer.</returns>
	protected override String GetNameCore() {

		// Check type
		ViewItemBase item = Owner as ViewItemBase;
		if (item is DayItem) return String.Format(CultureInfo.CurrentCulture, "Day {0:dddd MMMM d, yyyy}.", ((DayItem)item).Date);
		else if (item is DayOfWeekItem) return String.Format(CultureInfo.CurrentCulture, "{0} {1:ddd. MMMM d, yyyy}.", ((DayOfWeekItem)item).DayOfWeek, ((DayOfWeekItem)item).Date);
		else if (item is DecadeItem) return String.Format(CultureInfo.CurrentCulture, "Decade {0}.", DecadeView.GetText(((DecadeItem)item).Date, false));
		else if (item is MonthItem) return String.Format(CultureInfo.CurrentCulture, "Month {0:MMMM yyyy}.", ((MonthItem)item).Date);
		else if (item is WeekNumberItem) return String.Format(CultureInfo.CurrentCulture, "Week {0}.", ((WeekNumberItem)item).Week);
		else if (item is YearItem) return String.Format(CultureInfo.CurrentCulture, "Year {0:yyyy}.", ((YearItem)item).Date);
		
		// If not determined, return the base implementation
		return base.GetNameCore();
	}

	/// <summary>
	/// Gets a list of children elements as new <see cref="AutomationPeer"/> instances.
	/// </summary>
	/// <returns>
	/// The list of child elements as new <see cref="AutomationPeer"/> instances.
	/// </returns>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
	protected override List<AutomationPeer> GetChildrenCore() {
		return null;
	}

	/// <summary>
	/// Gets the control pattern for the supported patterns for the element that is associated with this UI Automation peer.
	/// </summary>
	/// <returns>The appropriate instance of a class that implements the <see cref="IInvokeProvider"/> interface.</returns>
	public override object GetPattern(PatternInterface patternInterface) {
		if (PatternInterface.Invoke == patternInterface) return this;
		if (PatternInterface.SelectionItem == patternInterface) return this;
		return null;
	}
	
	/// <summary>
	/// Requests that the peer performs its default action.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	void IInvokeProvider.Invoke() {
		ViewItemBase item = (ViewItemBase)Owner;
		if (!item.IsEnabled) throw new ElementNotEnabledException();

		item.OnClick();
	}
	
	/// <summary>
	/// Adds the peer object to the collection of selected items.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	void ISelectionItemProvider.AddToSelection() {
		ViewItemBase item = (ViewItemBase)Owner;
		if (!item.IsEnabled) throw new ElementNotEnabledException();
		item.Select(false);
	}

	/// <summary>
	/// Gets a value indicating whether the object associated with this peer is selected.
	/// </summary>
	/// <value><c>True</c> if selected; otherwise <c>false</c>.</value>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	bool ISelectionItemProvider.IsSelected {
		get { 
			ViewItemBase item = (ViewItemBase)Owner;
			return item.IsSelected;
		}
	}
	
	/// <summary>
	/// Removes the UI Automation element from the selection.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	void ISelectionItemProvider.RemoveFromSelection() {
		ViewItemBase item = (ViewItemBase)Owner;
		if (!item.IsEnabled) throw new ElementNotEnabledException();
		item.UnselectCore();
	}
	
	/// <summary>
	/// Deselects any selected items.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	void ISelectionItemProvider.Select() {
		ViewItemBase item = (ViewItemBase)Owner;
		if (!item.IsEnabled) throw new ElementNotEnabledException();
		item.Select(true);
	}
	
	/// <summary>
	/// Gets the UI Automation container object that implements <see cref="ISelectionProvider"/> and that supports this object.
	/// </summary>
	/// <value>The UI Automation object.</value>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	IRawElementProviderSimple ISelectionItemProvider.SelectionContainer {
		get { 
			ViewItemBase item = (ViewItemBase)Owner;
			AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(item.MonthCalendar);
			if (peer != null) return ProviderFromPeer(peer);
			return null;
		}
	}
}
