/*
 * Loads the bundle's package list once, in the constructor. The XML file is read from the folder
 * this assembly was loaded from, and each WixPackageProperties element becomes a Package, kept in
 * Data in document order.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Reads BootstrapperApplicationData.xml, which Burn writes beside the bootstrapper
    /// application's assemblies: the bundle's packages in their chain order.
    /// </summary>
    public class BootstrapperApplicationData
    {
        public const string FileName = "BootstrapperApplicationData.xml";

        /// <summary>
        /// Elements are matched by qualified name, so without this namespace the query below would
        /// find no packages.
        /// </summary>
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public BootstrapperApplicationData()
        {
            string folder = Path.GetDirectoryName(typeof(BootstrapperApplicationData).Assembly.Location);
            XDocument document = XDocument.Load(Path.Combine(folder, FileName));
            // A missing InstalledSize attribute gives 0, but a non-numeric one makes the cast
            // throw.
            Data = new BundleData
            {
                Packages = document.Root.Elements(Ns + "WixPackageProperties").Select(element => new Package
                {
                    Id = (string)element.Attribute("Package"),
                    Version = (string)element.Attribute("Version"),
                    InstalledSize = (long?)element.Attribute("InstalledSize") ?? 0
                }).ToArray()
            };
        }

        public BundleData Data { get; private set; }
    }

    public class BundleData
    {
        public Package[] Packages { get; set; }
    }
}
