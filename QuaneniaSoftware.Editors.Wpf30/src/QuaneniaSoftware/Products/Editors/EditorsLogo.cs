using ProductContext = QuaneniaSoftware.Products.Editors.ProductContext;


using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QuaneniaSoftware.Windows;


namespace QuaneniaSoftware.Products.Editors {
	/// <summary>
	/// Provides access to a resources logo as a scalable Canvas object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignTimeVisible(false)]
	public partial class EditorsLogo : System.Windows.Controls.Canvas {

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorsLogo"/> class.
		/// </summary>
		public EditorsLogo() {
			InitializeComponent();
		}

	}

}

namespace QuaneniaSoftware.Products.Editors {

	/// <summary>
	/// Represents a license token that validates the license of this product.
	/// </summary>
	[LicenseProvider(typeof(WpfStudioLicenseProvider<AssemblyInfo>))]
	public sealed class EditorsLicenseToken : QuaneniaLicenseToken {

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorsLicenseToken"/> class.
		/// </summary>
		public EditorsLicenseToken()
			: this(null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorsLicenseToken"/> class.
		/// </summary>
		/// <param name="owner">The instance that owns this license token.</param>
		public EditorsLicenseToken(object owner)
			: base(owner) {

			QuaneniaLicenseProvider.EnsureLicenseProvider(this, typeof(WpfStudioLicenseProvider<AssemblyInfo>));
			this.License = LicenseManager.Validate(typeof(EditorsLicenseToken), this) as QuaneniaLicense;
		}
	}
}
