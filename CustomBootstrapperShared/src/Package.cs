namespace CustomBootstrapperShared
{
    /// <summary>
    /// One package of the bundle, as Burn lists it in BootstrapperApplicationData.xml
    /// (a WixPackageProperties element).
    /// </summary>
    public class Package
    {
        public string Id { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Size on disk once installed, in bytes.
        /// </summary>
        public long InstalledSize { get; set; }
    }
}
