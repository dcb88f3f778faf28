/*
 * Immutable set of log id, optional container id, file path and a numeric status code, fixed at
 * construction; the constructor stores the values without checking them.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		ContentLogStatusType
	{
		public
			Guid
			LogId
		{
			get;
			private set;
		}

		public
			Guid?
			ContainerId
		{
			get;
			private set;
		}

		public
			String
			LogFilePath
		{
			get;
			private set;
		}

		public
			Int32
			Status
		{
			get;
			private set;
		}

		public
			ContentLogStatusType(
				Guid logId,
				Guid? containerId,
				String logFilePath,
				Int32 status)
		{
			LogId =
				logId;

			ContainerId =
				containerId;

			LogFilePath =
				logFilePath;

			Status =
				status;
		}
	}
}
