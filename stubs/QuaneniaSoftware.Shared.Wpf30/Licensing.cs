// Stand-in for the vendor's licensing in the shared base. It grants nothing: every licence it hands out is
// invalid, so a product's licence token is never valid. It holds no keys and checks none.
using System;
using System.ComponentModel;

namespace QuaneniaSoftware.Products {

	/// <summary>A licence of a vendor product. The stand-in's licences are never valid.</summary>
	public class QuaneniaLicense : License {

		private readonly Type productType;

		/// <summary>Creates the licence record of <paramref name="productType"/>; it grants nothing.</summary>
		public QuaneniaLicense(Type productType) {
			this.productType = productType;
		}

		/// <summary>Gets the type that asked for the licence.</summary>
		public Type ProductType {
			get { return productType; }
		}

		/// <summary>Gets whether the licence allows use of the product: never.</summary>
		public bool IsValid {
			get { return false; }
		}

		/// <summary>Gets the licence key: there is none.</summary>
		public override string LicenseKey {
			get { return null; }
		}

		public override void Dispose() {
		}
	}

	/// <summary>Base of the vendor's licence providers. It grants nothing.</summary>
	public class QuaneniaLicenseProvider : LicenseProvider {

		/// <summary>Makes sure that <paramref name="instance"/>'s type is validated through <paramref name="providerType"/>.</summary>
		public static void EnsureLicenseProvider(object instance, Type providerType) {
			if (instance == null) throw new ArgumentNullException("instance");
			if (providerType == null) throw new ArgumentNullException("providerType");
			LicenseProviderAttribute attribute = (LicenseProviderAttribute)TypeDescriptor.GetAttributes(instance.GetType())[typeof(LicenseProviderAttribute)];
			if (attribute == null || attribute.LicenseProvider != providerType)
				TypeDescriptor.AddAttributes(instance.GetType(), new LicenseProviderAttribute(providerType));
		}

		/// <summary>Returns a licence that is not valid, whatever the context: this stand-in grants nothing.</summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			return new QuaneniaLicense(type);
		}
	}

	/// <summary>The licence provider of a WPF product described by <typeparamref name="TAssemblyInfo"/>. It grants nothing.</summary>
	public class WpfStudioLicenseProvider<TAssemblyInfo> : QuaneniaLicenseProvider where TAssemblyInfo : AssemblyInfo {
	}

	/// <summary>The licence state of a control, created by the control and disposed with it.</summary>
	public abstract class QuaneniaLicenseToken : IDisposable {

		private readonly object owner;

		protected QuaneniaLicenseToken(object owner) {
			this.owner = owner;
		}

		/// <summary>Gets the object that owns the token.</summary>
		public object Owner {
			get { return owner; }
		}

		/// <summary>Gets or sets the licence the provider handed out.</summary>
		public QuaneniaLicense License { get; protected set; }

		/// <summary>Gets whether the product is licensed.</summary>
		public bool IsValid {
			get { return License != null && License.IsValid; }
		}

		/// <summary>Gets whether the product needs no licence at all: vendor products always need one.</summary>
		public bool IsUnlicensedProduct {
			get { return false; }
		}

		/// <summary>Shows the product's about box with its licence state.</summary>
		public void ShowAboutWindow() {
			string product = License != null && License.ProductType != null ? License.ProductType.Assembly.GetName().Name : GetType().Assembly.GetName().Name;
			System.Windows.MessageBox.Show(product + Environment.NewLine + (IsValid ? "Licensed." : "Not licensed."), product);
		}

		public void Dispose() {
			if (License != null) {
				License.Dispose();
				License = null;
			}
		}
	}
}
