using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Controls;
using QuaneniaSoftware.Windows.Controls.ColorSelection;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Represents a type that edits a brush.
	/// </summary>
	[DesignTimeVisible(false)]
	public partial class BrushEditor : UserControl {

		private bool isBrushSyncing;

		/// <summary>
		/// Identifies the <see cref="AreEditModeButtonsVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AreEditModeButtonsVisibleProperty = DependencyProperty.Register("AreEditModeButtonsVisible", typeof(bool), typeof(BrushEditor), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="Brush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushEditor), new FrameworkPropertyMetadata((Brush)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnBrushChanged)));

		/// <summary>
		/// Identifies the <see cref="EditMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(BrushEditMode), typeof(BrushEditor), new FrameworkPropertyMetadata(BrushEditMode.NoBrush, new PropertyChangedCallback(OnEditModeChanged)));

		/// <summary>
		/// Identifies the <see cref="IsAlphaComponentEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAlphaComponentEditableProperty = BrushEditBox.IsAlphaComponentEditableProperty.AddOwner(typeof(BrushEditor));

		/// <summary>
		/// Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAlphaComponentVisibleProperty = BrushEditBox.IsAlphaComponentVisibleProperty.AddOwner(typeof(BrushEditor));

		/// <summary>
		/// Identifies the <see cref="IsCloseButtonVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsCloseButtonVisibleProperty = ColorEditor.IsCloseButtonVisibleProperty.AddOwner(typeof(BrushEditor));

		/// <summary>
		/// Identifies the <see cref="SolidColor"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SolidColorProperty = DependencyProperty.Register("SolidColor", typeof(System.Windows.Media.Color), typeof(BrushEditor), new FrameworkPropertyMetadata(Colors.White, new PropertyChangedCallback(OnSolidColorChanged)));

		/// <summary>
		/// Initializes a new instance of the <see cref="BrushEditor"/> class.
		/// </summary>
		public BrushEditor()
			: base() {

			this.InitializeComponent();

			this.SetBinding(BrushEditor.SolidColorProperty, 
				new Binding() { 
					Source = this, 
					Path = new PropertyPath("Brush"), 
					Mode = BindingMode.TwoWay, 
					Converter = new DelegateConverter() { 
						ConvertCallback = delegate(object value, Type targetType, object parameter, CultureInfo culture) {
							System.Windows.Media.Color color;
							return (BrushHelper.TryGetColor(value as Brush, out color) ? color : Binding.DoNothing);
						}, 
						ConvertBackCallback = delegate(object value, Type targetType, object parameter, CultureInfo culture) { 
							if (!(value is System.Windows.Media.Color))
								return null;

							System.Windows.Media.Color? color = ColorHelper.CalculateColor(this.IsAlphaComponentEditable ? ColorEditableParts.Alpha | ColorEditableParts.RGB : ColorEditableParts.RGB, this.SolidColor, (System.Windows.Media.Color)value);
							if (color.HasValue)
								return BrushHelper.CreateBrush(color.Value);

							return null;
						}
					}
				}
			);
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.OnIsVisibleChanged);
			this.UpdateEditMode();
		}

		/// <summary>
		/// Occurs when the property value for <see cref="Brush"/> changes.
		/// </summary>
		private static void OnBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			BrushEditor control = sender as BrushEditor;
			if (control != null)
				control.OnBrushChanged(e.OldValue as Brush, e.NewValue as Brush);
		}

		/// <summary>
		/// Occurs when the property value for <see cref="EditMode"/> changes.
		/// </summary>
		private static void OnEditModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			BrushEditor control = sender as BrushEditor;
			if (control != null)
				control.OnEditModeChanged((BrushEditMode)e.OldValue, (BrushEditMode)e.NewValue);
		}

		/// <summary>
		/// Occurs when the property value for <see cref="SolidColor"/> changes.
		/// </summary>
		private static void OnSolidColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			BrushEditor control = sender as BrushEditor;
			if (control != null)
				control.OnSolidColorChanged((System.Windows.Media.Color)e.OldValue, (System.Windows.Media.Color)e.NewValue);
		}

		/// <summary>
		/// Occurs when the value of the <see cref="UIElement.IsVisible"/> property changes.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			this.UpdateSpectrumColorPicker();
		}

		/// <summary>
		/// Occurs when the no brush radio button is checked.
		/// </summary>
		private void OnNoBrushButtonChecked(object sender, RoutedEventArgs e) {
			this.EditMode = BrushEditMode.NoBrush;
		}

		/// <summary>
		/// Occurs when the solid color brush radio button is checked.
		/// </summary>
		private void OnSolidColorBrushButtonChecked(object sender, RoutedEventArgs e) {
			this.EditMode = BrushEditMode.SolidColorBrush;
		}

		/// <summary>
		/// Synchronizes the spectrum color picker and radio buttons with the edit mode.
		/// </summary>
		private void UpdateEditMode() {
			if (this.EditMode == BrushEditMode.NoBrush) {
				this.SpectrumBrushEditor.IsEnabled = false;
				BindingOperations.ClearBinding(this.SpectrumColorPicker, SpectrumColorPicker.SelectedColorProperty);
				if (this.noBrushMenuItemRadioButton.IsChecked != true)
					this.noBrushMenuItemRadioButton.IsChecked = true;
			}
			else if (this.EditMode == BrushEditMode.SolidColorBrush) {
				this.SpectrumBrushEditor.IsEnabled = true;
				this.SpectrumColorPicker.SetBinding(SpectrumColorPicker.SelectedColorProperty, 
					new Binding() { 
						Source = this, 
						Path = new PropertyPath("SolidColor"), 
						Mode = BindingMode.TwoWay 
					}
				);
				if (this.spectrumMenuItemRadioButton.IsChecked != true)
					this.spectrumMenuItemRadioButton.IsChecked = true;
			}
		}

		/// <summary>
		/// Updates the initial color of the spectrum color picker while the editor is not shown.
		/// </summary>
		private void UpdateSpectrumColorPicker() {
			if (this.SpectrumColorPicker == null)
				return;

			if ((this.IsLoaded) && (this.IsVisible))
				return;

			if (this.EditMode != BrushEditMode.SolidColorBrush)
				return;

			this.SpectrumColorPicker.InitialColor = this.SolidColor;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the edit mode buttons should be visible.
		/// </summary>
		/// <value>
		/// <c>true</c> to show the edit mode radio buttons; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.
		/// </value>
		public bool AreEditModeButtonsVisible {
			get { return (bool)this.GetValue(BrushEditor.AreEditModeButtonsVisibleProperty); }
			set { this.SetValue(BrushEditor.AreEditModeButtonsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the brush being edited.
		/// </summary>
		/// <value>
		/// A <see cref="Brush"/> that specifies the brush being edited.
		/// The default is <c>null</c>.
		/// </value>
		public Brush Brush {
			get { return (Brush)this.GetValue(BrushEditor.BrushProperty); }
			set { this.SetValue(BrushEditor.BrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the type of edit being used.
		/// </summary>
		/// <value>
		/// A <see cref="BrushEditMode"/> value that indicates the <see cref="BrushEditMode"/> being used.
		/// The default is <see cref="BrushEditMode.NoBrush"/>.
		/// </value>
		public BrushEditMode EditMode {
			get { return (BrushEditMode)this.GetValue(BrushEditor.EditModeProperty); }
			set { this.SetValue(BrushEditor.EditModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the alpha component of a color is editable.
		/// </summary>
		/// <value>
		/// <c>true</c> if the alpha component of a color is editable; otherwise, <c>false</c>.
		/// </value>
		public bool IsAlphaComponentEditable { 
			get { return (bool)this.GetValue(BrushEditor.IsAlphaComponentEditableProperty); }
			set { this.SetValue(BrushEditor.IsAlphaComponentEditableProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the alpha component of a color is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the alpha component of a color is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsAlphaComponentVisible { 
			get { return (bool)this.GetValue(BrushEditor.IsAlphaComponentVisibleProperty); }
			set { this.SetValue(BrushEditor.IsAlphaComponentVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the close button is visible.
		/// </summary>
		/// <value>
		/// <c>true</c> if the close button is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsCloseButtonVisible { 
			get { return (bool)this.GetValue(BrushEditor.IsCloseButtonVisibleProperty); }
			set { this.SetValue(BrushEditor.IsCloseButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Occurs when the property value for <see cref="Brush"/> changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnBrushChanged(Brush oldValue, Brush newValue) {
			if (this.isBrushSyncing) return;

			try {
				this.isBrushSyncing = true;

				if (newValue == null)
					this.EditMode = BrushEditMode.NoBrush;
				else if (newValue is SolidColorBrush)
					this.EditMode = BrushEditMode.SolidColorBrush;
			}
			finally {
				this.isBrushSyncing = false;
			}
		}

		/// <summary>
		/// Occurs when the property value for <see cref="EditMode"/> changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnEditModeChanged(BrushEditMode oldValue, BrushEditMode newValue) {
			if (!this.isBrushSyncing) {
				try {
					this.isBrushSyncing = true;

					switch (this.EditMode) {
						case BrushEditMode.SolidColorBrush:
							this.Brush = BrushHelper.CreateBrush(this.SolidColor);
							break;
						case BrushEditMode.NoBrush:
							this.Brush = null;
							break;
					}
				}
				finally {
					this.isBrushSyncing = false;
				}
			}

			this.UpdateEditMode();
		}

		/// <summary>
		/// Occurs when the property value for <see cref="SolidColor"/> changes.
		/// </summary>
		protected virtual void OnSolidColorChanged(System.Windows.Media.Color oldValue, System.Windows.Media.Color newValue) {
			this.UpdateSpectrumColorPicker();
		}

		/// <summary>
		/// Gets or sets the color of the solid color brush.
		/// </summary>
		/// <value>A <see cref="System.Windows.Media.Color"/> that specifies the color of the brush.</value>
		public System.Windows.Media.Color SolidColor {
			get { return (System.Windows.Media.Color)this.GetValue(BrushEditor.SolidColorProperty); }
			set { this.SetValue(BrushEditor.SolidColorProperty, value); }
		}
	}
}
