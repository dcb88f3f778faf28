using QuaneniaSoftware.Products;
using System.Security.Cryptography;

namespace QuaneniaSoftware.Products.Editors
{
    /// <remarks><sgdm name="AssemblyInfo topic" path="/Products/Assembly/@name"/></remarks>
    public sealed class AssemblyInfo : QuaneniaSoftware.Products.AssemblyInfo
    {
        #region Class Members

        /// <summary>
        /// The shared instance.
        /// </summary>
        private static AssemblyInfo _instance;

        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Prevents a default instance of the <see cref="AssemblyInfo"/>
        /// class from being created.
        /// </summary>
        private AssemblyInfo() {}

        #endregion

        #region Class Properties / Methods

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        /// <value>The shared instance.</value>
        public static AssemblyInfo Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AssemblyInfo();
                return _instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the license type of the assembly.
        /// </summary>
        /// <value>The license type of the assembly.</value>
        public override AssemblyLicenseType LicenseType
        {
            get { return AssemblyLicenseType.Professional; }
        }

        /// <summary>
        /// Gets the platform of the assembly.
        /// </summary>
        /// <value>The platform of the assembly.</value>
        public override AssemblyPlatform Platform
        {
            get { return AssemblyPlatform.Wpf30; }
        }
        
        /// <summary>Gets a string that uniquely identifies the product.</summary>
        public sealed override string ProductCode
        {
            get { return "HJlQMn"; }
        }

        /// <summary>Gets a integer that uniquely identifies the product.</summary>
        public sealed override int ProductId
        {
            get { return 256; }
        }

        #endregion
    }
}
