using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.ColorSelection;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

    /// <summary>
    /// Represents a default <see cref="Color"/> editor provided by the Shared add-on assembly. Inherits from <see cref="UserControl"/>.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class ColorEditor : UserControl {
        
        /// <summary>
        /// Identifies the color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color?), typeof(ColorEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the <see cref="EditableParts"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditablePartsProperty = ColorEditBox.EditablePartsProperty.AddOwner(typeof(ColorEditor));

        /// <summary>
        /// Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAlphaComponentVisibleProperty = ColorEditBox.IsAlphaComponentVisibleProperty.AddOwner(typeof(ColorEditor));

        /// <summary>
        /// Identifies the <see cref="IsCloseButtonVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(ColorEditor), new FrameworkPropertyMetadata(false));

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorEditor"/> class.
        /// </summary>
        public ColorEditor() {

            // Required to initialize variables
            InitializeComponent();

            // Set the SpectrumColorPicker's value... a little trick so two-way binding works
            this.colorPicker.SetBinding(SpectrumColorPicker.SelectedColorProperty,
                new Binding("Color") { Source = this, Mode = BindingMode.TwoWay, Converter = new DelegateConverter() { ConvertCallback = new DelegateConverter.ConvertDelegate(ConvertColorValueToSpectrumPicker), ConvertBackCallback = new DelegateConverter.ConvertDelegate(ConvertColorValueFromSpectrumPicker) } }
            );

            // Listen for visibility events
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnIsVisibleChanged);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when the <see cref="UIElement.IsVisibleChanged"/> event will fire on the element.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="args">Event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args) {

            // Copy the color to the initial color when the editor is hidden
            if (!IsVisible) {
                Color? color = this.Color;
                if (color != null) {
                    if (this.colorPicker != null) {
                        this.colorPicker.InitialColor = color.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the value needs to be converted for the spectrum color picker.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property, as a <see cref="Type"/> instance.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value. If the method returns null, the valid null value is used.</returns>
        private static object ConvertColorValueToSpectrumPicker(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Color? color = value as Color?;
            return color == null ? Colors.White : (Color)color;
        }

        /// <summary>
        /// Called when the value needs to be converted from the spectrum color picker.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property, as a <see cref="Type"/> instance.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value. If the method returns null, the valid null value is used.</returns>
        private object ConvertColorValueFromSpectrumPicker(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (!(value is Color))
                return null;

            return ColorHelper.CoerceToEditBoxParts(this.EditableParts, this.Color, (Color)value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether the alpha component is visible.
        /// </summary>
        public bool IsAlphaComponentVisible {
            get {
                return (bool)GetValue(IsAlphaComponentVisibleProperty);
            }
            set {
                SetValue(IsAlphaComponentVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Color? Color {
            get {
                return (Color?)GetValue(ColorProperty);
            }
            set {
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the editable color parts.
        /// </summary>
        /// <value>A <see cref="ColorEditableParts"/> where each bit defines an editable part of the edit box.</value>
        public ColorEditableParts EditableParts {
            get {
                return (ColorEditableParts)GetValue(EditablePartsProperty);
            }
            set {
                SetValue(EditablePartsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the close button is visible.
        /// </summary>
        public bool IsCloseButtonVisible {
            get {
                return (bool)GetValue(IsCloseButtonVisibleProperty);
            }
            set {
                SetValue(IsCloseButtonVisibleProperty, value);
            }
        }

        #endregion
    }
}
