/*
 * Mutable status row for a requested log on a client computer, with log and container ids, status
 * and UTC added and updated times; unlike ContentLogStatusRecord it has no file path.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		RequestedContentLogStatusRecord :
		IRequestedContentLogStatusRecord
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
