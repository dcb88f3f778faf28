using System.Data;

namespace Daltemex.Moxie.LogServer.Flattening.Data
{
	/// <summary>
	/// Defines a factory that serves to convert <see cref="IFlatContentLog"/>s to <see cref="DataTable"/>s.
	/// </summary>
	public interface IFlatContentLogDataTableFactory
	{
		/// <summary>
		/// Attempts to create a <see cref="DataTable"/> representation of the provided
		/// <paramref name="flatContentLogs"/>.
		/// </summary>
		/// <param name="flatContentLogs">The <see cref="IFlatContentLog"/>s to be converted.</param>
		/// <param name="dataTable">When the return value is <b>true</b>, this will be a new
		/// <see cref="DataTable"/> instance that represents the <paramref name="flatContentLogs"/> parameter.
		/// When the return value is <b>false</b>, this will be <b>null</b>.</param>
		/// <param name="errors">When the return value is <b>false</b>, this will describe the errors
		/// that occurred.</param>
		/// <returns>
		/// Returns <b>true</b> if all performed checks succeeded, and <b>false</b> otherwise.
		/// </returns>
		bool TryGetDataTable(IFlatContentLog[] flatContentLogs, out DataTable dataTable, out string[] errors);
	}
}
