/*
 * Mutable status row for one container on a client computer: container id and file path, status,
 * and UTC added and updated times, all nullable so unset fields read as null.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		ContainerStatusRecord :
		IContainerStatusRecord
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
			ContainerId
		{
			get;
			set;
		}


		public
			String
			ContainerFilePath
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
