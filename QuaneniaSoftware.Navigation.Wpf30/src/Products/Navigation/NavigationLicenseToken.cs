namespace QuaneniaSoftware.Products.Navigation {

	/// <summary>
	/// Represents the Navigation license token used to verify a valid license state.
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(QuaneniaSoftware.Products.WpfStudioLicenseProvider<AssemblyInfo>))]
	public sealed class NavigationLicenseToken : QuaneniaSoftware.Products.QuaneniaLicenseToken {

		/// <summary>
		/// Initializes a new instance of the NavigationLicenseToken class.
		/// </summary>
		public NavigationLicenseToken() : this(null) {
		}

		/// <summary>
		/// Initializes a new instance of the NavigationLicenseToken class.
		/// </summary>
		/// <param name="owner">The owner of the new QuaneniaLicenseToken instance.</param>
		public NavigationLicenseToken(object owner) : base(owner) {
			QuaneniaSoftware.Products.QuaneniaLicenseProvider.EnsureLicenseProvider(this, typeof(QuaneniaSoftware.Products.WpfStudioLicenseProvider<AssemblyInfo>));
			this.License = System.ComponentModel.LicenseManager.Validate(typeof(NavigationLicenseToken), this) as QuaneniaSoftware.Products.QuaneniaLicense;
		}
	}
}
