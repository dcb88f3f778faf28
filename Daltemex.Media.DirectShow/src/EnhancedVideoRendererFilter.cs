/*
 * Wraps the Enhanced Video Renderer DirectShow filter and exposes window-drawing controls through
 * its Media Foundation display-control service. InitialzeFilter must run first: it fetches the
 * IMFVideoDisplayControl, sets one input stream, binds the window and disables aspect-ratio
 * correction. The display-control property is the shared state. RepaintVideo throws without it,
 * while the size and position members return empty values or do nothing. Dispose releases the
 * display control before the base filter.
 */
using System;
using System.Runtime.InteropServices;

using Daltemex.Media.DirectShow.Internal;
using Daltemex.Media.MediaFoundation;
using Daltemex.Win32;

namespace Daltemex.Media.DirectShow
{
    /// <summary>
    /// Represents any of the Enhanced Video Renderer (EVR) filters. 
    /// </summary>
    public sealed class EnhancedVideoRendererFilter : Filter
    {
        /// <summary>
        /// Null until InitialzeFilter runs, and null again after Dispose.
        /// </summary>
        internal IMFVideoDisplayControl VideoDisplayControl { get; private set; }
        internal IEVRFilterConfig InternalEVRFilterConfig { get { return (IEVRFilterConfig)InternalFilter; } }

        /// <summary>
        /// Initializes a new <see cref="EnhancedVideoRendererFilter"/> class.
        /// </summary>
        public EnhancedVideoRendererFilter() : base(new EnhancedVideoRenderer() as IBaseFilter, "Enhanced Video Renderer")
        {
        }

        /// <summary>
        /// Initializes the Filter by attaching the video output to the window specified by hwnd.
        /// </summary>
        /// <param name="hwnd">Handle to the window to draw into.</param>
        public void InitialzeFilter(IntPtr hwnd)
        {
            // Checked before any COM call, so a zero handle leaves the filter unconfigured.
            if (hwnd == IntPtr.Zero)
            {
                throw new ArgumentException("Window handle must be defined.", nameof(hwnd));
            }

            VideoDisplayControl = GetVideoDisplayControl(InternalFilter);

            InternalEVRFilterConfig.SetNumberOfStreams(1);

            VideoDisplayControl.SetVideoWindow(hwnd);
            VideoDisplayControl.SetAspectRatioMode(MFVideoAspectRatioMode.None);
        }

		protected override void Dispose(bool disposing)
		{
			// Releases the display control, which was obtained separately from the filter, before
			// the base class disposes the filter itself.
			if (VideoDisplayControl != null) 
				Marshal.ReleaseComObject(VideoDisplayControl);
			VideoDisplayControl = null;
			base.Dispose(disposing);
		}

		private static IMFVideoDisplayControl GetVideoDisplayControl(IBaseFilter filter)
        {
            object iobj;
            var getservice = (IMFGetService)filter;
            getservice.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID, out iobj);
			// If the returned object does not implement the interface, the cast throws. The catch
			// then releases the object so the COM reference is not held, and rethrows.
			try
			{
				return (IMFVideoDisplayControl)iobj;
			}
			catch
			{
				Marshal.ReleaseComObject(iobj);
				throw;
			}
        }

        /// <summary>
        /// Instructs the renderer to repaint the video frame. Typically called in response to window messages. 
        /// </summary>
        public void RepaintVideo()
        {
            if (VideoDisplayControl == null)
            {
                throw new InvalidOperationException("Video must be initialized before calling this method.");
            }

            MediaFoundationError.CheckHR(VideoDisplayControl.RepaintVideo());
        }

        public SIZE NativeVideoSize
        {
            get
            {
                if (VideoDisplayControl != null)
                {
                    SIZE native;
                    SIZE aspectRatio;
                    // The aspect-ratio output is read but discarded.
                    VideoDisplayControl.GetNativeVideoSize(out native, out aspectRatio);

                    return native;
                }

                return new SIZE();
            }
        }

        public void SetWindowPosition(MFRect value)
        {
            if (VideoDisplayControl != null)
            {
                // The normalized source rectangle 0,0,1,1 selects the whole video frame, so only
                // the destination rectangle within the window varies.
                VideoDisplayControl.SetVideoPosition(new MFVideoNormalizedRect(0f, 0f, 1.0f, 1.0f), value);
            }
        }

        public MFRect GetWindowPosition()
        {
            MFVideoNormalizedRect pnormal;
            MFRect pwindow;

            if (VideoDisplayControl != null)
            {
                VideoDisplayControl.GetVideoPosition(out pnormal, out pwindow);
            }
            else
                pwindow = new MFRect();

            return pwindow;
        }
    }
}
