using QuaneniaSoftware.Windows;
using System.Windows.Automation.Peers;
using QuaneniaSoftware.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Internal;
using System.Windows.Automation;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers{
    /// <summary>
    /// An automation peer for a <see cref="T:SlottedItemsPresenter" />.
    /// </summary>
    public class SlottedItemsPresenterAutomationPeer : FrameworkElementAutomationPeer {

        /// <summary>
        /// Initializes a new instance of the <see cref="SlottedItemsPresenterAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="SlottedItemsPresenter"/> that is associated with the automation peer.</param>
        public SlottedItemsPresenterAutomationPeer(SlottedItemsPresenter owner)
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

        /// <summary>
        /// Gets the object that supports the specified control pattern of the element
        /// that is associated with this <see cref="AutomationPeer" />.
        /// </summary>
        /// <param name="patternInterface">One of the enumeration values.</param>
        /// <returns>The object that supports the specified pattern, or null if unsupported.</returns>
        public override object GetPattern(PatternInterface patternInterface) {
            if (PatternInterface.Scroll == patternInterface) {
                var owner = (SlottedItemsPresenter)this.Owner;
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
        /// Gets a value that indicates whether the element that is associated with this
        /// automation peer is understood by the end user as interactive.
        /// </summary>
        /// <returns>False.</returns>
        protected override bool IsControlElementCore() {
            return false;
        }

        #endregion

    }

} // Namespace
