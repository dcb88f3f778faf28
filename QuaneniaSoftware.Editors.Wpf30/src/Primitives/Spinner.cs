using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	
	/// <summary>
	/// Represents a control that enables a user to select a value from a range of values using two repeat buttons.
	/// </summary>
	/// <remarks>This class supports the internal WPF framework infrastructure and is not intended to be used directly from your code.</remarks>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class Spinner : Control {

		/// <summary>
		/// Identifies the <see cref="CommandTarget"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CommandTargetProperty;

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty;

		// Commands
		private static RoutedCommand commandIncrease = null;
		private static RoutedCommand commandDecrease = null;

		/// <summary>
		/// Gets a value indicating the command to apply for decreasing a value.
		/// </summary>
		public static RoutedCommand DecrementValue { get { return commandDecrease; } }

		/// <summary>
		/// Gets a value indicating the command to apply for increasing a value.
		/// </summary>
		public static RoutedCommand IncrementValue { get { return commandIncrease; } }

		/// <summary>
		/// Initializes static data for the <see cref="Spinner"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static Spinner() {
			// Register dependency properties
			CommandTargetProperty = ButtonBase.CommandTargetProperty.AddOwner(typeof(Spinner));
			OrientationProperty = AnimatedProgressBar.OrientationProperty.AddOwner(
				typeof(Spinner),
				new FrameworkPropertyMetadata(
					Orientation.Vertical,
					Spinner.OnOrientationChanged
				)
			);

			// Register commands
			commandIncrease = new RoutedCommand("IncrementValue", typeof(Spinner));
			commandDecrease = new RoutedCommand("DecrementValue", typeof(Spinner));

			// Set metadata
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(typeof(Spinner)));
		}

		/// <summary>
		/// Called when the Orientation property has been changed.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> the property changed on.</param>
		/// <param name="e">The event arguments (System.Windows.DependencyPropertyChangedEventArgs).</param>
		private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Spinner target = d as Spinner;
			if (target == null) return;
			QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.SpinnerAutomationPeer peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(target) as QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.SpinnerAutomationPeer;
			if (peer == null) return;
			peer.InvalidatePeer();
		}

		/// <summary>
		/// Gets or sets the element that is the command target of the button.
		/// </summary>
		/// <value>
		/// An <see cref="IInputElement"/> that is the command target of the button.
		/// The default is null.
		/// </value>
		public System.Windows.IInputElement CommandTarget {
			get { return (System.Windows.IInputElement)this.GetValue(Spinner.CommandTargetProperty); }
			set { this.SetValue(Spinner.CommandTargetProperty, value); }
		}

		/// <summary>
		/// Returns an automation peer for use by the WPF automation infrastructure.
		/// </summary>
		/// <returns>A new SpinnerAutomationPeer object.</returns>
		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() {
			return new QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.SpinnerAutomationPeer(this);
		}

		/// <summary>
		/// Gets or sets a value indicating how the spinner should be displayed.
		/// </summary>
		/// <value>An <see cref="Orientation"/> value that indicates how the spinner should be displayed.</value>
		/// <remarks>The default value is <see cref="System.Windows.Controls.Orientation.Vertical"/>.</remarks>
		public Orientation Orientation {
			get { return (Orientation)this.GetValue(Spinner.OrientationProperty); }
			set { this.SetValue(Spinner.OrientationProperty, value); }
		}
	}
}
