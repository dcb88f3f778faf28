namespace QuaneniaSoftware.Products.Navigation {

	/// <summary>
	/// Provides resource support for the assembly.
	/// </summary>
	public sealed class SR : SRBase {
		private static volatile SR smSR;

		private SR() {
		}

		// Accessors
		private static SR Instance {
			get {
				if (smSR == null) smSR = new SR();
				return smSR;
			}
		}

		// Methods
		/// <summary>
		/// Clears all custom runtime strings.
		/// </summary>
		public static void ClearCustomStrings() => Instance.ClearCustomStringsCore();

		/// <summary>
		/// Returns a value indicating if the specified custom resource string exists.
		/// </summary>
		/// <param name="name">The name of the resource string that should be checked.</param>
		public static bool ContainsCustomString(string name) => Instance.ContainsCustomStringCore(name);

		/// <summary>
		/// Returns the string resource corresponding to the custom name.
		/// </summary>
		/// <param name="name">The name of the resource string that should be retrieved.</param>
		/// <returns>The custom resource string requested, or <see cref="String.Empty"/> if the resource was not found.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a <see langword="null"/>.</exception>
		public static string GetCustomString(string name) => Instance.GetCustomStringCore(name);

		/// <summary>
		/// Returns the string resource corresponding to the name.
		/// </summary>
		/// <param name="name">The name of the resource string that should be retrieved.</param>
		/// <returns>The resource string requested, or <see cref="String.Empty"/> if the resource was not found.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a <see langword="null"/>.</exception>
		public static string GetString(string name) => Instance.GetStringCore(name, null);

		/// <summary>
		/// Returns the string resource corresponding to the name.
		/// </summary>
		/// <param name="name">One of the <see cref="SRName"/> values.</param>
		/// <returns>The resource string requested, or <see cref="String.Empty"/> if the resource was not found.</returns>
		public static string GetString(SRName name) => SR.GetString(name.ToString());

		/// <summary>
		/// Returns the string resource corresponding to the name, formatted with the specified arguments.
		/// </summary>
		/// <param name="name">The name of the resource string that should be retrieved.</param>
		/// <param name="args">An array of objects to format.</param>
		/// <returns>The resource string requested, or <see cref="String.Empty"/> if the resource was not found.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is a <see langword="null"/>.</exception>
		public static string GetString(string name, params object[] args) => Instance.GetStringCore(name, args);

		/// <summary>
		/// Returns the string resource corresponding to the name.
		/// </summary>
		/// <param name="name">One of the <see cref="SRName"/> values.</param>
		/// <param name="args">An array of objects to format.</param>
		/// <returns>The resource string requested, or <see cref="String.Empty"/> if the resource was not found.</returns>
		public static string GetString(SRName name, params object[] args) => SR.GetString(name.ToString(), args);

		/// <summary>
		/// Removes the specified custom resource string.
		/// </summary>
		/// <param name="name">The name of the resource string that should be removed.</param>
		public static void RemoveCustomString(string name) => Instance.RemoveCustomStringCore(name);

		/// <summary>
		/// Sets the string resource corresponding to the name.
		/// </summary>
		/// <param name="name">The name of the resource string that should be set.</param>
		/// <param name="value">The value of the custom resource.</param>
		public static void SetCustomString(string name, string value) => Instance.SetCustomStringCore(name, value);

		// Properties
		/// <summary>
		/// Returns the manager for the resources contained in the satellite resource assembly.
		/// </summary>
		public override System.Resources.ResourceManager ResourceManager => QuaneniaSoftware.Products.Navigation.SRSatelliteManager.Resources;

	}
}
