using Daltemex.Common;
using Daltemex.Data;
using System;
using System.Collections;

namespace Daltemex.Controls
{
	/// <summary>
	/// Order is virtual folders, then data folders, then items. Items under either data server path
	/// sort by sheet index, and the rest sort by name.
	/// </summary>
	public class NaturalSortComparer : NaturalStringComparer, IComparer
	{
		/// <summary>
		/// Resolved once, when the type is first used.
		/// </summary>
		private static readonly string DataPipePath = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Server);
		private static readonly string DataPipeLocalPath = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Local);

		public NaturalSortComparer(System.ComponentModel.ListSortDirection direction)
			: base(direction)
		{
		}

		/// <summary>A column's sort direction, which is null while the column is unsorted: ascending then.</summary>
		public NaturalSortComparer(System.ComponentModel.ListSortDirection? direction)
			: this(direction ?? System.ComponentModel.ListSortDirection.Ascending)
		{
		}

		int IComparer.Compare(object x, object y)
		{
			//if x and y are both null, they are equal
			if (x == null && y == null)
				return 0;

			//if x is null, and y isn't, then x is higher up in the tree
			if (x == null && y != null)
				return -1;

			//if x isn't null and y is, then x is lower than y in the tree
			if (x != null && y == null)
				return 1;

			//if x == y then they are the same
			if (x == y)
				return 0;

			//folder virtual folder
			if (x is BackboneDataFolder || x is BackboneVirtualFolder)
			{
				if (y is BackboneDataItem)
					return -1;
			}

			if (x is BackboneDataItem)
			{
				if (y is BackboneDataFolder || y is BackboneVirtualFolder)
					return 1;
			}

			// Among folders, virtual folders come before data folders.
			if (x is BackboneDataFolder && y is BackboneVirtualFolder)
				return 1;
			if (x is BackboneVirtualFolder && y is BackboneDataFolder)
				return -1;

			string strX = string.Empty;
			string strY = string.Empty;

			var folderX = x as BackboneDataFolder;

			if (folderX != null)
			{
				strX = folderX.Name;
				strY = (y as BackboneDataFolder).Name;

				return Compare(strX, strY);
			}

			var dataX = x as BackboneDataItem;
			var dataY = y as BackboneDataItem;

			if (dataX != null && dataY != null)
			{
				strX = dataX.Name;
				strY = dataY.Name;

				int comparison;
				if (TryCompareSheets(dataX, dataY, out comparison))
				{
					return comparison;
				}

				return Compare(strX, strY);
			}
			// Any other pairing falls back to comparing ToString results.
			strX = x.ToString();
			strY = y.ToString();

			return Compare(strX, strY);
		}

		private static bool TryCompareSheets(BackboneDataItem xdataItem, BackboneDataItem ydataItem, out int result)
		{
			result = -1;
			// Only x's path decides whether sheet order applies.
			if (xdataItem == null || ydataItem == null || xdataItem.Pointer == null || xdataItem.Pointer.FullPath == null)
				return false;

			var fullPath = xdataItem.Pointer.FullPath;
			// The match is case-insensitive and may occur anywhere in FullPath.
			if (fullPath.IndexOf(DataPipePath, StringComparison.OrdinalIgnoreCase) == -1
				&& fullPath.IndexOf(DataPipeLocalPath, StringComparison.OrdinalIgnoreCase) == -1)
				return false;

			var xSheetIdx = xdataItem.GetSheetIndex();
			var ySheetIdx = ydataItem.GetSheetIndex();
			// -1 means there is no sheet index, so the pair falls back to name order.
			if (xSheetIdx == -1 || ySheetIdx == -1)
				return false;

			result = xSheetIdx.CompareTo(ySheetIdx);
			return true;
		}
	}
}
