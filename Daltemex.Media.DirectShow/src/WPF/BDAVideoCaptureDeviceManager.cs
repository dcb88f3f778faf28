/*
 * Exposes one lazily created, shared manager that builds BDAVideoCapturePlayer instances per
 * device index and hands them to requesters through the shared ownership logic of DeviceManager.
 */
using DirectShowLib;
using System;
using Daltemex.Media.DirectShow.Exceptions;

namespace Daltemex.Media.DirectShow.WPF
{
	public sealed class BDAVideoCaptureDeviceManager : DeviceManager
	{
		private static BDAVideoCaptureDeviceManager _Instance;
		public static BDAVideoCaptureDeviceManager Instance
		{
			get
			{
				if(_Instance == null)
				{
					_Instance = new BDAVideoCaptureDeviceManager();
					HasInstance = true;
				}

				return _Instance;
			}
		}

        /// <summary>
        /// Default Ctor
        /// </summary>
        public BDAVideoCaptureDeviceManager() { }

        /// <summary>
        /// Initialized when the type loads, while _Instance is still null, so it reads false until
        /// the Instance getter first creates the manager.
        /// </summary>
        public static bool HasInstance = _Instance == null ? false : true;


        protected override DirectShowPlayer
		GetPlayer(int index)
		{
			return new BDAVideoCapturePlayer(index);
		}

		public BDAVideoCapturePlayer
		GetVideoCapturePlayer(int index, IDeviceOwner requester)
		{
		    // Any failure, including a null requester or a failed player creation, yields null
		    // instead of an exception.
		    try
		    {
                return GetVideoCapturePlayer<BDAVideoCapturePlayer>(index, requester);
            }
		    catch (Exception)
            {
            }

		    return null;
		}

		public void RemoveRequester(IDeviceOwner requester)
		{
			base.RemoveRequester(requester);
		}
	}
}
