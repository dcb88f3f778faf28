using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers {
	/// <summary>
	/// Exposes a <see cref="Breadcrumb" /> to UI Automation.
	/// </summary>
	public class BreadcrumbAutomationPeer : FrameworkElementAutomationPeer, IValueProvider {

		#region Constructors/Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="BreadcrumbAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The <see cref="Breadcrumb" /> to provide the <see cref="BreadcrumbAutomationPeer" /> for.</param>
		public BreadcrumbAutomationPeer(Breadcrumb owner) : base(owner) { }
		#endregion

		#region Internal Methods

		/// <summary>
		/// Raises a value property changed event when the selected path changes.
		/// </summary>
		/// <param name="oldValue">The old value of the value to report.</param>
		/// <param name="newValue">The new value of the value to report.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void OnSelectedPathChanged(string oldValue, string newValue) {
			if (oldValue != newValue)
				RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
		}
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
			return this.Owner.GetType().Name;
		}
		/// <summary>
		/// When implemented in a derived class, returns the object that supports the specified control pattern 
		/// of the element that is associated with this UI Automation peer.
		/// </summary>
		/// <param name="patternInterface">A value from the <see cref="T:PatternInterface" /> enumeration.</param>
		/// <returns>
		/// The object that supports the specified pattern, or null if unsupported.
		/// </returns>
		public override object GetPattern(PatternInterface patternInterface) {
			if (patternInterface == PatternInterface.Value) return this;
			return null;
		}
		#endregion
		#region IValueProvider Interface

		/// <summary>
		/// Gets a value indicating whether the value of a control is read-only.
		/// </summary>
		/// <returns>
		/// true
		/// if the control is read-only; false if the value can be set.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IValueProvider.IsReadOnly {
			get { return false; }
		}
		/// <summary>
		/// Sets the value of a control.
		/// </summary>
		/// <param name="value">The value to set.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IValueProvider.SetValue(string value) {

			if (!this.IsEnabled()) throw new ElementNotEnabledException();
			if (value == null) throw new ArgumentNullException("value");
			
			Breadcrumb breadcrumb = (Breadcrumb)this.Owner;
			breadcrumb.SelectedPath = value;
		
		}
		/// <summary>
		/// Gets the value of the control.
		/// </summary>
		/// <returns>The value of the control.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		string IValueProvider.Value {
			get {
				Breadcrumb breadcrumb = (Breadcrumb)this.Owner;
				return breadcrumb.SelectedPath;
			}
		}
		#endregion
	}

}
