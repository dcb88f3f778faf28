/*
 * Finds which items reference a set of locators, sorts them into a used list and an unused list,
 * and gives each listed item a thumbnail image path. LookupReferences empties the lists and asks
 * the BackboneConnection for references. Answers arrive one at a time through the
 * LocatorReferenceResolved handler subscribed in the constructor. Each item's locator is resolved
 * to a data item, which gets a default icon by data type or extension, then the local file of any
 * custom thumbnail named in its metadata. Thumbnail data items are watched for changes until
 * Close, which also drops the server subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
	public class ReferenceResultModel
	{
		#region Fields

		private BachelorModeService _bachelorModeService;
		private BackboneConnection _dataServer;
		/// <summary>
		/// Keyed case-insensitively by thumbnail full path, so one thumbnail data item is
		/// registered and watched only once however its path is cased. Entries are removed only in
		/// ClearUpThumbnailSubscriptions.
		/// </summary>
		private Dictionary<string, BackboneDataItem> _thumbnailReferenceCollection;
		private ObservableCollection<ReferenceItem> _notBeignUsed;
		private ObservableCollection<ReferenceItem> _beignUsed;
		private ObservableCollection<ReferenceItem> _itemReferences;

		#endregion Fields

		#region Events

		public event EventHandler WorkingLocatorImagePropertyChanged
		{
			add { _workingLocatorImageChanged += value; }
			remove { _workingLocatorImageChanged -= value; }
		}
		private event EventHandler _workingLocatorImageChanged;

		#endregion Events

		#region Properties

		public IBachelorModeService BachelorModeService
		{
			get { return _bachelorModeService; }
		}
		public BackboneConnection DataServer
		{
			get { return _dataServer; }
		}
		public ObservableCollection<ReferenceItem> NotBeignUsedCollection
		{
			get { return _notBeignUsed; }
		}
		public ObservableCollection<ReferenceItem> BeignUsedCollection
		{
			get { return _beignUsed; }
		}
		public ObservableCollection<ReferenceItem> ItemReferencesCollection
		{
			get { return _itemReferences; }
		}

		#endregion Properties

		#region Constructors

		public ReferenceResultModel(BackboneConnection dataServer)
		{
			if (dataServer == null)
			{
				throw new ArgumentNullException("dataServer");
			}
			_dataServer = dataServer;
			_bachelorModeService = new BachelorModeService(_dataServer.LocalServer, "FileCleanupDialog");

			if (_notBeignUsed == null)
			{
				_notBeignUsed = new ObservableCollection<ReferenceItem>();
			}
			if (_beignUsed == null)
			{
				_beignUsed = new ObservableCollection<ReferenceItem>();
			}
			if (_itemReferences == null)
			{
				_itemReferences = new ObservableCollection<ReferenceItem>();
			}
			if (_thumbnailReferenceCollection == null)
			{
				_thumbnailReferenceCollection = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
			}
			// Results of every RequestLocatorUsedByReferences call come back through this handler.
			// Close removes it, so an instance that is never closed stays subscribed to the
			// connection.
			_dataServer.LocatorReferenceResolved += LocatorReferenceResolved;
		}

		#endregion Constructors

		#region Methods

		public void Close()
		{
			// Handlers on thumbnail data items are detached here, so later changes to those files
			// no longer reach this instance.
			ClearUpThumbnailSubscriptions();

			if (_notBeignUsed != null)
			{
				_notBeignUsed.Clear();
			}
			if (_beignUsed != null)
			{
				_beignUsed.Clear();
			}
			if (_itemReferences != null)
			{
				_itemReferences.Clear();
			}

			_dataServer.LocatorReferenceResolved -= LocatorReferenceResolved;
		}
		/// <summary>
		/// Empties all three lists before sending the request, so results of an earlier lookup do
		/// not mix with the new ones. The lists fill in later, as LocatorReferenceResolved fires.
		/// </summary>
		public void LookupReferences(List<string> locators)
		{
			_notBeignUsed.Clear();
			_beignUsed.Clear();
			_itemReferences.Clear();
			_dataServer.RequestLocatorUsedByReferences(locators);

		}
		private void ClearUpThumbnailSubscriptions()
		{
			if (_thumbnailReferenceCollection != null)
			{
				foreach (var item in _thumbnailReferenceCollection.Values)
				{
					item.ValueChanged -= ThumbnailItemChanged;
				}
				_thumbnailReferenceCollection.Clear();
			}
		}
		/// <summary>
		/// Picks an image path by data type first and falls back to the file extension only when no
		/// listed type matches. For example, a Script item with size "Small" gives
		/// "Common/ModuleImages/ScriptEditor_Small", and an unlisted type with a media extension
		/// gives the AssignMedia image.
		/// </summary>
		private string FindImageForBackboneDataType(int dataType, string extension, string sizeString)
		{
			//Now set the icon based on the Backbone type
			if (dataType == (int)DataType.PlaylistBuilder)
			{
				return String.Format(@"Common/ModuleImages/PlaylistBuilder_{0}", sizeString);
			}

			if (dataType == (int)DataType.TrafficDataSource)
			{
				return String.Format(@"Modules/LayoutDesigner/DataConverter/DataConverter_{0}", sizeString);
			}

			if (dataType == (int)DataType.ScheduleBuilder)
			{
				return String.Format(@"Common/ModuleImages/ScheduleBuilder_{0}", sizeString);
			}

			if (dataType == (int)DataType.Widget)
			{
				return String.Format(@"Common/Tree/Sheet_{0}", sizeString);
			}

			if (dataType == (int)DataType.LayoutDesigner)
			{
				return String.Format(@"Common/ModuleImages/LayoutDesigner_{0}", sizeString);
			}

			if (dataType == (int)DataType.MapBuilder)
			{
				return String.Format(@"Common/ModuleImages/MapBuilder_{0}", sizeString);
			}

			if (dataType == (int)DataType.AssignedTask)
			{
				return String.Format(@"Modules/ScriptManager/Statistics/AssignedTask_{0}", sizeString);
			}

			if (dataType == (int)DataType.Script)
			{
				return String.Format(@"Common/ModuleImages/ScriptEditor_{0}", sizeString);
			}

			//By Extension
			if (extension != null && TreeImages.IsMediaExtension(extension))
			{
				return String.Format(@"Modules/SystemManager/PlayerId/AssignMedia_{0}", sizeString);
			}

			//Generic
			return String.Format(@"Modules/LayoutDesigner/Insert/Image_{0}", sizeString);
		}
		/// <summary>
		/// Sets the default icon before resolving a custom thumbnail. UpdateItemsUsingThumbnail
		/// matches by item locator while an item has no image and by ThumbnailLocator once it has
		/// one, so the custom thumbnail found afterwards replaces the default icon through the
		/// thumbnail's own path.
		/// </summary>
		private void GetThumbnailImageForBackboneDataItem(BackboneDataItem dataItem)
		{
			string extension = string.Empty;
			if (dataItem.SystemMetadata != null)
			{
				extension = GridControlHelper.GetExtension(dataItem.SystemMetadata);
			}
			string smallImageString = FindImageForBackboneDataType(dataItem.DataType.Id, extension, "Small");
			if (!string.IsNullOrEmpty(smallImageString))
			{
				UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, smallImageString, true);
			}

			if (dataItem.SystemMetadata != null && dataItem.SystemMetadata.ContainsKey("Thumbnail"))
			{
				ResolveThumbnailLocator(dataItem);
			}
		}
		/// <summary>
		/// If the pointer yields a BackboneDataItem, its icon and thumbnail are resolved and it is
		/// attached to the reference item. Otherwise a fixed gallery icon is applied, which reaches
		/// items located at that path whose image path is still empty.
		/// </summary>
		private void LocatorDataItemAvailable(ReferenceItem refItem, BackboneDataPointer pointer)
		{
			BackboneDataItem dataItem = _dataServer[pointer] as BackboneDataItem;
			if (dataItem != null)
			{
				GetThumbnailImageForBackboneDataItem(dataItem);
				refItem.BackboneDataItem = dataItem;
				refItem.UpdateThumbnailItemInfo();
			}
			else
			{
				//Set thumbnail icon here for when missing file is invalid
				string smallImageString = "Modules/PlaylistBuilder/Insert/Gallery_Medium";
				UpdateItemsUsingThumbnail(pointer.FullPath, smallImageString, false);
			}
		}

		/// <summary>
		/// Each event reports one original locator and, when resolved, one item that references it.
		/// A non-empty ReferenceItemFullPath puts the original locator's item into the used list,
		/// created once and found by OriginalLocator. The referencing item is added to its
		/// ItemsThatReferenceMe unless an equal one is there. The whole step is skipped when a used
		/// item already has the referencing path as its own locator. An empty path puts the item
		/// into the unused list once.
		/// </summary>
		private void LocatorReferenceResolved(object sender, TelvidorLocatorReferenceArgs e)
		{
			if (!string.IsNullOrEmpty(e.ReferenceItemFullPath))//Resolved
			{
				if (_beignUsed != null && !_beignUsed.Any(r => String.Compare(r.Locator, e.ReferenceItemFullPath) == 0))
				{
					ReferenceItem refItemIsReferencedBy = string.IsNullOrEmpty(e.ReferenceItemFullPath) ?
					GridControlHelperResult.BuildPermissionedItem(e) :
					GridControlHelperResult.BuildReferenceItem(e, false, true);

					ReferenceItem refItem = _beignUsed.Where(f => f.Locator == e.OriginalLocator).FirstOrDefault();
					if (refItem == null)
					{
						refItem = GridControlHelperResult.BuildReferenceItemResult(e, false);
						_beignUsed.Add(refItem);
					}

					if (refItem != null)
					{
						ResolveReferenceItemForThumbnail(refItem);
					}

					if (!refItem.ItemsThatReferenceMe.Contains(refItemIsReferencedBy))
					{
						refItem.ItemsThatReferenceMe.Add(refItemIsReferencedBy);
					}
				}
			}
			else//Unresolved
			{
				if (!_notBeignUsed.Any(r => String.Compare(r.Locator, e.ReferenceItemFullPath) == 0))
				{
					if (string.IsNullOrEmpty(e.ReferenceItemFullPath))
					{
						GridControlHelperResult.BuildPermissionedItem(e);
					}
					else
					{
						GridControlHelperResult.BuildReferenceItem(e, false, false);
					}

					ReferenceItem refItem = _notBeignUsed.Where(f => f.Locator == e.OriginalLocator).FirstOrDefault();
					if (refItem == null)
					{
						refItem = GridControlHelperResult.BuildReferenceItemResult(e, false);
						if (refItem != null)
						{
							_notBeignUsed.Add(refItem);
							ResolveReferenceItemForThumbnail(refItem);
						}
					}
				}
			}
		}

		internal void UpdateItemReferences(ReferenceItem selectedRefItem)
		{
			// Replaces the contents rather than the collection, so views bound to
			// ItemReferencesCollection keep the same instance; each referencing item then has its
			// thumbnail resolved.
			_itemReferences.Clear();

			foreach (var item in selectedRefItem.ItemsThatReferenceMe)
			{
				_itemReferences.Add(item);
				ResolveReferenceItemForThumbnail(item);
			}
		}
		/// <summary>
		/// Detaches itself from the pointer, so each subscription made in
		/// ResolveReferenceItemForThumbnail is released after one resolution.
		/// </summary>
		private void ReferenceLocatorPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (pointer != null)
			{
				pointer.PointerResolved -= ReferenceLocatorPointerResolved;
			}
		}
		/// <summary>
		/// Missing items and items without a locator get no thumbnail lookup. A pointer that is
		/// already valid is handled at once; otherwise a handler is attached and runs when the
		/// pointer resolves.
		/// </summary>
		private void ResolveReferenceItemForThumbnail(ReferenceItem refItem)
		{
			if (refItem != null &&
				!refItem.ItemMissing &&
				!String.IsNullOrEmpty(refItem.Locator))
			{
				BackboneDataPointer locaotorPointer = _dataServer.ResolvePointer(refItem.Locator);

				if (locaotorPointer.IsValid)
				{
					LocatorDataItemAvailable(refItem, locaotorPointer);
				}
				else
				{
					locaotorPointer.PointerResolved += ReferenceLocatorPointerResolved;//Subscribe for pointer resolution
				}
			}
		}
		/// <summary>
		/// Reads the "Thumbnail" metadata value as a locator, stores it on matching items, then
		/// resolves it like any other pointer. An exception while reading or storing is swallowed;
		/// if it happens during the read, the value stays empty and nothing further is resolved.
		/// </summary>
		private void ResolveThumbnailLocator(BackboneDataItem dataItem)
		{
			//Is there a Custom thumbnail
			if (dataItem.SystemMetadata.ContainsKey("Thumbnail"))
			{
				string thumbnailValue = string.Empty;
				//Try and set the Thumbanil LOCATOR
				try
				{
					thumbnailValue = dataItem.SystemMetadata["Thumbnail"].Value.ToString();
					UpdateItemsThumbnailLocator(dataItem.Pointer.FullPath, thumbnailValue);
				}
				catch (Exception) { }



				if (!String.IsNullOrEmpty(thumbnailValue)) //Check the LOCATOR
				{
					BackboneDataPointer thumbnailPointer = _dataServer.ResolvePointer(thumbnailValue);

					if (thumbnailPointer.IsValid)
					{
						ThumbnailDataItemAvailable(thumbnailPointer);
					}
					else
					{
						thumbnailPointer.PointerResolved += ThumbnailPointerResolved;
					}
				}
			}
		}
		/// <summary>
		/// Applies the thumbnail's local file to items whose ThumbnailLocator matches this pointer.
		/// It then registers the data item once per path and subscribes to its value and file, so
		/// later updates arrive through ThumbnailItemChanged.
		/// </summary>
		private void ThumbnailDataItemAvailable(BackboneDataPointer pointer)
		{
			BackboneDataItem dataItem = _dataServer[pointer] as BackboneDataItem;
			if (dataItem != null)
			{
				string localPath = ThumbnailLocalPath(dataItem.Value);
				if (!String.IsNullOrEmpty(localPath))
				{
					UpdateItemsUsingThumbnail(pointer.FullPath, localPath, false);
				}

				if (!(_thumbnailReferenceCollection.Keys.Contains(pointer.FullPath)))
				{
					_thumbnailReferenceCollection.Add(pointer.FullPath, dataItem);
					dataItem.ValueChanged += ThumbnailItemChanged;
					dataItem.SubscribeToFile();
				}
			}
		}
		private void ThumbnailItemChanged(object sender, EventArgs e)
		{
			BackboneDataItem dataItem = sender as BackboneDataItem;
			if (dataItem != null)
			{
				string localPath = ThumbnailLocalPath(dataItem.Value);
				if (!string.IsNullOrEmpty(localPath))
				{
					UpdateItemsUsingThumbnail(dataItem.Pointer.FullPath, localPath, false);
				}
			}
		}
		/// <summary>
		/// Returns the Uri's local path only when that file exists. Null, a missing file or any
		/// exception, including one from a value that is not a Uri, gives null.
		/// </summary>
		private string ThumbnailLocalPath(object thumbnailValue)
		{
			if (thumbnailValue != null)
			{
				try
				{
					Uri thumbnailPath = thumbnailValue as Uri;
					if (File.Exists(thumbnailPath.LocalPath))
					{
						return thumbnailPath.LocalPath;
					}
				}
				catch (Exception){}
			}

			return null;
		}
		/// <summary>
		/// Unsubscribes before acting, so a pointer raises this handler at most once. A failed
		/// resolution leaves the items with their default icon.
		/// </summary>
		private void ThumbnailPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			BackboneDataPointer pointer = sender as BackboneDataPointer;
			if (pointer != null)
			{
				pointer.PointerResolved -= ThumbnailPointerResolved;
				if (e.Successful)
				{
					ThumbnailDataItemAvailable(pointer);
				}
			}
		}
		private void UpdateItemsThumbnailLocator(string itemLocator, string thumbnailLocator)
		{
			foreach (var item in _beignUsed)
			{
				if (String.Compare(item.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
				{
					item.ThumbnailLocator = thumbnailLocator;
				}
			}
			foreach (var item in _notBeignUsed)
			{
				if (String.Compare(item.Locator, itemLocator, StringComparison.OrdinalIgnoreCase) == 0)
				{
					item.ThumbnailLocator = thumbnailLocator;
				}
			}
		}

		/// <summary>
		/// For each item in all three lists, the path compared with thumbnailPath is the item's own
		/// locator when defaultImage is true or the item has no image yet, and its ThumbnailLocator
		/// otherwise. For example, a default icon for "A" reaches every item located at "a", with
		/// case ignored. A custom thumbnail at "T" reaches only items that already show an image
		/// and whose ThumbnailLocator is "T".
		/// </summary>
		private void UpdateItemsUsingThumbnail(string thumbnailPath, string imagePath, bool defaultImage)
		{
			string searchString = string.Empty;
			//Beign Used
			foreach (var item in _beignUsed)
			{
				//Support not found thumbnail icons
				searchString = defaultImage || string.IsNullOrEmpty(item.ThumbnailImagePath) ? item.Locator : item.ThumbnailLocator; 

				if (String.Compare(searchString, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
				{
					item.ThumbnailImagePath = imagePath;
				}
			}
			//Not Beign Used
			foreach (var item in _notBeignUsed)
			{
				searchString = defaultImage || string.IsNullOrEmpty(item.ThumbnailImagePath) ? item.Locator : item.ThumbnailLocator;

				if (String.Compare(searchString, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
				{
					item.ThumbnailImagePath = imagePath;
				}
			}
			//Item References
			foreach (var item in _itemReferences)
			{
				searchString = defaultImage || string.IsNullOrEmpty(item.ThumbnailImagePath) ? item.Locator : item.ThumbnailLocator;

				if (String.Compare(searchString, thumbnailPath, StringComparison.OrdinalIgnoreCase) == 0)
				{
					item.ThumbnailImagePath = imagePath;
				}
			}
		}

		#endregion Methods
	}
}
