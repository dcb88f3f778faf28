using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow.WPF
{
    /// <summary>
    /// Manages rendering video capture streams
    /// </summary>
    public sealed class VideoCaptureDeviceManager : DeviceManager
    {
        #region Member Variables

        /// <summary>
        /// HasInstance is evaluated once, when the type initializes and this is still null. So it
        /// starts false and turns true only on the first Instance read.
        /// </summary>
        private static VideoCaptureDeviceManager _Instance = null;

        #endregion

        /// <summary>
        /// Gets whether an instance of this class has been created.
        /// </summary>
        public static bool HasInstance = _Instance != null;

        /// <summary>
        /// Gets an instance of this class.
        /// </summary>
        public static VideoCaptureDeviceManager Instance
        {
            get
            {
                // Created on the first read. Later reads return the same object.
                if (_Instance == null)
                {
                    _Instance = new VideoCaptureDeviceManager();
                    HasInstance = true;
                }
                return _Instance;
            }
        }

        /// <inheritdoc/>
        protected override DirectShowPlayer GetPlayer(int index)
        {
            // Each call builds a fresh player with its own AnalogCaptureDevice for that index.
            return new VideoCapturePlayer(index);
        }

        /// <summary>
        /// Gets the Video Capture Player for the current device manager.
        /// </summary>
        /// <param name="index">The index in the collection of Capture Devices to create the <see cref="VideoCapturePlayer"/> for.</param>
        /// <param name="requester">The requester asking for the Player.</param>
        /// <returns>The <see cref="VideoCapturePlayer"/> for the specified index and requester.</returns>
        public VideoCapturePlayer GetVideoCapturePlayer(int index, IDeviceOwner requester)
        {
            return GetVideoCapturePlayer<VideoCapturePlayer>(index, requester);
        }

        /// <summary>
        /// Removes the requester.
        /// </summary>
        /// <param name="requester">The requester to remove from the device manager.</param>
        public new void RemoveRequester(IDeviceOwner requester)
        {
            // This hides the base member rather than overriding it, so calls through a
            // DeviceManager reference go straight to the base.
            base.RemoveRequester(requester);
        }
    }
}
