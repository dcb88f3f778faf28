#define CODE_ANALYSIS

namespace QuaneniaSoftware.Windows.Controls.Editors {
    /// <summary>
    /// Represents an item used within an <see cref="EnumListBox"/>.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class EnumListBoxItem : System.Windows.Controls.ListBoxItem {

        // PropertyKeys
        private static readonly System.Windows.DependencyPropertyKey IsPartiallySelectedPropertyKey;

        /// <summary>Identifies the <see cref="DisplayMode"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty DisplayModeProperty;
        /// <summary>Identifies the <see cref="IsPartiallySelected"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty IsPartiallySelectedProperty;
        /// <summary>Identifies the <see cref="UseDescriptionAttributes"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty UseDescriptionAttributesProperty;

        /// <summary>
        /// Initializes static members of the <see cref="EnumListBoxItem"/> class.
        /// </summary>        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static EnumListBoxItem() {
            // Register the dependency properties
            // ReSharper disable AssignNullToNotNullAttribute
            IsPartiallySelectedPropertyKey = System.Windows.DependencyProperty.RegisterReadOnly(nameof(IsPartiallySelected), typeof(bool), typeof(EnumListBoxItem), new System.Windows.FrameworkPropertyMetadata(false));
            // ReSharper restore AssignNullToNotNullAttribute
            DisplayModeProperty = EnumListBox.DisplayModeProperty.AddOwner(typeof(EnumListBoxItem));
            IsPartiallySelectedProperty = IsPartiallySelectedPropertyKey.DependencyProperty;
            UseDescriptionAttributesProperty = EnumListBox.UseDescriptionAttributesProperty.AddOwner(typeof(EnumListBoxItem));

            // Register property metadata
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumListBoxItem), new System.Windows.FrameworkPropertyMetadata(typeof(EnumListBoxItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumListBoxItem"/> class.
        /// </summary>
        public EnumListBoxItem() {}

        /// <summary>
        /// Gets how the enum will be represented.
        /// </summary>
        /// <value>
        /// How the enum will be represented.
        /// </value>
        public EnumListBoxDisplayMode DisplayMode => (EnumListBoxDisplayMode)this.GetValue(DisplayModeProperty);

        /// <summary>Gets whether the item is partially selected.
        /// </summary>
        /// <value><c>true</c> if this item is partially selected; otherwise, <c>false</c>.</value>
        public bool IsPartiallySelected {
            get => (bool)this.GetValue(IsPartiallySelectedProperty);
            internal set => this.SetValue(IsPartiallySelectedPropertyKey, value);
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
