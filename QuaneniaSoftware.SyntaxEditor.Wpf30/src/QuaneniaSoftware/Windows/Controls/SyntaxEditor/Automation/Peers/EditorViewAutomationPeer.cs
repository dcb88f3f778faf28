using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;


namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
    /// Exposes <see cref="EditorView"/> types to UI Automation.
	/// </summary>
	public class EditorViewAutomationPeer: FrameworkElementAutomationPeer, IScrollProvider {

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="EditorView"/> that is associated with this <see cref="EditorViewAutomationPeer"/>.</param>
        public EditorViewAutomationPeer(EditorView owner) : base(owner) {}

		/// <summary>
		/// Gets the control type of the editor view that is associated with this <see cref="EditorViewAutomationPeer"/>.
		/// </summary>
		/// <returns>A <see cref="AutomationControlType"/> enumeration.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			return AutomationControlType.Custom;
		}

		/// <summary>
		/// Gets the string that describes the name of the element that is associated with this <see cref="EditorViewAutomationPeer"/>.
		/// </summary>
		/// <returns>The type of the editor peer.</returns>
		protected override String GetClassNameCore() {
			return Owner.GetType().Name;
		}

		/// <summary>
		/// Retrieves the object that supports the specified control pattern.
		/// </summary>
		/// <param name="patternInterface">One of the enumeration values.</param>
		/// <returns>
		/// If <paramref name="patternInterface"/> is a value other than Scroll, the value is null. If <paramref name="patternInterface"/> is Scroll then the control provides the behavior necessary to scroll.
		/// </returns>
		public override Object GetPattern(PatternInterface patternInterface) {
			// The scroll pattern applies only for views
			if (PatternInterface.Scroll == patternInterface) 
				return this;

			return null;
		}

		#region IScrollProvider Implementation

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		double IScrollProvider.HorizontalScrollPercent { get { return 0; } }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		double IScrollProvider.HorizontalViewSize { get { return 0; } }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IScrollProvider.HorizontallyScrollable { get { return true; } }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount) {
			var view = (EditorView)Owner;

			switch (horizontalAmount)
			{
				case ScrollAmount.LargeDecrement:
					view.ScrollLeft();
					break;

				case ScrollAmount.SmallDecrement:
					view.ScrollLeft();
					break;

				case ScrollAmount.LargeIncrement:
					view.ScrollRight();
					break;

				case ScrollAmount.SmallIncrement:
					view.ScrollRight();
					break;
			}

			switch (verticalAmount) {
				case ScrollAmount.LargeDecrement:
					view.ScrollPageUp();
					break;

				case ScrollAmount.SmallDecrement:
					view.ScrollUp();
					break;

				case ScrollAmount.LargeIncrement:
					view.ScrollPageDown();
					break;

				case ScrollAmount.SmallIncrement:
					view.ScrollDown();
					break;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IScrollProvider.SetScrollPercent(double horizontalPercent, double verticalPercent) {
			throw new InvalidOperationException();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		double IScrollProvider.VerticalScrollPercent {
			get { return 0; }
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		double IScrollProvider.VerticalViewSize {
			get { return 0; }
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IScrollProvider.VerticallyScrollable {
			get { return true; }
		}

		#endregion

	}

}
