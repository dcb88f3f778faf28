/*
 * Keeps the backbone data items and folders that scripts use in two registries, keyed
 * case-insensitively by full path, with each entry a ReferenceCounter wrapping the object.
 * AddReference increments counts and ReleaseReference decrements them. A PropertyChanged
 * subscription on each registered object lets a rename re-key its entry and a deletion drop it. A
 * DispatcherTimer firing every cleanup delay removes entries that are unused and stale or whose
 * object is deleted, unsubscribing them as it goes.
 */
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace Daltemex.Script.Api.Concrete.V3
{
	internal sealed class MoxieObjectsReferenceManager
	{
		/// <summary>
		/// Serves both as the timer interval and as the minimum idle time before an unreferenced
		/// entry can be removed.
		/// </summary>
		private readonly TimeSpan _cleanupDelayMinutes;

		private Dictionary<string, ReferenceCounter<BackboneDataItem>> _allItemsUsedByScripts
			= new Dictionary<string, ReferenceCounter<BackboneDataItem>>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, ReferenceCounter<BackboneDataFolder>> _allFoldersUsedByScripts
			= new Dictionary<string, ReferenceCounter<BackboneDataFolder>>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Created without an explicit dispatcher, so it uses the constructing thread's dispatcher,
		/// and Tick, and with it CleanUp, runs on that thread.
		/// </summary>
		private readonly DispatcherTimer _cleanupTimer = new DispatcherTimer(DispatcherPriority.Background);

		/// <summary>
		/// Rejects zero and negative delays. The timer starts at once, so the first cleanup runs
		/// one delay after construction.
		/// </summary>
		public MoxieObjectsReferenceManager(int cleanupDelayMinutes)
		{
			if (cleanupDelayMinutes <= 0) { throw new ArgumentException("invalid", "cleanUpDelayMinutes"); }

			this._cleanupDelayMinutes = TimeSpan.FromMinutes(cleanupDelayMinutes);

			this._cleanupTimer.Interval = this._cleanupDelayMinutes;
			this._cleanupTimer.IsEnabled = true;
			this._cleanupTimer.Tick += this._clenupTimer_Tick;
		}

		public void AddItem(BackboneDataItem dataItem)
		{
			if (dataItem == null || dataItem.Pointer == null || dataItem.Pointer.FullPath == null)
			{
				Trace.TraceError("Ignored attempt to add invalid data item to MoxieObjectsReferenceManager");
				return;
			}

			string locator = dataItem.Pointer.FullPath;
			ReferenceCounter<BackboneDataItem> cnt = null;
			// An existing entry is left unchanged. A new entry starts with no increment, unlike
			// entries added through AddReference, and is followed through renames and deletion.
			if (!this._allItemsUsedByScripts.TryGetValue(locator, out cnt))
			{
				this._allItemsUsedByScripts.Add(locator, new ReferenceCounter<BackboneDataItem>(locator, dataItem));
				dataItem.PropertyChanged += this.DataItem_PropertyChanged;
			}
		}

		/// <summary>
		/// Folder counterpart of AddItem. Invalid input is traced and ignored, an existing locator
		/// is left untouched, and a new entry gets no increment and is subscribed for rename and
		/// delete tracking.
		/// </summary>
		public void AddFolder(BackboneDataFolder folder)
		{
			if (folder == null || folder.Pointer == null || folder.Pointer.FullPath == null)
			{
				Trace.TraceError("Ignored attempt to add invalid data item to MoxieObjectsReferenceManager");
				return;
			}

			string locator = folder.Pointer.FullPath;
			ReferenceCounter<BackboneDataFolder> cnt = null;
			if (!this._allFoldersUsedByScripts.TryGetValue(locator, out cnt))
			{
				this._allFoldersUsedByScripts.Add(locator, new ReferenceCounter<BackboneDataFolder>(locator, folder));
				folder.PropertyChanged += this.Folder_PropertyChanged;
			}
		}

		/// <summary>
		/// Skips null sequences, null entries and objects already deleted. Every occurrence counts,
		/// so an item listed twice adds two. The PropertyChanged subscription is added only when a
		/// locator is first registered.
		/// </summary>
		public void AddReference(IEnumerable<BackboneDataItem> items, IEnumerable<BackboneDataFolder> folders)
		{
			if (items != null)
			{
				foreach (var item in items)
				{
					if (item != null && !item.IsDeleted)
					{
						var locator = item.Pointer.FullPath;

						ReferenceCounter<BackboneDataItem> cnt = null;
						if (this._allItemsUsedByScripts.TryGetValue(locator, out cnt))
						{
							cnt.Increment();
						}
						else
						{
							ReferenceCounter<BackboneDataItem> newRef = new ReferenceCounter<BackboneDataItem>(locator, item);
							newRef.Increment();
							this._allItemsUsedByScripts.Add(locator, newRef);
							item.PropertyChanged += this.DataItem_PropertyChanged;
						}
					}
				}
			}

			if (folders != null)
			{
				foreach (var folder in folders)
				{
					if (folder != null && !folder.IsDeleted)
					{
						var locator = folder.Pointer.FullPath;
						ReferenceCounter<BackboneDataFolder> cnt = null;

						if (this._allFoldersUsedByScripts.TryGetValue(locator, out cnt))
						{
							cnt.Increment();
						}
						else
						{
							ReferenceCounter<BackboneDataFolder> newRef = new ReferenceCounter<BackboneDataFolder>(locator, folder);
							newRef.Increment();
							this._allFoldersUsedByScripts.Add(locator, newRef);
							folder.PropertyChanged += this.Folder_PropertyChanged;
						}
					}
				}
			}
		}

		/// <summary>
		/// Decrements the matching counters and ignores unknown locators. Entries are not removed
		/// here even at zero; CleanUp removes them once they have gone unused past the delay.
		/// </summary>
		public void ReleaseReference(IEnumerable<string> itemLocators, IEnumerable<string> folderLocators)
		{
			if (itemLocators != null)
			{
				foreach (var locator in itemLocators)
				{
					ReferenceCounter<BackboneDataItem> cnt = null;
					if (this._allItemsUsedByScripts.TryGetValue(locator, out cnt) && cnt != null)
					{
						cnt.Decrement();
					}

				}
			}

			if (folderLocators != null)
			{
				foreach (var locator in folderLocators)
				{
					ReferenceCounter<BackboneDataFolder> cnt = null;
					if (this._allFoldersUsedByScripts.TryGetValue(locator, out cnt) && cnt != null)
					{
						cnt.Decrement();
					}
				}
			}
		}

		/// <summary>
		/// Any IsDeleted notification drops the entry, whatever the new value, and a Name change
		/// re-keys it; other properties are ignored.
		/// </summary>
		private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var bdi = sender as BackboneDataItem;
			if (e.PropertyName == "IsDeleted")
			{
				this.HandleDeletedItem(bdi);
			}
			else if (e.PropertyName == "Name")
			{
				this.HandleRenamedItem(bdi);
			}
		}

		private void Folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var bdi = sender as BackboneDataFolder;
			if (e.PropertyName == "IsDeleted")
			{
				this.HandleDeletedFolder(bdi);
			}
			else if (e.PropertyName == "Name")
			{
				this.HandleRenamedFolder(bdi);
			}
		}

		/// <summary>
		/// Finds the entries holding this folder object, removes each under its old locator and
		/// stores a clone under the folder's current full path. The indexer replaces any entry
		/// already at that path, and the subscription stays because the object is the same.
		/// </summary>
		private void HandleRenamedFolder(BackboneDataFolder dataFolder)
		{
			var affectedRefs = this._allFoldersUsedByScripts.Values
								.Where(r => r.Reference == dataFolder)
								.ToArray();

			foreach (var affectedRef in affectedRefs)
			{
				this._allFoldersUsedByScripts.Remove(affectedRef.Locator);
				var key = dataFolder.Pointer.FullPath;
				this._allFoldersUsedByScripts[key] = affectedRef.CloneWithLocatorUpdate(key);
			}
		}

		/// <summary>
		/// Unsubscribes before removing, so a deleted folder no longer raises events into this
		/// manager.
		/// </summary>
		private void HandleDeletedFolder(BackboneDataFolder dataFolder)
		{
			var affectedRefs = this._allFoldersUsedByScripts.Values
								.Where(r => r.Reference == dataFolder)
								.ToArray();

			foreach (var affectedRef in affectedRefs)
			{
				affectedRef.Reference.PropertyChanged -= this.Folder_PropertyChanged;
				this._allFoldersUsedByScripts.Remove(affectedRef.Locator);
			}
		}

		/// <summary>
		/// Item counterpart of HandleDeletedFolder.
		/// </summary>
		private void HandleDeletedItem(BackboneDataItem dataItem)
		{
			var affectedRefs = this._allItemsUsedByScripts.Values
								.Where(r => r.Reference == dataItem)
								.ToArray();

			foreach (var affectedRef in affectedRefs)
			{
				affectedRef.Reference.PropertyChanged -= this.DataItem_PropertyChanged;
				this._allItemsUsedByScripts.Remove(affectedRef.Locator);
			}
		}

		/// <summary>
		/// Item counterpart of HandleRenamedFolder; the new key is read from
		/// dataItem.Pointer.FullPath after the rename.
		/// </summary>
		private void HandleRenamedItem(BackboneDataItem dataItem)
		{
			var affectedRefs = this._allItemsUsedByScripts.Values
								.Where(r => r.Reference == dataItem)
								.ToArray();

			foreach (var affectedRef in affectedRefs)
			{
				this._allItemsUsedByScripts.Remove(affectedRef.Locator);
				var key = dataItem.Pointer.FullPath;
				this._allItemsUsedByScripts[key] = affectedRef.CloneWithLocatorUpdate(key);
			}
		}

		private void _clenupTimer_Tick(object sender, EventArgs e)
		{
			this.CleanUp();
		}

		private void CleanUp()
		{
			var now = DateTimeOffset.Now;

			// && binds tighter than ||, so an entry is removed when its counter is below 1 and
			// more than the delay has passed since LastTimeUsed, or whenever its object is
			// deleted. With a 5-minute delay, an entry at counter 0 with LastTimeUsed at minute 1
			// survives the tick at minute 5 and is removed at the tick at minute 10.
			var removableFolders = this._allFoldersUsedByScripts.Values
								.Where(r => r.Counter < 1 && now.Subtract(r.LastTimeUsed) > this._cleanupDelayMinutes || r.Reference.IsDeleted)
								.ToArray();
			var removableItems = this._allItemsUsedByScripts.Values
								.Where(r => r.Counter < 1 && now.Subtract(r.LastTimeUsed) > this._cleanupDelayMinutes || r.Reference.IsDeleted)
								.ToArray();

			// The entries are collected into arrays first because a dictionary cannot be modified
			// while it is being enumerated.
			foreach (var item in removableFolders)
			{
				item.Reference.PropertyChanged -= this.Folder_PropertyChanged;
				this._allFoldersUsedByScripts.Remove(item.Locator);
			}
			foreach (var item in removableItems)
			{
				item.Reference.PropertyChanged -= this.DataItem_PropertyChanged;
				this._allItemsUsedByScripts.Remove(item.Locator);
			}
			Trace.TraceInformation("Scripting MoxieObjectsReferenceManager released {0} items and {1} folders", removableItems.Count(), removableFolders.Count());
		}
	}
}
