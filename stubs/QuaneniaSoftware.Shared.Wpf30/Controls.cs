// Stand-in for the vendor shared base's controls (QuaneniaSoftware.Windows, .Controls, .Controls.ColorSelection):
// measurement units, resize modes, a button that drops down a menu, an animated progress bar and a colour picker.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows {

	/// <summary>How a control can be resized by the user.</summary>
	public enum ControlResizeMode {
		None,
		Horizontal,
		Vertical,
		Both,
	}

	/// <summary>The kinds of <see cref="Unit"/>.</summary>
	public enum UnitType {
		Pixel,
		Percentage,
	}

	/// <summary>A length in pixels or in percent of a reference length.</summary>
	[Serializable]
	public struct Unit : IEquatable<Unit> {

		private readonly double value;
		private readonly UnitType type;

		public Unit(double value, UnitType type) {
			this.value = value;
			this.type = type;
		}

		public double Value { get { return value; } }

		public UnitType Type { get { return type; } }

		public static Unit Pixel(double value) {
			return new Unit(value, UnitType.Pixel);
		}

		public static Unit Percentage(double value) {
			return new Unit(value, UnitType.Percentage);
		}

		/// <summary>Returns the length in pixels; a percentage is taken of <paramref name="referenceLength"/>.</summary>
		public double GetPixels(double referenceLength) {
			return type == UnitType.Percentage ? referenceLength * value / 100.0 : value;
		}

		/// <summary>Validation callback: whether <paramref name="value"/> is a unit greater than <paramref name="minimum"/>.</summary>
		public static bool ValidateIsGreaterThan(object value, double minimum) {
			return value is Unit && ((Unit)value).Value > minimum;
		}

		public bool Equals(Unit other) {
			return value.Equals(other.value) && type == other.type;
		}

		public override bool Equals(object obj) {
			return obj is Unit && Equals((Unit)obj);
		}

		public override int GetHashCode() {
			return value.GetHashCode() ^ (int)type;
		}

		public override string ToString() {
			return value.ToString(CultureInfo.InvariantCulture) + (type == UnitType.Percentage ? "%" : "px");
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls {

	/// <summary>A button that, when clicked, drops down its <see cref="PopupMenu"/>.</summary>
	public class PopupButton : Button {

		public static readonly RoutedEvent PopupOpeningEvent = EventManager.RegisterRoutedEvent("PopupOpening", RoutingStrategy.Bubble, typeof(EventHandler<CancelRoutedEventArgs>), typeof(PopupButton));

		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(PopupButton), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty PopupIndicatorProperty = DependencyProperty.Register("PopupIndicator", typeof(object), typeof(PopupButton), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty PopupMenuProperty = DependencyProperty.Register("PopupMenu", typeof(ContextMenu), typeof(PopupButton), new FrameworkPropertyMetadata(null));

		/// <summary>Occurs before the popup opens; a handler may cancel it.</summary>
		public event EventHandler<CancelRoutedEventArgs> PopupOpening {
			add { AddHandler(PopupOpeningEvent, value); }
			remove { RemoveHandler(PopupOpeningEvent, value); }
		}

		public bool IsPopupOpen {
			get { return (bool)GetValue(IsPopupOpenProperty); }
			set { SetValue(IsPopupOpenProperty, value); }
		}

		/// <summary>Gets or sets the element that shows that the button has a popup.</summary>
		public object PopupIndicator {
			get { return GetValue(PopupIndicatorProperty); }
			set { SetValue(PopupIndicatorProperty, value); }
		}

		/// <summary>Gets or sets the menu that drops down.</summary>
		public ContextMenu PopupMenu {
			get { return (ContextMenu)GetValue(PopupMenuProperty); }
			set { SetValue(PopupMenuProperty, value); }
		}

		protected override void OnClick() {
			base.OnClick();
			OpenPopup();
		}

		/// <summary>Raises <see cref="PopupOpening"/>; unless it is cancelled, drops down the <see cref="PopupMenu"/>.</summary>
		protected void OpenPopup() {
			CancelRoutedEventArgs e = new CancelRoutedEventArgs(PopupOpeningEvent, this);
			OnPopupOpening(e);
			ContextMenu menu = PopupMenu;
			if (e.Cancel || menu == null)
				return;
			menu.PlacementTarget = this;
			menu.Placement = PlacementMode.Bottom;
			menu.Closed -= OnPopupMenuClosed;
			menu.Closed += OnPopupMenuClosed;
			menu.IsOpen = true;
			IsPopupOpen = true;
		}

		/// <summary>Raises the <see cref="PopupOpening"/> event.</summary>
		protected virtual void OnPopupOpening(CancelRoutedEventArgs e) {
			RaiseEvent(e);
		}

		private void OnPopupMenuClosed(object sender, RoutedEventArgs e) {
			((ContextMenu)sender).Closed -= OnPopupMenuClosed;
			IsPopupOpen = false;
		}
	}

	/// <summary>A progress bar; an indeterminate one shows the running animation of the theme.</summary>
	public class AnimatedProgressBar : ProgressBar {
	}
}

namespace QuaneniaSoftware.Windows.Controls.ColorSelection {

	/// <summary>A colour picker; its selected colour starts at <see cref="InitialColor"/>.</summary>
	public class SpectrumColorPicker : Control {

		public static readonly DependencyProperty InitialColorProperty = DependencyProperty.Register("InitialColor", typeof(Color), typeof(SpectrumColorPicker), new FrameworkPropertyMetadata(Colors.Black, OnInitialColorChanged));

		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(SpectrumColorPicker), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>Gets or sets the colour the picker starts from; setting it also selects it.</summary>
		public Color InitialColor {
			get { return (Color)GetValue(InitialColorProperty); }
			set { SetValue(InitialColorProperty, value); }
		}

		public Color SelectedColor {
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		private static void OnInitialColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((SpectrumColorPicker)d).SelectedColor = (Color)e.NewValue;
		}
	}
}
