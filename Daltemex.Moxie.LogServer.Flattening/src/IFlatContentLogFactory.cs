using System.Linq;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening
{
	/// <summary>
	/// Defines a factory that serves to convert <see cref="IContentLog"/>s to <see cref="IFlatContentLog"/>s.
	/// </summary>
	public interface IFlatContentLogFactory
	{
		/// <summary>
		/// Attempts to create the <see cref="IFlatContentLog"/> version of the provided
		/// <paramref name="contentLogs"/>.
		/// </summary>
		/// <param name="contentLogs">The <see cref="IContentLog"/>s to be converted.</param>
		/// <param name="flatContentLogs">When the return value is <b>true</b>, this will be an array of
		/// <see cref="IFlatContentLog"/>s resulting from the successfully conversion of the
		/// <paramref name="contentLogs"/> parameter.
		/// When the return value is <b>false</b>, this will be <b>null</b>.</param>
		/// <param name="errors">When the return value is <b>false</b>, this will describe the errors
		/// that occurred.
		/// When the return value is <b>true</b>, this will be <b>null</b>.</param>
		/// <returns>Returns <b>true</b> if all performed checks succeeded, and <b>false</b> otherwise.</returns>
		bool TryGetFlatContentLogs(IContentLog[] contentLogs, out IFlatContentLog[] flatContentLogs, out string[] errors);
	}
}
