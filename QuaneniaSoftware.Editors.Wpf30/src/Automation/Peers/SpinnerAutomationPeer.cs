using QuaneniaSoftware.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Collections.Generic;
using QuaneniaSoftware.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Internal;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:Spinner" />.
    /// </summary>
    public class SpinnerAutomationPeer : FrameworkElementAutomationPeer {

        /// <summary>
        /// Initializes a new instance of the <see cref="SpinnerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="Spinner"/> that is associated with the automation peer.</param>
        public SpinnerAutomationPeer(Spinner owner)
            : base(owner) {
        }

        #region Base Class Overrides

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore() {
            return AutomationControlType.Spinner;
        }

        /// <summary>
        /// Gets the collection of child elements of the <see cref="T:SpinnerAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// A list of child elements.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        protected override List<AutomationPeer> GetChildrenCore() {
            var result = base.GetChildrenCore();
            if (result != null) {
                for (int index = result.Count - 1; index >= 0; index--) {
                    if (result[index].IsOffscreen())
                        result.RemoveAt(index);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the string that describes the name of the class that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore() {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:Spinner" /> is oriented horizontally or vertically.
        /// </summary>
        /// <returns>
        /// The value of AutomationOrientation.Horizontal or AutomationOrientation.Vertical.
        /// </returns>
        protected override AutomationOrientation GetOrientationCore() {
            var owner = (Spinner)this.Owner;
            if (owner.Orientation == System.Windows.Controls.Orientation.Horizontal)
                return AutomationOrientation.Horizontal;
            return AutomationOrientation.Vertical;
        }

        #endregion
    }

} // Namespace
