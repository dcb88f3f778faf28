using QuaneniaSoftware.Windows;
using System.Windows.Automation.Peers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Windows.Media.Animation;
using QuaneniaSoftware.Internal;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:TypeSpecificPartGroupBase{T}" />.
    /// </summary>
    /// <typeparam name="T">The type of object being edited.</typeparam>
    public class TypeSpecificPartGroupBaseAutomationPeer<T> : FrameworkElementAutomationPeer, IValueProvider {

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeSpecificPartGroupBaseAutomationPeer{T}" /> class.
        /// </summary>
        /// <param name="owner">The <see cref="TypeSpecificPartGroupBase{T}" /> that is associated with the automation peer.</param>
        public TypeSpecificPartGroupBaseAutomationPeer(TypeSpecificPartGroupBase<T> owner)
            : base(owner) {
        }

        /// <summary>
        /// Called when the value changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void OnValueChanged(T oldValue, T newValue) {
            var owner = (TypeSpecificPartGroupBase<T>)this.Owner;
            string oldText = null;
            try {
                oldText = owner.ConvertToString(oldValue);
            }
            catch (Exception) {}
            string newText = null;
            try {
                newText = owner.ConvertToString(newValue);
            }
            catch (Exception) {}

            if (oldText != newText)
                RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty, oldText, newText);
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
        /// Gets the class name.
        /// </summary>
        /// <returns>
        /// The class name.
        /// </returns>
        protected override string GetClassNameCore() {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the object that supports the specified control pattern of the element that is associated with this automation peer.
        /// </summary>
        /// <param name="patternInterface">One of the enumeration values.</param>
        /// <returns>
        /// The object that supports the specified pattern, or null if unsupported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface) {
            if (PatternInterface.Value == patternInterface)
                return this;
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
            get { return false; }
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
            var owner = (TypeSpecificPartGroupBase<T>)this.Owner;
            var newValue = owner.ConvertFromString(value);
            if ((newValue == null) && (!owner.IsNullAllowed))
                return;
            owner.Value = newValue;
        }

        /// <summary>
        /// Gets the value of a <see cref="TypeSpecificPartGroupBase{T}"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        string IValueProvider.Value {
            get {
                var owner = (TypeSpecificPartGroupBase<T>)this.Owner;
                return owner.ConvertToString(owner.Value);
            }
        }

        #endregion

    }

} // Namespace
