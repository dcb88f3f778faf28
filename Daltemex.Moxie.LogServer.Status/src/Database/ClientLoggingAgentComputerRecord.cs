/*
 * Immutable record of a client logging agent's computer, named by forest, domain and computer
 * name, with a database id and the time it was added; the repository extension methods pass its
 * three name parts to repository queries.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.Database
{
	public class
		ClientLoggingAgentComputerRecord :
		IClientLoggingAgentComputerRecord
	{
		public
			Int64?
			Id
		{
			get;
			private set;
		}
		
		public
			String Forest
		{
			get;
			private set;
		}

		public
			String Domain
		{
			get;
			private set;
		}

		public
			String
			ComputerName
		{
			get;
			private set;
		}

		public
			DateTime?
			AddedDateTime
		{
			get;
			private set;
		}

		public
			ClientLoggingAgentComputerRecord(
				Int64 id,
				String forest,
				String domain,
				String computerName,
				DateTime addedDateTime)
		{
			// Only the computer name is required: null gets ArgumentNullException and empty or
			// blank text gets ArgumentException, while forest and domain are stored as given, null
			// included.
			if(computerName == null)
			{
				throw
					new ArgumentNullException(
						"computerName");
			}

			if (String.IsNullOrWhiteSpace(computerName))
			{
				throw
					new ArgumentException(
						"Empty or whitespace",
						"computerName");
			}
			
			Id =
				id;

			Forest =
				forest;

			Domain =
				domain;

			ComputerName =
				computerName;

			AddedDateTime =
				addedDateTime;
		}
	}
}
