/*
 * Holds two TraceSource instances, one for status requests and one for general status tracing,
 * created once on first use of the class; their names are the keys application configuration uses
 * to attach listeners and switches.
 */
using System.Diagnostics;


namespace Daltemex.Moxie.LogServer.Status.Diagnostics
{
	static class
		LogServerStatusTraceSources
	{
		private static readonly TraceSource
			_StatusRequestTraceSource =
			new TraceSource(
				"Daltemex Moxie Log Server Status Request");

		private static readonly TraceSource
			_StatusTraceSource =
			new TraceSource(
				"Daltemex Moxie Log Server Status");

		public static TraceSource
			StatusRequestTraceSource
		{
			get
			{
				return _StatusRequestTraceSource;
			}
		}
		public static TraceSource
			StatusTraceSource
		{
			get
			{
				return _StatusTraceSource;
			}
		}
	}
}
