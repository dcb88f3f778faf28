using QuaneniaSoftware.Windows;
using System.Windows.Automation.Peers;
using System;
using System.Windows.Automation;
using QuaneniaSoftware.Windows.Media.Animation;
using System.Windows.Automation.Provider;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:PasswordBox" />
    /// </summary>
    public class PasswordBoxAutomationPeer : FrameworkElementAutomationPeer, IValueProvider {

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordBoxAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="T:PasswordBox" />.</param>
        public PasswordBoxAutomationPeer(PasswordBox owner)
            : base(owner) {
        }

        /// <summary>
        /// Called when the <c>IsReadOnly</c> property changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnIsReadOnlyChanged(bool oldValue, bool newValue) {
            if (oldValue != newValue)
                RaisePropertyChangedEvent(ValuePatternIdentifiers.IsReadOnlyProperty, oldValue, newValue);
        }


        #region Base Class Overrides

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore() {
            return AutomationControlType.Edit;
        }

        /// <summary>
        /// Gets the string that describes the name of the class that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore() {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the <see cref="T:PasswordBox" /> control pattern for the control
        /// that is associated with this automation peer.
        /// </summary>
        /// <param name="patternInterface"><see cref="T:PasswordBox" /> value of the enumeration.</param>
        /// <returns>
        /// The object that implements the <see cref="T:PasswordBox" /> pattern,
        /// or null if the <see cref="T:PasswordBox" /> pattern is not supported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface) {
            if (PatternInterface.Value == patternInterface ){
                return this;
            }
            if ((PatternInterface.Scroll == patternInterface)) {
                var owner = (PasswordBox)this.Owner;
                if (owner.ScrollViewer != null) {
                    var peer = UIElementAutomationPeer.CreatePeerForElement(owner.ScrollViewer);
                    if (peer != null) {
                        peer.EventsSource = this;
                        return peer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a value that indicates whether the element that is associated with this automation
        /// peer contains protected content.
        /// </summary>
        /// <returns>True.</returns>
        protected override bool IsPasswordCore() {
            return true;
        }

        #endregion

        #region IValueProvider Members

        /// <summary>
        /// Gets a value that indicates whether the value of the control is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>True if the value is read-only; false if it can be modified.</returns>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        bool IValueProvider.IsReadOnly {
            get {
                var owner = (PasswordBox)this.Owner;
                return owner.IsReadOnly;
            }
        }


        /// <summary>
        /// Sets the value of a control.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <exception cref="System.Windows.Automation.ElementNotEnabledException">Thrown if the window is not enabled.</exception>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        void IValueProvider.SetValue(string value) {
            if (!this.IsEnabled())
                throw new ElementNotEnabledException();
            if (value == null)
                throw new ArgumentNullException(Module.a("L\u0012$H?(\u0015#W.:w", 18));
            var owner = (PasswordBox)this.Owner;
            owner.Password = (value);
        }

        /// <summary>
        /// Gets the value of a <see cref="PasswordBox"/>.
        /// </summary>
        /// <remarks>Getting the password is not supported.</remarks>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        string IValueProvider.Value {
            get { throw new InvalidOperationException(); }
        }

        #endregion

    }

} // Namespace
