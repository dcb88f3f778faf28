/*
 * Builds RequestedContentLogStatusRecord objects from query results: GetRecords maps each table
 * row in order through GetRecord, giving one record per row and an empty array for an empty table.
 * It reads the same columns as ContentLogStatusRecordFactory except LogFilePath.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		RequestedContentLogStatusRecordFactory
	{
		public
			IRequestedContentLogStatusRecord[]
			GetRecords(
				DataTable dataTable)
		{
			if (dataTable == null)
			{
				throw
					new ArgumentNullException(
						"dataTable");
			}


			List<IRequestedContentLogStatusRecord> records =
				new List<IRequestedContentLogStatusRecord>();


			for (Int32 j = 0; j < dataTable.Rows.Count; j += 1)
			{
				DataRow currentDataRow =
					dataTable.Rows[j];


				IRequestedContentLogStatusRecord currentRecord =
					GetRecord(
						currentDataRow);


				records.Add(
					currentRecord);
			}


			return
				records.ToArray();
		}

		public
			IRequestedContentLogStatusRecord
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


			// Status is read as text and parsed with Enum.TryParse, which accepts a member name or
			// the text of its numeric value.
			Enum.TryParse(
				dataRow[
					"Status"].ToString(),
				out contentLogStatus);


			Guid? containerId =
				null;


			// Only ContainerId may be DBNull; the remaining casts need non-null cells of exactly
			// the cast type, otherwise unboxing throws InvalidCastException.
			if (dataRow.IsNull("ContainerId") == false)
			{
				containerId =
					(Guid)dataRow[
						"ContainerId"];
			}


			RequestedContentLogStatusRecord result =
				new RequestedContentLogStatusRecord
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
