// Stand-in for the vendor's product framework in the shared base: assembly product information and the
// string-resource base class that each product's SR derives from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace QuaneniaSoftware.Products {

	/// <summary>The kinds of licence an assembly is sold under.</summary>
	public enum AssemblyLicenseType {
		Other,
		Standard,
		Professional,
	}

	/// <summary>The platforms an assembly targets.</summary>
	public enum AssemblyPlatform {
		Desktop,
		Wpf30,
	}

	/// <summary>Product information of a vendor assembly; each product derives one singleton.</summary>
	public abstract class AssemblyInfo {

		/// <summary>Gets the licence type of the assembly.</summary>
		public abstract AssemblyLicenseType LicenseType { get; }

		/// <summary>Gets the platform of the assembly.</summary>
		public abstract AssemblyPlatform Platform { get; }

		/// <summary>Gets a string that identifies the product.</summary>
		public abstract string ProductCode { get; }

		/// <summary>Gets a number that identifies the product.</summary>
		public abstract int ProductId { get; }
	}

	/// <summary>Base of the per-product string resources: custom strings set by the host win over the resources.</summary>
	public abstract class SRBase {

		private readonly Dictionary<string, string> customStrings = new Dictionary<string, string>();

		/// <summary>Gets the resource manager holding the product's strings.</summary>
		public abstract ResourceManager ResourceManager { get; }

		protected void ClearCustomStringsCore() {
			lock (customStrings)
				customStrings.Clear();
		}

		protected bool ContainsCustomStringCore(string name) {
			lock (customStrings)
				return name != null && customStrings.ContainsKey(name);
		}

		protected string GetCustomStringCore(string name) {
			string value;
			lock (customStrings)
				return name != null && customStrings.TryGetValue(name, out value) ? value : null;
		}

		protected void RemoveCustomStringCore(string name) {
			lock (customStrings)
				customStrings.Remove(name);
		}

		protected void SetCustomStringCore(string name, string value) {
			if (name == null) throw new ArgumentNullException("name");
			lock (customStrings)
				customStrings[name] = value;
		}

		/// <summary>Returns the custom string of <paramref name="name"/>, else the resource, formatted with <paramref name="args"/>.</summary>
		protected string GetStringCore(string name, object[] args) {
			string text = GetCustomStringCore(name);
			if (text == null) {
				ResourceManager manager = ResourceManager;
				try {
					text = manager != null ? manager.GetString(name, CultureInfo.CurrentUICulture) : null;
				}
				catch (MissingManifestResourceException) {
					text = null;
				}
			}
			if (text == null)
				text = name;
			return (args != null && args.Length > 0) ? string.Format(CultureInfo.CurrentCulture, text, args) : text;
		}
	}
}
