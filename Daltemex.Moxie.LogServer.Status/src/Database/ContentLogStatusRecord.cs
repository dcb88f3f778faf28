/*
 * Mutable status row for one log file on a client computer, with log and container ids, file path,
 * status and UTC added and updated times; ContentLogStatusRecordFactory fills it from a DataRow.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		ContentLogStatusRecord :
		IContentLogStatusRecord
	{
		public
			Int64?
			Id
		{
			get;
			set;
		}

		public
			Int64?
			ClientLoggingAgentComputerId
		{
			get;
			set;
		}

		public
			Guid?
			LogId
		{
			get;
			set;
		}

		public
			Guid?
			ContainerId
		{
			get;
			set;
		}

		public
			String
			LogFilePath
		{
			get;
			set;
		}

		public
			ContentLogStatus?
			Status
		{
			get;
			set;
		}



		public
			DateTime?
			AddedDateTimeUtc
		{
			get;
			set;
		}

		public
			DateTime?
			UpdatedDateTimeUtc
		{
			get;
			set;
		}
	}
}
