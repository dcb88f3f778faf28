// Stand-in for the vendor's enum list box (QuaneniaSoftware.Windows.Controls.Editors.EnumListBox), written from the
// properties 001's enum edit box, items and drop-down behaviour use: a list box of the values of an enum type.
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuaneniaSoftware.Windows.Controls.Editors {

	/// <summary>A list box that lists the values of <see cref="EnumType"/>.</summary>
	public class EnumListBox : ListBox {

		public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(EnumListBoxDisplayMode), typeof(EnumListBox), new FrameworkPropertyMetadata(EnumListBoxDisplayMode.Name, FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.Register("EnumType", typeof(Type), typeof(EnumListBox), new FrameworkPropertyMetadata(null, OnEnumTypeChanged), IsEnumTypeOrNull);

		public static readonly DependencyProperty UseDescriptionAttributesProperty = DependencyProperty.Register("UseDescriptionAttributes", typeof(bool), typeof(EnumListBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public EnumListBoxDisplayMode DisplayMode {
			get { return (EnumListBoxDisplayMode)GetValue(DisplayModeProperty); }
			set { SetValue(DisplayModeProperty, value); }
		}

		public Type EnumType {
			get { return (Type)GetValue(EnumTypeProperty); }
			set { SetValue(EnumTypeProperty, value); }
		}

		public bool UseDescriptionAttributes {
			get { return (bool)GetValue(UseDescriptionAttributesProperty); }
			set { SetValue(UseDescriptionAttributesProperty, value); }
		}

		protected override DependencyObject GetContainerForItemOverride() {
			return new EnumListBoxItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is EnumListBoxItem;
		}

		private static bool IsEnumTypeOrNull(object value) {
			return value == null || (value is Type && ((Type)value).IsEnum);
		}

		private static void OnEnumTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Type enumType = e.NewValue as Type;
			((EnumListBox)d).ItemsSource = enumType != null ? Enum.GetValues(enumType) : null;
		}
	}
}
