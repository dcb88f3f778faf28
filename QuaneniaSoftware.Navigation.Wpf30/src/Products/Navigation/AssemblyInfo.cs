namespace QuaneniaSoftware.Products.Navigation
{
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Defines assembly product information.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Generated type.")]
	public sealed class AssemblyInfo : QuaneniaSoftware.Products.AssemblyInfo
	{
		private static AssemblyInfo instance;
		
		/// <summary>
		/// Private constructor to prevent direct instantiation.
		/// </summary>
		private AssemblyInfo() : base()
		{
		}
		
		/// <summary>
		/// Gets the singleton instance of <see cref="AssemblyInfo"/>.
		/// </summary>
		/// <value>The singleton instance of <see cref="AssemblyInfo"/>.</value>
		public static AssemblyInfo Instance
		{
			get
			{
				if (instance == null)
					instance = new AssemblyInfo();
				return instance;
			}
		}

		/// <summary>
		/// Gets the type of license being used for this assembly.
		/// </summary>
		/// <value>One of the <see cref="AssemblyLicenseType"/> enumeration values specifying the type of license being used for this assembly.</value>
		public override AssemblyLicenseType LicenseType
		{
			get { return AssemblyLicenseType.Other; }
		}

		/// <summary>
		/// Gets the platform that this assembly targets.
		/// </summary>
		/// <value>One of the <see cref="AssemblyPlatform"/> enumeration values specifying the platform that this assembly targets.</value>
		public override AssemblyPlatform Platform
		{
			get { return AssemblyPlatform.Desktop; }
		}
		
		/// <summary>
		/// Gets an alphabetic abbreviation for the product the assembly is a part of.
		/// </summary>
		/// <value>An alphabetic abbreviation for the product the assembly is a part of.</value>
		public sealed override string ProductCode
		{
			get { return @"NetNav"; }
		}
		
		/// <summary>
		/// Gets the ID of the product the assembly is a part of.
		/// </summary>
		/// <value>The ID of the product the assembly is a part of.</value>
		public sealed override int ProductId
		{
			get { return 16; }
		}
	}
}
