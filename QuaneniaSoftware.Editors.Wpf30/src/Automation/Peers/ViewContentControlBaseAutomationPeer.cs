using QuaneniaSoftware.Windows;
using System.Windows.Automation.Peers;
using QuaneniaSoftware.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Internal;
using System.Windows.Automation;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:ViewContentControlBase" />.
    /// </summary>
    public class ViewContentControlBaseAutomationPeer : FrameworkElementAutomationPeer {

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewContentControlBaseAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">The <see cref="ViewContentControlBase" /> that is associated with the automation peer.</param>
        public ViewContentControlBaseAutomationPeer(ViewContentControlBase owner)
            : base(owner) {
        }

        #region Base Class Overrides

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The control type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore() {
            return AutomationControlType.Pane;
        }
        
        /// <summary>
        /// Gets the string that describes the name of the class that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore() {
            return this.Owner.GetType().Name;
        }

        #endregion
    }

} // Namespace
