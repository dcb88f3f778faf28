/*
 * Resolves backbone paths and pointers into data items, sheet cells and cell ranges, and wraps
 * them as monitors that scripts can watch. The string overloads call ResolvePointer and pass the
 * pointer to the pointer overloads. A range is expanded cell by cell, each cell going back through
 * GetIDataItem with its own path, into a matrix indexed from the range's top-left corner. The Get*
 * methods throw when a location is missing, while the GetTrigger* methods return null for null
 * input, unsupported pointers and failing dynamic lookups.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Daltemex.BackboneShared;
using Daltemex.Data;
using IDataItem = Daltemex.Data.IDataItem;
using Daltemex.Script.Common;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public static class BackboneConnectionExtensionMethods
	{
		public static BackboneDataItem GetDataItem(this BackboneConnection backboneConnection, string path)
		{
			BackboneDataPointer bdp = backboneConnection.ResolvePointer(path);
			return GetDataItem(backboneConnection, bdp);
		}

		public static BackboneDataItem GetDataItem(this BackboneConnection backboneConnection, BackboneDataPointer pointer)
		{
			// Items are matched by pointer equality and the first match is returned; with no match
			// the ArgumentException below reports the pointer's full path.
			BackboneDataItem[] fi = backboneConnection.FindItems(bdi => bdi.Pointer == pointer);
			if (fi.Length > 0)
			{
				return fi[0];
			}

			throw new ArgumentException("The BackboneDataPointer at '" + pointer.FullPath + "' does not resolve to a BackboneDataItem.");
		}

		public static BackboneDataCell GetDataCell(this BackboneConnection backboneConnection, string path)
		{
			BackboneDataPointer bdp = backboneConnection.ResolvePointer(path);
			return GetDataCell(backboneConnection, bdp);
		}

		public static BackboneDataCell GetDataCell(this BackboneConnection backboneConnection, BackboneDataPointer bdp)
		{
			// The exact runtime type is compared, so a pointer whose type derives from
			// BackboneDataCellPointer is rejected here rather than treated as a cell.
			if (bdp.GetType() == typeof(BackboneDataCellPointer))
			{
				var cellLocator = (BackboneDataCellPointer) bdp;
				return GetDataCell(backboneConnection, cellLocator);
			}
			throw new ArgumentException("The path " + bdp.FullPath + " does not resolve to a BackboneDataCell");
		}

		/// <summary>
		/// Finds the sheet item holding the cell, then the cell within the sheet; a missing cell is
		/// created on the sheet, so this lookup can add a cell as a side effect.
		/// </summary>
		public static BackboneDataCell GetDataCell(this BackboneConnection backboneConnection, BackboneDataCellPointer bdcp)
		{
			BackboneDataItem dataItem = backboneConnection.FindSheetItem(bdcp);
			if (dataItem == null)
			{
				throw new BackboneDataItemNotFoundException("BackboneDataItem Not Found at " + bdcp.FullPath, bdcp.FullPath);
			}

			// A null item value passes through the cast and raises the sheet-not-found exception;
			// a non-null value that is not a BackboneDataSheet makes the cast throw
			// InvalidCastException.
			var bdsheet = (BackboneDataSheet) dataItem.Value;
			if (bdsheet == null)
			{
				throw new BackboneDataSheetNotFoundException("BackboneDataSheet not found at " + bdcp.FullPath, bdcp.FullPath);
			}

			BackboneDataCell cell = bdsheet[bdcp];
			if (cell == null)
			{
				cell = bdsheet.CreateCell(bdcp.CellLocation);
				if (cell == null)
				{
					throw new BackboneDataCellNotFoundException("BackboneDataCell not found at " + bdcp.FullPath + " and the cell could not be created.", bdcp.FullPath);
				}
			}
			return cell;
		}

		public static IDataItem GetIDataItem(this BackboneConnection backboneConnection, string path)
		{
			BackboneDataPointer bdp = backboneConnection.ResolvePointer(path);
			return GetIDataItem(backboneConnection, bdp);
		}

		/// <summary>
		/// Dispatches on the exact pointer type in order: cell pointer, plain item pointer, plain
		/// range pointer; any other pointer, including subclasses of BackboneDataPointer, ends in
		/// the generic exception.
		/// </summary>
		public static IDataItem GetIDataItem(this BackboneConnection backboneConnection, BackboneDataPointer bdp)
		{
			if (bdp.GetType() == typeof(BackboneDataCellPointer))
			{
				return GetDataCell(backboneConnection, bdp.FullPath);
			}

			if (bdp.GetType() == typeof(BackboneDataPointer) && bdp.IsItem)
			{
				return GetDataItem(backboneConnection, bdp.FullPath);
			}

			if (bdp.GetType() == typeof(BackboneDataPointer) && bdp.Type == PointerType.Range)
			{
				// The path must end in two cell references, each one or two capital letters and
				// one to three digits, joined by a colon, e.g. Sheet!B2:C3; a failed match has
				// Length 0.
				Match rangeMatch = Regex.Match(bdp.FullPath, @"(?<StartCell>[A-Z]{1,2}\d{1,3}):(?<EndCell>[A-Z]{1,2}\d{1,3})$");
				if (rangeMatch.Length == 0)
				{
					throw new Exception("Pointer '" + bdp.FullPath + "' does not end with Cell Range");
				}

				string rangeStartCell = rangeMatch.Groups["StartCell"].Value;
				string rangeEndCell = rangeMatch.Groups["EndCell"].Value;

				CellLocation startCellLocation = ExcelStyleHelper.GetCellLocation(rangeStartCell);
				CellLocation endCellLocation = ExcelStyleHelper.GetCellLocation(rangeEndCell);

				var dataItemMatrix = new DataItemMatrix(bdp.Name, bdp);

				// Matrix indexes are offsets from the start cell: for B2:C3 the cells B2, B3, C2
				// and C3 land at (0,0), (0,1), (1,0) and (1,1). An end cell before the start
				// leaves the loops empty and returns an empty matrix.
				for (int c = startCellLocation.Column; c <= endCellLocation.Column; ++c)
				{
					string column = ExcelStyleHelper.NumberToColumnHeaderLetters(c);
					for (int r = startCellLocation.Row; r <= endCellLocation.Row; ++r)
					{
						// Each cell path is the parent path of the range path plus '!', the column
						// letters and the row, resolved through the string overload, so a missing
						// sheet or item throws from the nested call.
						string cellPath = ((Locator) bdp.FullPath).ParentPath;
						cellPath += "!" + ExcelStyleHelper.NumberToColumnHeaderLetters(c) + r;
						IDataItem currentCellIDataItem = GetIDataItem(backboneConnection, cellPath);
						dataItemMatrix.Add(c - startCellLocation.Column, r - startCellLocation.Row, currentCellIDataItem);
					}
				}
				return dataItemMatrix;
			}

			throw new Exception("Could not retrieve IDataItem from Pointer " + bdp.FullPath);
		}

		public static IDataItemScriptValueMonitor GetTriggerIDataItem(this BackboneConnection backboneConnection, string path)
		{
			if (path == null || backboneConnection == null)
			{
				return null;
			}
			BackboneDataPointer bdp = backboneConnection.ResolvePointer(path);
			return GetTriggerIDataItem(backboneConnection, bdp);
		}

		public static IDataItemScriptValueMonitor GetTriggerIDataItem(this BackboneConnection backboneConnection, BackboneDataPointer bdp)
		{
			if (bdp == null || backboneConnection == null)
			{
				Trace.TraceInformation("Could not get value for pointer: {0}, connection is: {1}", bdp, backboneConnection);
				return null;
			}
			// Unlike GetIDataItem these are is checks, so derived pointer types are accepted; a
			// pointer matching an earlier branch never reaches the dynamic or range branches.
			if (bdp is BackboneDataCellPointer)
			{
				BackboneDataCell customDataCell = GetDataCell(backboneConnection, bdp.FullPath);
				if (customDataCell != null)
				{
					return new DataItemScriptValueMonitorWrapper(customDataCell);
				}
			}
			else
			if (bdp.IsItem)
			{
				BackboneDataItem customDataCell = GetDataItem(backboneConnection, bdp.FullPath);
				if (customDataCell != null)
				{
					return new DataItemScriptValueMonitorWrapper(customDataCell);
				}
			}
			else if (bdp is DynamicBackboneDataPointer)
			{
				return TryGetADynamicLocatorMonitor(backboneConnection, bdp);
			}
			else if (bdp.Type == PointerType.Range)
			{
				return GetARangeMonitor(backboneConnection, bdp);
			}

			Trace.TraceInformation("Could not get value for pointer {0}", bdp);
			return null;
		}

		/// <summary>
		/// Builds the same offset-indexed grid as the range branch of GetIDataItem, but into a
		/// DataItemMatrixMonitor, and returns null instead of throwing when the path does not end
		/// in a cell range.
		/// </summary>
		private static IDataItemScriptValueMonitor GetARangeMonitor(BackboneConnection backboneConnection, BackboneDataPointer bdp)
		{
			Match rangeMatch = Regex.Match(bdp.FullPath, @"(?<StartCell>[A-Z]{1,2}\d{1,3}):(?<EndCell>[A-Z]{1,2}\d{1,3})$");
			if (rangeMatch.Length == 0)
			{
				return null;
			}

			string rangeStartCell = rangeMatch.Groups["StartCell"].Value;
			string rangeEndCell = rangeMatch.Groups["EndCell"].Value;

			CellLocation startCellLocation = ExcelStyleHelper.GetCellLocation(rangeStartCell);
			CellLocation endCellLocation = ExcelStyleHelper.GetCellLocation(rangeEndCell);

			var dataItemMatrix = new DataItemMatrixMonitor(bdp.Name, bdp);

			for (int c = startCellLocation.Column; c <= endCellLocation.Column; ++c)
			{
				for (int r = startCellLocation.Row; r <= endCellLocation.Row; ++r)
				{
					string cellPath = ((Locator) bdp.FullPath).ParentPath;
					cellPath += "!" + ExcelStyleHelper.NumberToColumnHeaderLetters(c) + r;
					IDataItem currentCellIDataItem = GetIDataItem(backboneConnection, cellPath);
					dataItemMatrix.Add(c - startCellLocation.Column, r - startCellLocation.Row, currentCellIDataItem);
				}
			}
			return dataItemMatrix;
		}

		private static IDataItemScriptValueMonitor TryGetADynamicLocatorMonitor(BackboneConnection backboneConnection, BackboneDataPointer bdp)
		{
			try
			{
				// Indexing the connection with the pointer evaluates the dynamic location; a range
				// result is rebuilt as a range monitor from the range's own pointer.
				var dynamicValue = backboneConnection[bdp];
				if (dynamicValue is BackboneDataCell)
				{
					return new DataItemScriptValueMonitorWrapper((IDataItem)dynamicValue);
				}
				if (dynamicValue is BackboneDataSheetRange)
				{
					return GetARangeMonitor(backboneConnection, dynamicValue.Pointer);
				}
				throw new ArgumentException("The path " + bdp.FullPath + " does not resolve to a BackboneDataCell or range");
			}
				// if any of the calls to the backbone fail, assume the monitored value does not exist
			catch (Exception ex)
			{
				// Every exception except OutOfMemoryException is swallowed, including the
				// ArgumentException thrown just above, so an unresolvable dynamic location yields
				// null.
				if (ex is OutOfMemoryException)
				{
					throw;
				}
			}


			return null;
		}
	}
}
