/*
 * Finds a studio upgrade package through two supplied resolvers, one from a remote path to a data
 * pointer and one from that pointer to a data item, and exposes the package's local file path.
 * Start runs the resolution once; if the pointer is not yet valid it waits for PointerResolved,
 * and a file-backed item is subscribed so later value changes refresh the path. Success and
 * failure both raise StudioPackageAvailabilityChanged, so listeners read Failed and
 * LocalPackagePath to tell them apart. Close disables the provider and detaches its handlers,
 * after which the IsEnabled checks turn every remaining step into a no-op.
 */
using System;
using System.Diagnostics;
using System.IO;
using Daltemex.Data;

namespace Daltemex.Studio.Upgrade
{
	internal class StudioUpgradePackageProvider : IStudioUpgradePackageProvider
	{
		private Func<string, BackboneDataPointer> _pointerResolution;
		private Func<BackboneDataPointer, BackboneDataItem> _itemResolution;
		private BackboneDataPointer _pointer;
		private BackboneDataItem _studioDataItemPackage;

		public string RemotePackagePath { get { return _remotePackagePath; } }
		public string LocalPackagePath { get; private set; }
		public bool Failed { get; private set; }
		public bool IsEnabled { get; private set; }

		event EventHandler _studioPackageAvailabilityChanged;
		public event EventHandler StudioPackageAvailabilityChanged
		{
			add { _studioPackageAvailabilityChanged += value; }
			remove { _studioPackageAvailabilityChanged -= value; }
		}

		void OnPackageAvailabilityChanged()
		{
			var handler = _studioPackageAvailabilityChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}



		private readonly string _remotePackagePath;
		private bool _hasStarted;

		public StudioUpgradePackageProvider(string remotePath, Func<string, BackboneDataPointer> pointerResolution, Func<BackboneDataPointer, BackboneDataItem> itemResolution)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath");
			// Null is reported separately as ArgumentNullException; empty or all-whitespace text
			// such as "  " is rejected with ArgumentException.
			if (String.IsNullOrWhiteSpace(remotePath)) throw new ArgumentException("invalid", "remotePath");
			if (pointerResolution == null) throw new ArgumentNullException("pointerResolution");
			if (itemResolution == null) throw new ArgumentNullException("itemResolution");
			_pointerResolution = pointerResolution;
			_itemResolution = itemResolution;
			_remotePackagePath = remotePath;
			IsEnabled = true;
		}

		public void Start()
		{
			// _hasStarted makes Start one-shot: a second call, even after a failure, does nothing,
			// and after Close IsEnabled is false so it never starts.
			if (IsEnabled && !_hasStarted)
			{
				_hasStarted = true;
				StartInternal();
			}
		}

		public void Close()
		{
			IsEnabled = false;
			if (_pointer != null)
				_pointer.PointerResolved -= OnRemotePointerResolved;
			if (_studioDataItemPackage != null)
				_studioDataItemPackage.ValueChanged -= StudioDataItemPackageValueChanged;
			_itemResolution = null;
			_pointerResolution = null;
		}

		private void StartInternal()
		{
			if (!IsEnabled) return;
			var pointer = _pointerResolution(_remotePackagePath);
			if (pointer == null)
			{
				Trace.TraceError("Pointer resolution for {0} returned null.", _remotePackagePath);
				StudioPackageRetrivalHasFailed();
				return;
			}
			if (pointer.IsValid)
			{
				ProcessValidRemotePointer(pointer);
				return;
			}
			// The pointer is kept so that Close can remove this handler while resolution is still
			// pending.
			_pointer = pointer;
			_pointer.PointerResolved += OnRemotePointerResolved;
		}

		private void OnRemotePointerResolved(object sender, PointerResolvedEventArgs e)
		{
			var pointer = sender as BackboneDataPointer;
			if (pointer == null)
			{
				Trace.TraceError("Remote pointer resulution for {0} returned null.", _remotePackagePath);
				StudioPackageRetrivalHasFailed();
				return;
			}
			// Unsubscribes first so a later resolution of the same pointer does not process the
			// package a second time.
			pointer.PointerResolved -= OnRemotePointerResolved;
			if (pointer.IsValid)
			{
				ProcessValidRemotePointer(pointer);
				return;
			}

			Trace.TraceError("Remote pointer resulution for {0} returned invalid pointer.", _remotePackagePath);
			StudioPackageRetrivalHasFailed();
		}

		private void ProcessValidRemotePointer(BackboneDataPointer pointer)
		{
			if (!IsEnabled) return;
			_studioDataItemPackage = _itemResolution(pointer);
			if (_studioDataItemPackage == null)
			{
				Trace.TraceError("Obtaining data item {0} has failed, null reference returned.", _remotePackagePath);
				StudioPackageRetrivalHasFailed();
				return;
			}

			// Only file-storage items are watched for value changes; for other storage types the
			// path is read just once, below.
			if (_studioDataItemPackage.DataType.StorageType == StorageType.File)
			{
				_studioDataItemPackage.SubscribeToFile();
				_studioDataItemPackage.ValueChanged += StudioDataItemPackageValueChanged;
			}

			UpdateLocalPackagePath(_studioDataItemPackage);
		}

		private void StudioDataItemPackageValueChanged(object sender, EventArgs e)
		{
			if (_studioDataItemPackage != null)
				UpdateLocalPackagePath(_studioDataItemPackage);
		}

		private void UpdateLocalPackagePath(IDataItem dataItem)
		{
			if (!IsEnabled) return;
			var uri = dataItem.Value as Uri;
			// LocalPath cannot be read from a relative Uri, so such values and null are logged and
			// ignored without raising the event, and LocalPackagePath keeps its previous value.
			if (uri == null || !uri.IsAbsoluteUri)
			{
				Trace.TraceError("Data item value has changed but is null or empty uri {0}", uri);
				return;
			}
			var path = uri.LocalPath;
			LocalPackagePath = path;
			OnPackageAvailabilityChanged();
		}

		private void StudioPackageRetrivalHasFailed()
		{
			Failed = true;
			LocalPackagePath = null;
			OnPackageAvailabilityChanged();
		}
	}
}
