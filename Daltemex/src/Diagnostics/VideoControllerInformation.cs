namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Class for containing video controller data (Win32_VideoController)
    /// </summary>
    public class VideoControllerInformation
    {
        /// <summary>
        /// Public, unvalidated fields. Each is named after the matching Win32_VideoController
        /// property.
        /// </summary>
        public string                    Name;
        public Availability              Availability;
        public uint                      HorizontalResolution;
        public uint                      VerticalResolution;
        public uint                      BitsPerPixel;
        public AcceleratorCapabilities[] AcceleratorCapabilities;
    }
}
