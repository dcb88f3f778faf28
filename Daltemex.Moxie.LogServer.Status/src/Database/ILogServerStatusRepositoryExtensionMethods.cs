/*
 * Convenience overloads on ILogServerStatusRepository that take a computer record instead of its
 * separate name parts. Each checks both references, then forwards computer.Forest, computer.Domain
 * and computer.ComputerName with maximumCount unchanged to the matching repository method and
 * returns that array as is.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public static class
		ILogServerStatusRepositoryExtensionMethods
	{
		public static
			IContentLogStatusRecord[]
			GetContentLogStatusesForComputer(
				this ILogServerStatusRepository repository,
				IClientLoggingAgentComputerRecord computer,
				Int32 maximumCount)
		{
			// Null checks run before any repository call, so a null argument fails with
			// ArgumentNullException rather than a NullReferenceException when computer.Forest is
			// read.
			if(repository == null)
			{
				throw
					new ArgumentNullException(
						"repository");
			}

			if (computer == null)
			{
				throw
					new ArgumentNullException(
						"computer");
			}


			// maximumCount is not checked here; its meaning and range are left to the repository.
			IContentLogStatusRecord[] result =
				repository.GetContentLogStatusesForComputer(
					computer.Forest,
					computer.Domain,
					computer.ComputerName,
					maximumCount);


			return
				result;
		}

		public static
			IRequestedContentLogStatusRecord[]
			GetRequestedContentLogStatusesForComputer(
				this ILogServerStatusRepository repository,
				IClientLoggingAgentComputerRecord computer,
				Int32 maximumCount)
		{
			if(repository == null)
			{
				throw
					new ArgumentNullException(
						"repository");
			}

			if (computer == null)
			{
				throw
					new ArgumentNullException(
						"computer");
			}


			IRequestedContentLogStatusRecord[] result =
				repository.GetRequestedContentLogStatusesForComputer(
					computer.Forest,
					computer.Domain,
					computer.ComputerName,
					maximumCount);


			return
				result;
		}

		public static
			IContainerStatusRecord[]
			GetContainerStatuses(
				this ILogServerStatusRepository repository,
				IClientLoggingAgentComputerRecord computer,
				Int32 maximumCount)
		{
			if(repository == null)
			{
				throw
					new ArgumentNullException(
						"repository");
			}

			if (computer == null)
			{
				throw
					new ArgumentNullException(
						"computer");
			}


			// Unlike the other two, this extension's name differs from the repository method it
			// forwards to, GetContainerStatusesForComputer.
			IContainerStatusRecord[] result =
				repository.GetContainerStatusesForComputer(
					computer.Forest,
					computer.Domain,
					computer.ComputerName,
					maximumCount);


			return
				result;
		}
	}
}
