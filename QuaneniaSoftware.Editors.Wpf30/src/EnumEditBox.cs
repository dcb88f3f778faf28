#define CODE_ANALYSIS

namespace QuaneniaSoftware.Windows.Controls.Editors {
    /// <summary>
    /// Represents a single-line text editor control that supports enum values.
    /// </summary>
    [System.Windows.StyleTypedProperty(Property = "EnumListBoxStyle", StyleTargetType = typeof(EnumListBox))]
    public class EnumEditBox : QuaneniaSoftware.Windows.Controls.Editors.Primitives.TypeSpecificEditBoxBase<System.Enum> {

        /// <summary>Identifies the <see cref="EnumListBoxStyle"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty EnumListBoxStyleProperty;
        /// <summary>Identifies the <see cref="EnumType"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty EnumTypeProperty;
        /// <summary>Identifies the <see cref="IsEditable"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty IsEditableProperty;
        /// <summary>Identifies the <see cref="UseDescriptionAttributes"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty UseDescriptionAttributesProperty;

        /// <summary>
        /// Initializes static members of the <see cref="EnumEditBox"/> class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static EnumEditBox() {
            // Register the dependency properties
            // ReSharper disable AssignNullToNotNullAttribute
            EnumListBoxStyleProperty = System.Windows.DependencyProperty.Register(nameof(EnumListBoxStyle), typeof(System.Windows.Style), typeof(EnumEditBox), new System.Windows.FrameworkPropertyMetadata(null
                ));
            // ReSharper restore AssignNullToNotNullAttribute
            EnumTypeProperty = Parts.EnumPartGroup.EnumTypeProperty.AddOwner(typeof(EnumEditBox), new System.Windows.FrameworkPropertyMetadata(null, null, coerceValueCallback: (d, baseValue) => {
                var editBox = d as EnumEditBox;

                // Fall back to the type of the current value when no enum type is set
                if (editBox == null) return baseValue;
                if (baseValue != null) return baseValue;
                if (editBox.Value == null) return baseValue;
                return editBox.Value.GetType();
            }
                ));
            IsEditableProperty = Parts.EnumPartGroup.IsEditableProperty.AddOwner(typeof(EnumEditBox));
            UseDescriptionAttributesProperty = Parts.EnumPartGroup.UseDescriptionAttributesProperty.AddOwner(typeof(EnumEditBox));

            // Register property metadata
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumEditBox), new System.Windows.FrameworkPropertyMetadata(typeof(EnumEditBox)));
            PartEditBox.DropDownButtonVisibilityProperty.OverrideMetadata(typeof(EnumEditBox), new System.Windows.FrameworkPropertyMetadata(System.Windows.Visibility.Visible, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.PropertyChangedCallback, PartEditBox.DropDownButtonVisibilityProperty.DefaultMetadata.CoerceValueCallback));
        }

        /// <summary>
        /// Represents a single-line text editor control that supports enum values.
        /// </summary>
        public EnumEditBox() {}

        /// <summary>
        /// Gets or sets the style applied to the <see cref="EnumListBox"/>.
        /// </summary>
        /// <value>
        /// The style applied to the <see cref="EnumListBox"/>.
        /// </value>
        public System.Windows.Style EnumListBoxStyle {
            get => (System.Windows.Style)this.GetValue(EnumListBoxStyleProperty);
            set => this.SetValue(EnumListBoxStyleProperty, value);
        }

        /// <summary>Gets or sets the enum type.</summary>
        /// <value>The enum type.</value>
        public System.Type EnumType {
            get => (System.Type)this.GetValue(EnumTypeProperty);
            set => this.SetValue(EnumTypeProperty, value);
        }

        /// <summary>
        /// Converts a string to a <see cref="System.Enum"/> value.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>
        /// The converted <see cref="System.Enum"/> value.
        /// </returns>
        protected internal override System.Enum ConvertFromString(string text) {
            try {
                // First, use the string value converter since it takes priority over any internalized behavior
                var stringValueConverter = this.StringValueConverter;
                if (stringValueConverter != null) {
                    if (stringValueConverter.CanConvertFromString(text))
                        return stringValueConverter.ConvertFromString(text);
                }

                return Primitives.EnumHelper.ConvertFromString(this.EnumType, text, this.UseDescriptionAttributes);
            } catch (System.Exception ex) {
                if (Primitives.ExceptionHelper.IsUnhandledExceptionSystemException(ex))
                    throw;
            }

            return null;
        }

        /// <summary>
        /// Converts a <see cref="System.Enum"/> to a string value.
        /// </summary>
        /// <param name="value">The <see cref="System.Enum"/> to convert.</param>
        /// <returns>
        /// The converted string value.
        /// </returns>
        protected internal override string ConvertToString(System.Enum value) {
            try {
                // First, use the string value converter since it takes priority over any internalized behavior
                var stringValueConverter = this.StringValueConverter;
                if (stringValueConverter != null) {
                    if (stringValueConverter.CanConvertToString(value))
                        return stringValueConverter.ConvertToString(value);
                }

                return Primitives.EnumHelper.ConvertToString(value, this.UseDescriptionAttributes);
            } catch (System.Exception ex) {
                if (Primitives.ExceptionHelper.IsUnhandledExceptionSystemException(ex))
                    throw;
            }

            return null;
        }

        /// <summary>
        /// Generates the items to be added into the default items collection.
        /// </summary>
        /// <param name="defaultItems">A <see cref="QuaneniaSoftware.Windows.Controls.Editors.Primitives.SlottedItemCollection"/> containing the generated default items.</param>
        protected override void GenerateDefaultItems(QuaneniaSoftware.Windows.Controls.Editors.Primitives.SlottedItemCollection defaultItems) {
            base.GenerateDefaultItems(defaultItems);

            var group = new Editors.Parts.EnumPartGroup();

            // Bind the value/initial value to the ones on the group so they can control things like UpDownSpinning
            Primitives.SyncBinding.CreateBinding(this, InitialValueProperty, group, Parts.Primitives.TypeSpecificPartGroupBase<System.Enum>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
            Primitives.SyncBinding.CreateBinding(this, ValueProperty, group, Parts.Primitives.TypeSpecificPartGroupBase<System.Enum>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

            defaultItems.Add(group);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the provided <see cref="QuaneniaSoftware.Windows.Controls.Editors.EnumEditBox.EnumType"/> can be edited.
        /// </summary>
        /// <value>
        /// <c>true</c> if the <see cref="QuaneniaSoftware.Windows.Controls.Editors.EnumEditBox.EnumType"/> can be edited; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable {
            get => (bool)this.GetValue(IsEditableProperty);
            set => this.SetValue(IsEditableProperty, value);
        }

        /// <summary>
        /// Raises the value changed event after coercing the <see cref="EnumType"/>.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnValueChanged(QuaneniaSoftware.Windows.PropertyChangedRoutedEventArgs<System.Enum> e) {
            this.CoerceValue(EnumTypeProperty);

            base.OnValueChanged(e);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the description attributes need to be used when converting to or from a string.
        /// </summary>
        /// <value>
        /// <c>true</c> if description attributes need to be used; otherwise, <c>false</c>.
        /// </value>
        public bool UseDescriptionAttributes {
            get => (bool)this.GetValue(UseDescriptionAttributesProperty);
            set => this.SetValue(UseDescriptionAttributesProperty, value);
        }
    }
}
