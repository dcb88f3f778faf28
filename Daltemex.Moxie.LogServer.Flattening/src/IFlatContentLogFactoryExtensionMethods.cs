/*
 * Adds a single-log overload of TryGetFlatContentLogs. It wraps the log in a one-element array,
 * calls the batch method, and unwraps the single result.
 */
using System;
using System.Globalization;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening
{
	/// <summary>
	/// Defines extension methods for the <see cref="IFlatContentLogFactory"/> interface.
	/// </summary>
	public static class IFlatContentLogFactoryExtensionMethods
	{
		public static bool TryGetFlatContentLogs(this IFlatContentLogFactory factory, IContentLog contentLog, out IFlatContentLog flatContentLog, out string[] errors)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			if (contentLog == null)
			{
				throw new ArgumentNullException("contentLog");
			}

			IFlatContentLog[] flatContentLogs;

			// On failure, the factory's errors are passed back unchanged.
			bool success = factory.TryGetFlatContentLogs(new[] { contentLog }, out flatContentLogs, out errors);

			if (!success)
			{
				flatContentLog = null;

				return false;
			}

			// A factory that reports success but returns zero or two logs becomes a failure here,
			// with a message such as "Expected 1 IFlatContentLog object but received '2'.".
			if (flatContentLogs.Length != 1)
			{
				flatContentLog = null;

				string message = string.Format(CultureInfo.InvariantCulture,
					"Expected 1 {0} object but received '{1}'.",
					typeof(IFlatContentLog).Name, flatContentLogs.Length);

				errors = new[] { message };

				return false;
			}

			flatContentLog = flatContentLogs[0];

			// Errors are set to null on success, whatever the factory returned.
			errors = null;

			return true;
		}
	}
}
