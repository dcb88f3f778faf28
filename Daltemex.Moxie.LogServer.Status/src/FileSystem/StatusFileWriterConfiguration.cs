/*
 * Settings for status file writing; StatusProcessingMaximumThreads starts at 4, and its setter
 * rejects zero or negative values with ArgumentOutOfRangeException, leaving the previous value in
 * place.
 */
using System;


namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
	public class
		StatusFileWriterConfiguration
	{
		public const
			Int32
			DefaultStatusProcessingMaximumThreads = 4;

		private Int32 _StatusProcessingMaximumThreads =
			DefaultStatusProcessingMaximumThreads;
		public
			Int32
			StatusProcessingMaximumThreads
		{
			get
			{
				return _StatusProcessingMaximumThreads;
			}

			set
			{
				if(value <= 0)
				{
					throw
						new ArgumentOutOfRangeException(
							"value",
							"Must be greater than zero.");
				}

				_StatusProcessingMaximumThreads =
					value;
			}
		}
	}
}
