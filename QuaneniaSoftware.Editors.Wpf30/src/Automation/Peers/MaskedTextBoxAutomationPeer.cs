using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers {
	/// <summary>
	/// Exposes <see cref="MaskedTextBox"/> types to UI automation.
	/// </summary>
	public class MaskedTextBoxAutomationPeer : FrameworkElementAutomationPeer, IValueProvider {

		/// <summary>
		/// Initializes a new instance of the <see cref="MaskedTextBoxAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="MaskedTextBox"/> that is associated with this <see cref="MaskedTextBoxAutomationPeer"/>.</param>
		public MaskedTextBoxAutomationPeer(MaskedTextBox owner)
			: base(owner) {
		}


		#region RaiseValueAutomationEvents

		/// <summary>
		/// Raises events associated with the value pattern.
		/// </summary>
		/// <param name="oldIsReadOnly">Indicates whether the <see cref="MaskedTextBox"/> control supported reading the value before it changed.</param>
		/// <param name="newIsReadOnly">Indicates whether the <see cref="MaskedTextBox"/> control supports reading the value after it changed.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseValueAutomationEvents(Boolean oldIsReadOnly, Boolean newIsReadOnly) {
			if (oldIsReadOnly == newIsReadOnly)
				return;

			this.RaisePropertyChangedEvent(ValuePatternIdentifiers.IsReadOnlyProperty, oldIsReadOnly, newIsReadOnly);
		}

		/// <summary>
		/// Raises events associated with the value pattern.
		/// </summary>
		/// <param name="oldValue">The value of the <see cref="MaskedTextBox.Text"/> property before it changed.</param>
		/// <param name="newValue">The value of the <see cref="MaskedTextBox.Text"/> property after it changed.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseValueAutomationEvents(String oldValue, String newValue) {
			if (oldValue != newValue)
				this.RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
		}
		#endregion

		#region AutomationPeer Overrides

		/// <summary>
		/// Gets the control type for the element that is associated with the <see cref="MaskedTextBoxAutomationPeer"/>. This method is called by
		/// <see cref="GetAutomationControlType"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="AutomationControlType"/> for the element that is associated with this
		/// <see cref="MaskedTextBoxAutomationPeer"/>.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Edit;
		}

		/// <summary>
		/// Returns the name of the class that is associated with this <see cref="MaskedTextBox"/>. This method is called by
		/// <see cref="GetClassName"/>.
		/// </summary>
		/// <returns>
		/// The name of the owner type that is associated with this <see cref="MaskedTextBox"/>.
		/// </returns>
		protected override String GetClassNameCore() {
			return this.Owner.GetType().Name;
		}

		/// <summary>
		/// Returns the object that supports the specified control pattern of the element that is
		/// associated with this <see cref="MaskedTextBoxAutomationPeer"/>.
		/// </summary>
		/// <param name="patternInterface">The <see cref="PatternInterface"/> that is being requested.</param>
		/// <returns>
		/// The object that supports the specified pattern, or <see langword="null"/> if unsupported.
		/// </returns>
		public override Object GetPattern(PatternInterface patternInterface) {
			MaskedTextBox textBox = (MaskedTextBox)this.Owner;

			// If the MaskedTextBox exposes its ScrollViewer, it will provide access to that individually
			if (textBox.ScrollViewer != null) {
				if (PatternInterface.Scroll == patternInterface) {
					AutomationPeer transferPeer = UIElementAutomationPeer.CreatePeerForElement(textBox.ScrollViewer);
					if (transferPeer != null) {
						transferPeer.EventsSource = this;
						return transferPeer;
					}
				}
			}

			if (PatternInterface.Value == patternInterface)
				return this;

			return null;
		}
		#endregion

		#region IValueProvider Members

		/// <summary>
		/// Gets a value that specifies whether the associated control is read-only.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the control is read-only; otherwise, <see langword="false"/>.
		/// </value>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		Boolean IValueProvider.IsReadOnly {
			get {
				MaskedTextBox textBox = (MaskedTextBox)this.Owner;
				return textBox.IsReadOnly;
			}
		}

		/// <summary>
		/// Sets the value of the associated control.
		/// </summary>
		/// <param name="value">The value to set for the control.</param>
		/// <exception cref="ArgumentNullException">The value is <see langword="null"/>.</exception>
		/// <exception cref="ElementNotEnabledException">The associated <see cref="MaskedTextBox"/> control is not enabled.</exception>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IValueProvider.SetValue(String value) {
			if (this.IsEnabled()) {
				if (value != null) {
					MaskedTextBox textBox = (MaskedTextBox)this.Owner;
					textBox.Text = value;
				}
				else
					throw new ArgumentNullException("value");
			}
			else
				throw new ElementNotEnabledException();
		}

		/// <summary>
		/// Gets the string value of the associated <see cref="MaskedTextBox"/> control.
		/// </summary>
		/// <value>The string value of the control.</value>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		String IValueProvider.Value {
			get {
				MaskedTextBox textBox = (MaskedTextBox)this.Owner;
				return textBox.Text;
			}
		}
		#endregion
	}
}
