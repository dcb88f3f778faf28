using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

using Daltemex.Common;
using Daltemex.Data;
using Daltemex.IdTypeConstants;
using Daltemex.ModuleFramework.LandeLiaService;
using Daltemex.PlayerView.Common;
using Daltemex.SystemManager.Properties;


namespace Daltemex.SystemManager {
	/// <summary>
	/// Helper class to check custom sort one or more fields at a time.
	/// </summary>
	internal class TableColumnFieldsComparer : IComparer {
		/// <summary>
		/// Static, so the module and lookup converter from the first instance are kept for all
		/// later instances; a later moduleRef is ignored.
		/// </summary>
		static SystemModule _ModuleRef;
		/// <summary>
		/// The sort columns of this comparer.
		/// </summary>
		Dictionary<string, ListSortDirection?> _sortDescriptions;

		static Regex sRegex = new Regex(@"[\W\.]*([\w-[\d]]+|[\d]+)", RegexOptions.Compiled);
		static PlayerIdLookupColumnConverter _PlayerLookupConverter;

		MetaDataDictionary leftMetadata;
		MetaDataDictionary rightMetadata;

		/// <summary>
		/// Constructs a new TableColumnFieldsComparer
		/// </summary>
		/// <param name="sortDescriptions">The fields to sort.</param>
		/// <param name="moduleRef">Module Reference</param>
		public TableColumnFieldsComparer(Dictionary<string, ListSortDirection?> sortDescriptions, SystemModule moduleRef) {
			// Key order is the sort priority; each value must be non-null, since Compare reads
			// .Value.
			_sortDescriptions = sortDescriptions;
			if (_ModuleRef == null) {
				_ModuleRef = moduleRef;
				_PlayerLookupConverter = new PlayerIdLookupColumnConverter(moduleRef);
			}
		}

		#region IComparer Members
		int IComparer.Compare(object x, object y) {
			//if both are null, they are technically the same
			if (x == null && y == null) return 0;

			//Sometimes objects are the same, no need to go through the rest of the code if they are identical objects
			if (x == y) return 0;

			//return minus one if the x is null, but y is not
			if (x == null && y != null) return -1;

			//return one if the y is null, but x is not
			if (x != null && y == null) return 1;

			//For packages, we need to store each Metadatadictonary for comparison since they contain custom metadata fields.
			if (x is MoxieFolderItem) leftMetadata = ((MoxieFolderItem)x).Folder.UserMetadata;
			if (y is MoxieFolderItem) rightMetadata = ((MoxieFolderItem)y).Folder.UserMetadata;


			// This enumerator is advanced once and never read; the loop below enumerates the keys
			// itself.
			var enumerator = _sortDescriptions.Keys.GetEnumerator();
			enumerator.MoveNext();

			int result = 0;

			foreach (string propertyName in _sortDescriptions.Keys) {
				// A key like "User:Region" names a custom metadata column; only the text after the
				// first colon is used as the field name.
				if (propertyName.Contains(":")) {
					result = MetadataFieldCompare(propertyName.Substring(propertyName.IndexOf(":") + 1), _sortDescriptions[propertyName].Value);
				}
				else {
					string xValue = "";
					string yValue = "";
					if (x is MoxieFolderItem) {
						xValue = GetChildItemValue((MoxieFolderItem)x, propertyName);
					}
					else if (x is PlayerIDRecord) {
						xValue = GetChildItemValue((PlayerIDRecord)x, propertyName);
					}
					if (y is MoxieFolderItem) {
						yValue = GetChildItemValue((MoxieFolderItem)y, propertyName);
					}
					else if (y is PlayerIDRecord) {
						yValue = GetChildItemValue((PlayerIDRecord)y, propertyName);
					}

					// Descending is done by swapping arguments, so every tie rule in CompareTokens
					// is reversed as well.
					if (_sortDescriptions[propertyName].Value == ListSortDirection.Descending) {
						result = CompareTokens(yValue, xValue);
					}
					else {
						result = CompareTokens(xValue, yValue);
					}

				}
				// The first column that differs decides; later columns only break ties.
				if (result != 0) break;
			}
			return result;
		}

		private string CapturedStringFromMatch(Match match) {
			return match.Captures[0].Value;
		}

		private int CompareTokens(string left, string right) {
			double leftValue, rightValue;
			// Parsing uses the current culture, so "1,5" may be numeric on one machine and text on
			// another.
			bool leftIsNumeric = double.TryParse(left, out leftValue), rightIsNumeric = double.TryParse(right, out rightValue);
			if (leftIsNumeric) {
				// Numbers sort before text, and an empty value counts as text, so blanks follow
				// numbers.
				if (!rightIsNumeric) return -1;
				if (leftValue < rightValue) return -1;
				if (rightValue < leftValue) return 1;
				// Equal numbers are ordered by text length, longer first: "1.0" comes before "1".
				return Math.Sign(right.Length - left.Length);
			}
			else if (rightIsNumeric) {
				return 1;
			}
			// Text falls back to ordinal, case-insensitive order, so "apple" and "Apple" tie.
			return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
		}

		string GetChildItemValue(MoxieFolderItem folder, string itemToFind) {
			// These columns come from locator segments: Forest at index 1, Domain at 2, Computer
			// at 4; a short locator gives an empty value.
			if (itemToFind.Equals("Computer") || itemToFind.Equals("Domain") || itemToFind.Equals("Forest")) {
				var locatorArray = LocatorTokenizer.Parse(folder.Locator);
				if (itemToFind.Equals("Computer")) {
					if (locatorArray.Count > 4) return locatorArray[4].Name;
					return string.Empty;
				}
				else if (itemToFind.Equals("Domain")) {
					if (locatorArray.Count > 2) return locatorArray[2].Name;
					return string.Empty;
				}
				else if (itemToFind.Equals("Forest")) {
					if (locatorArray.Count > 1) return locatorArray[1].Name;
					return string.Empty;
				}
			}
			if (itemToFind.Equals("UseDataPipeLocalData")) {
				// This flag only has meaning for DataPipe packages; all others sort as empty.
				if (folder.ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.DataPipe)
					return string.Empty;
			}
			// System metadata wins over the named properties below if it has a key with the same
			// name.
			if (folder.Folder.SystemMetadata.ContainsKey(itemToFind)) {
				return folder.Folder.SystemMetadata[itemToFind].Value.ToString();
			}
			if (string.Compare(itemToFind, "Name", StringComparison.OrdinalIgnoreCase) == 0) {
				return folder.Name;
			}
			if (string.Compare(itemToFind, "ApplicationId", StringComparison.OrdinalIgnoreCase) == 0) {
				return KnownMoxieFullTrustApps.GetMoxieKnowAppString(folder.ApplicationId);
			}
			if (itemToFind.Equals("CurrentStatus", StringComparison.OrdinalIgnoreCase)) {
				return folder.CurrentStatusSortable;
			}
			if (itemToFind.Equals("CurrentProgress", StringComparison.OrdinalIgnoreCase)) {
				return folder.CurrentProgressSortable;
			}
			string value;
			if (folder.TryGetValue(itemToFind, out value)) {
				if (value != null) return value;
			}
			return string.Empty;
		}
		string GetChildItemValue(PlayerIDRecord playerId, string itemToFind) {

			string value;

			// Matching is case-insensitive here, unlike the metadata lookups below.
			switch (itemToFind.ToLower()) {
				case "usemonitor":
					// A null UseMonitor shows as Yes, while a null Logging shows as No.
					return playerId.UseMonitor == false ? Resources.No : Resources.Yes;
				case "logging":
					return playerId.Logging == true ? Resources.Yes : Resources.No;
				case "mousecursor":
					return PlayerMouseCursorConverter.FromInt(playerId.MouseCursor);
				case "windowlock":
					return PlayerWindowLockConverter.FromInt(playerId.WindowLock);
				case "windowstate":
					return WindowStateConverter.FromInt(playerId.WindowState);
				case "windowstyle":
					return WindowStyleConverter.FromInt(playerId.WindowStyle);
			}

			if (playerId.Metadata.ContainsKey(itemToFind)) {
				return playerId.Metadata[itemToFind].Value.ToString();
			}
			if (playerId.TryGetValue(itemToFind, out value)) {
				return value;
			}

			object result;
			// Last fallback; a non-string result becomes null through the as cast.
			result = _PlayerLookupConverter.Convert(playerId, null, itemToFind, CultureInfo.CurrentCulture);
			if (result != null) {
				return result as string;
			}
			return string.Empty;
		}

		/// <summary>
		/// Locate a child items value inside a folder.
		/// </summary>
		/// <param name="folder">Folder to search.</param>
		/// <param name="itemToFind">Item whos value we want.</param>
		/// <returns>Return the value.</returns>
		string LocateChildItem(BackboneDataFolder folder, string itemToFind) {
			foreach (var child in folder.Children) {
				foreach (var item in child.Items) {
					// Matches by suffix, so a shorter name can hit a longer item name ending with
					// it.
					if ((item.Pointer.Type != PointerType.CollectionObject) && (item.ToString().EndsWith(itemToFind))) {
						return item.Value.ToString();
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Metadata field compare based on user selections for Ascending or Descending
		/// </summary>
		/// <param name="metadataField">The metadata field to look for</param>
		/// <param name="direction">The listsort direction to use when sorting</param>
		/// <returns>-1, 0 or 1 for comparison</returns>
		int MetadataFieldCompare(string metadataField, ListSortDirection direction) {
			var leftKeyExists = false;
			var rightKeyExists = false;

			//If the column is empty, FolderItems may be different colum counts meaning the left
			//or right metadated may be null. So we have to check. 
			if (leftMetadata != null)
				leftKeyExists = leftMetadata.Keys.Contains(metadataField);
			if (rightMetadata != null)
				rightKeyExists = rightMetadata.Keys.Contains(metadataField);


			// If no items have the key, no need to continue and they are identical
			if (!leftKeyExists && !rightKeyExists) return 0;

			//If left has the key, right doesnt, left must have a value
			if (leftKeyExists && !rightKeyExists) {
				if (direction == ListSortDirection.Ascending) {
					return 1;
				}
				return -1;
			}

			//If right has the key, left doesnt, right must have a value
			if (!leftKeyExists)
				if (rightKeyExists) {
					if (direction == ListSortDirection.Ascending) {
						return -1;
					}
					return 1;
				}

			//Ceck if both have the key
			if (leftKeyExists)
				if (rightKeyExists) {
					//Since we both have the key, we have to compare for nulls
					var rightFieldValue = ((BackboneData)rightMetadata[metadataField]).Value;
					var leftFieldValue = ((BackboneData)leftMetadata[metadataField]).Value;

					//null, null are the same
					if (rightFieldValue == null && leftFieldValue == null) return 0;

					//null right field may or may not be higher in the list
					if (leftFieldValue != null && rightFieldValue == null) {
						if (direction == ListSortDirection.Ascending) {
							return 1;
						}
						return -1;
					}

					//null left field may or may not be higher in the list
					if (leftFieldValue == null && rightFieldValue != null) {
						if (direction == ListSortDirection.Ascending) {
							return -1;
						}
						return 1;
					}

					//We have to check for value types as well. Even if the keys are different, the data could be the same!
					try {
						if (direction == ListSortDirection.Descending) {
							return CompareTokens(rightFieldValue.ToString(), leftFieldValue.ToString());
						}
						return CompareTokens(leftFieldValue.ToString(), rightFieldValue.ToString());
					}
					catch { /* In this case, do nothing. Continue and return 0*/}
				}
			// Reached when both values are present but comparing them throws, so those rows tie.
			return 0;
		}

		#endregion
	}
}
