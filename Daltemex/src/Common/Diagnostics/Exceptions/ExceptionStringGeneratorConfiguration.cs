namespace Daltemex.Common.Diagnostics.Exceptions
{
	/// <summary>
	/// Configuration details for <see cref="ExceptionStringGenerator"/>.
	/// </summary>
	public class ExceptionStringGeneratorConfiguration
	{
		/// <summary>
		/// Include the stack trace in the exception string.
		/// </summary>
		public bool StackTrace { get; set; }

		/// <summary>
		/// Include inner exception information in the exception string.
		/// </summary>
		public bool InnerExceptions { get; set; }
	}
}
