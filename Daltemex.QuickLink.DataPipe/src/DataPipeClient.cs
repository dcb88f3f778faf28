using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.DataPipe.Model;
using Daltemex.QuickLink.Logging.Interfaces;
using System.Reflection;
using System.Globalization;

namespace Daltemex.QuickLink.DataPipe
{
	/// <summary>
	/// Client object to be used by external applications for Data Pipe access.
	/// </summary>
	public class DataPipeClient : IDataPipeClient
	{
		private ILogService _logService;
		private IDataPipeService _dataPipeService;

		/// <summary>
		/// Initializes a new instance of the <see cref="Daltemex.QuickLink.DataPipe.DataPipeClient"/> class.
		/// </summary>
		/// <param name="logService">Log service.</param>
		/// <param name="dataPipeService">Data pipe service.</param>
		public DataPipeClient(ILogService logService, IDataPipeService dataPipeService)
		{
			if (logService == null)
			{
				throw new ArgumentNullException("logService");
			}

			if (dataPipeService == null)
			{
				throw new ArgumentNullException("dataPipeService");
			}

			_logService = logService;
			_dataPipeService = dataPipeService;
		}

		/// <summary>
		/// Gets a value indicating whether data pipe is connected.
		/// </summary>
		/// <value><c>true</c> if is data pipe connected; otherwise, <c>false</c>.</value>
		public bool IsDataPipeConnected
		{
			get
			{
				// Either connection counts: the backup is only tried when the primary fails to
				// connect, so a client on the backup still reports itself as connected.
				return _dataPipeService.IsPrimaryConnected || _dataPipeService.IsBackupConnected;
			}
		}

		/// <summary>
		/// Gets the sheet name collection from server.
		/// </summary>
		/// <returns>String list of sheet names.</returns>
		public string[] GetSheetNameCollection()
		{
			// Stays null until the first initial load from the server completes, so callers get
			// null rather than an empty array before that.
			return DataPipeLocal.SheetNames;
		}

		/// <summary>
		/// Gets the sheet name.
		/// </summary>
		/// <returns>The sheet name.</returns>
		/// <param name="sheetIndex">Sheet index.</param>
		public string GetSheetNameBySheetIndex(int sheetIndex)
		{
            // Any index the server has not named, including a negative one, falls back to a
            // one-based label, so index 0 becomes "Sheet 1".
            if (DataPipeLocal.SheetNames != null && sheetIndex >= 0 && DataPipeLocal.SheetNames.Length > sheetIndex)
            {
                return DataPipeLocal.SheetNames[sheetIndex];
            }

			return string.Format(CultureInfo.CurrentCulture, "Sheet {0}", sheetIndex + 1);
		}

		/// <summary>
		/// Get cell value by cell location A1 notation.
		/// </summary>
		/// <param name="cellLocation">A1 notation.</param>
		/// <returns>Cell value in string.</returns>
		public string GetCellValue(string cellLocation)
		{
			// The zones keep their cells as "S1R2C3"; both notations are read.
			CellLocationType locationType;
			DataPipeCell.TryParse(cellLocation, out locationType);
			DataPipeCell dataPipeCell = new DataPipeCell(cellLocation, locationType);
			return GetCellValue(dataPipeCell.Sheet, dataPipeCell.Row, dataPipeCell.Column);
		}

		/// <summary>
		/// Get cell value by sheet, row, and column address.
		/// </summary>
		/// <param name="sheetIndex">Sheet index.</param>
		/// <param name="rowNumber">Row number.</param>
		/// <param name="columnNumber">Column number.</param>
		/// <returns>Cell value.</returns>
		public string GetCellValue(int sheetIndex, int rowNumber, int columnNumber)
		{
			// Linear scan of the local copy. If more than one entry matches, the first one wins. A
			// cell never received reads as an empty string, not null.
			DataPipeCell dataPipeCell = DataPipeLocal.DataPipeCellCollection.Where(x => x.Sheet == sheetIndex && x.Row == rowNumber && x.Column == columnNumber).FirstOrDefault();

			if (dataPipeCell != null)
			{
				return dataPipeCell.Value;
			}

			return string.Empty;
		}

		/// <summary>
		/// Get all cells belonged to specific excel sheet.
		/// </summary>
		/// <param name="sheetIndex">Sheet index.</param>
		/// <returns>Cell collection.</returns>
		public IEnumerable<DataPipeCell> GetSheetCells(int sheetIndex)
		{
			// ToArray takes a snapshot, so later updates from the server do not change a result
			// already returned.
			return DataPipeLocal.DataPipeCellCollection.Where(x => x.Sheet == sheetIndex).ToArray();
		}

		/// <summary>
		/// Update a cell via Data Pipe using A1 notation.
		/// </summary>
		/// <param name="cellLocation">A1 notation.</param>
		/// <param name="value">Value to be updated.</param>
		public bool UpdateCell(string cellLocation, string value)
		{
			CellLocationType locationType;
			DataPipeCell.TryParse(cellLocation, out locationType);
			DataPipeCell dataPipeCell = new DataPipeCell(cellLocation, locationType);
			return UpdateCell(dataPipeCell.Sheet, dataPipeCell.Row, dataPipeCell.Column, value);
		}

		/// <summary>
		/// Update a cell via Data Pipe using with specific sheet, row, and column position.
		/// </summary>
		/// <param name="sheetIndex">Sheet index.</param>
		/// <param name="rowNumber">Row number.</param>
		/// <param name="columnNumber">Column number.</param>
		/// <param name="value">Value to be updated.</param>
		public bool UpdateCell(int sheetIndex, int rowNumber, int columnNumber, string value)
		{
			if (sheetIndex < 0)
			{
				throw new ArgumentOutOfRangeException("sheetIndex", "sheet must be set.");
			}

			// Rows and columns are only rejected when zero; negative values pass these checks
			// unlike the sheet index.
			if (rowNumber == 0)
			{
				throw new ArgumentOutOfRangeException("rowNumber", "row must be set.");
			}

			if (columnNumber == 0)
			{
				throw new ArgumentOutOfRangeException("columnNumber", "column must be set.");
			}

			try
			{
				bool result = false;

				// Reads the connection manager directly rather than the injected service, so this
				// check and IsDataPipeConnected can disagree.
				if (DataPipeConnectionManager.IsPrimaryConnected || DataPipeConnectionManager.IsBackupConnected)
				{
					// The local copy is only updated after the send is accepted, so it never shows
					// a value the server was not sent. Returns false without throwing when neither
					// connection is up.
					if (DataPipeConnectionManager.SendData(sheetIndex, rowNumber, columnNumber, value))
					{
						DataPipeCell dataPipeCell = new DataPipeCell(sheetIndex, rowNumber, columnNumber, value);

						if (dataPipeCell != null)
						{
							DataPipeLocal.AddDataPipeCell(dataPipeCell);
						}

						result = true;
					}
				}

				return result;
			}
			catch (Exception exception)
			{
				// The arguments are logged as sheet, column, row, which is not the parameter
				// order.
				_logService.LogError(exception, MethodBase.GetCurrentMethod(), sheetIndex, columnNumber, rowNumber, value);
				throw;
			}
		}
	}
}
