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
    /// An automation peer for a <see cref="T:TextBox" />.
    /// </summary>
    public class TextBoxAutomationPeer : FrameworkElementAutomationPeer, IValueProvider {

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="T:TextBox" />.</param>
        public TextBoxAutomationPeer(TextBox owner)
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


        /// <summary>
        /// Called when the value changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnValueChanged(string oldValue, string newValue) {
            if (oldValue != newValue)
                RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldValue, newValue);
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
        /// Gets the <see cref="T:TextBox" /> control pattern for the control
        /// that is associated with this automation peer.
        /// </summary>
        /// <param name="patternInterface"><see cref="T:TextBox" /> value of the enumeration.</param>
        /// <returns>
        /// The object that implements the <see cref="T:TextBox" /> pattern,
        /// or null if the <see cref="T:TextBox" /> pattern is not supported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface) {
            if ((PatternInterface.Value == patternInterface)) {
                return this;
            }
            if ((PatternInterface.Scroll == patternInterface)) {
                var owner = (TextBox)this.Owner;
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
                var owner = (TextBox)this.Owner;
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
                throw new ArgumentNullException(Module.a("V$({7*}\u0012$H?(\u0015#W.:w", 17));
            var owner = (TextBox)this.Owner;
            owner.Text = (value);
        }

        /// <summary>
        /// Gets the value of a <see cref="TextBox"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        string IValueProvider.Value {
            get {
                var owner = (TextBox)this.Owner;
                return owner.Text;
            }
        }

        #endregion

    }

} // Namespace
