using System;
using System.Text;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows.Markup;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Win32;
using System.Security;

namespace QuaneniaSoftware.Products.Navigation {
	/// <summary>
	/// Used to obtain a string from the <see cref="SR"/> type.
	/// </summary>
	[TypeConverter(typeof(SRExtensionConverter))]
	[MarkupExtensionReturnType(typeof(string))]
	public class SRExtension : MarkupExtension {
		private string fName;

		internal class SRExtensionConverter : TypeConverter {

			// Methods
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if (destinationType != typeof(InstanceDescriptor)) return base.CanConvertTo(context, destinationType);
				return true;
			}

			[SecurityCritical, SecurityTreatAsSafe]
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				if (destinationType == typeof(InstanceDescriptor)) {
					var extension = value as SRExtension;
					if (extension == null) throw new ArgumentException("Error_NotMarkupExtension");
					ConstructorInfo constructor = typeof(SRExtension).GetConstructor(new Type[] { typeof(string) });
					return new InstanceDescriptor(constructor, new object[] { extension.Name });
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SRExtension"/> class.
		/// </summary>
		public SRExtension() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SRExtension"/> class.
		/// </summary>
		/// <param name="name">The name of the resource string that should be retrieved.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a <see langword="null"/>.</exception>
		public SRExtension(string name) {
			if (name == null) throw new ArgumentNullException("name");
			fName = name;
		}

		/// <summary>
		/// Gets or sets the name of the string contained in <see cref="SR"/>.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is a <see langword="null"/>.</exception>
		[ConstructorArgument("name")]
		public string Name {
			get {
				return fName;
			}
			set {
				if (value == null) throw new ArgumentNullException("value");
				fName = value;
			}
		}

		// Methods
		/// <summary>
		/// When implemented in a derived class, returns an object that is set as the value of the target property for this markup extension. 
		/// </summary>
		/// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
		/// <returns>The value to set on the property where the extension is applied.</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			if (fName != null) {
				try {
					Enum.Parse(typeof(SRName), fName);
				}
				catch (ArgumentException) {
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Error_InvalidResourceName", new object[] { fName }));
				}
				return SR.GetString(fName);
			}
			throw new ArgumentException("Error_ResourceNameCannotBeEmptyMarkup");
		}
	}
}
