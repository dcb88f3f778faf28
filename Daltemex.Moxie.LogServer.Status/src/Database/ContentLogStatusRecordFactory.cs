/*
 * Turns query results into ContentLogStatusRecord objects: GetRecords walks the table's rows in
 * order and calls GetRecord for each, so the array has one record per row in the same order, and
 * an empty table gives an empty array.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		ContentLogStatusRecordFactory
	{
		public
			IContentLogStatusRecord[]
			GetRecords(
				DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw
					new ArgumentNullException(
						"dataTable");
			}


			List<IContentLogStatusRecord> records =
				new List<IContentLogStatusRecord>();


			for (Int32 j = 0; j < dataTable.Rows.Count; j += 1)
			{
				DataRow currentDataRow =
					dataTable.Rows[j];


				ContentLogStatusRecord currentRecord =
					GetRecord(
						currentDataRow);


				records.Add(
					currentRecord);
			}


			return
				records.ToArray();
		}

		public
			ContentLogStatusRecord
			GetRecord(
				DataRow dataRow)
		{
			if (dataRow == null)
			{
				throw
					new ArgumentNullException(
						"dataRow");
			}


			ContentLogStatus contentLogStatus =
				ContentLogStatus.LogFileNotFound;


			// The Status cell is read as text and parsed by Enum.TryParse, which accepts either an
			// enum member name or the text of its numeric value.
			Enum.TryParse(
				dataRow[
					"Status"].ToString(),
				out contentLogStatus);


			Guid? containerId =
				null;


			// ContainerId is the only column checked for DBNull; the other casts need a cell of
			// exactly the cast type, since unboxing DBNull, or an Int32 into Int64?, throws
			// InvalidCastException.
			if (dataRow.IsNull("ContainerId") == false)
			{
				containerId =
					(Guid)dataRow[
						"ContainerId"];
			}


			ContentLogStatusRecord result =
				new ContentLogStatusRecord
				{
					Id =
						(Int64?)dataRow[
							"Id"],

					ClientLoggingAgentComputerId =
						(Int64?)dataRow[
							"ClientLoggingAgentComputerId"],

					LogId =
						(Guid?)dataRow[
							"LogId"],

					ContainerId =
						containerId,

					LogFilePath =
						(String)dataRow[
							"LogFilePath"],

					Status =
						contentLogStatus,

					AddedDateTimeUtc =
						(DateTime?)dataRow[
							"AddedDateTimeUtc"],

					UpdatedDateTimeUtc =
						(DateTime?)dataRow[
							"UpdatedDateTimeUtc"]
				};


			return
				result;
		}
	}
}
