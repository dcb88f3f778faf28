namespace QuaneniaSoftware.Products.Navigation {

	/// <summary>
	/// Represents the Navigation logo.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class NavigationLogo : System.Windows.Controls.Canvas {

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationLogo"/> class.
		/// </summary>
		public NavigationLogo() {
			// Required to initialize variables
			this.InitializeComponent();
		}
	}
}
