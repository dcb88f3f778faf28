using System.Windows.Automation.Peers;
using System;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Internal;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:TypeSpecificEditBoxBase{T}" />.
    /// </summary>
    /// <typeparam name="T">The type of object being edited.</typeparam>
    public class TypeSpecificEditBoxBaseAutomationPeer<T> : PartEditBoxAutomationPeer, IValueProvider {

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeSpecificEditBoxBaseAutomationPeer{T}"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="TypeSpecificEditBoxBase{T}" />.</param>
        public TypeSpecificEditBoxBaseAutomationPeer(TypeSpecificEditBoxBase<T> owner)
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
            var owner = (TypeSpecificEditBoxBase<T>)this.Owner;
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

        #region IValueProvider Members

        /// <inheritdoc />
        public override object GetPattern(PatternInterface patternInterface) {
            if (PatternInterface.Value == patternInterface)
                return this;
            return base.GetPattern(patternInterface);
        }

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
            var owner = (TypeSpecificEditBoxBase<T>)this.Owner;
            var newValue = owner.ConvertFromString(value);
            if ((newValue == null) && (!owner.IsNullAllowed))
                return;
            owner.Value = newValue;
        }

        /// <summary>
        /// Gets the value of a <see cref="TypeSpecificEditBoxBase{T}"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        string IValueProvider.Value {
            get {
                var owner = (TypeSpecificEditBoxBase<T>)this.Owner;
                return owner.ConvertToString(owner.Value);
            }
        }

        #endregion

    }

} // Namespace
