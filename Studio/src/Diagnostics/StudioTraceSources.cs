/*
 * Lazily creates one module-loading TraceSource on first access and reuses it afterwards; its
 * default level is Error, which application configuration can override.
 */
using System.Diagnostics;

namespace Daltemex.Studio.Diagnostics
{
	public static class StudioTraceSources
	{
		static TraceSource _ModuleLoadingSource;
		public static TraceSource ModuleLoading
		{
			get
			{
				if (_ModuleLoadingSource == null)
				{
					_ModuleLoadingSource = CreateTraceSource("Daltemex.Studio.ModuleLoading");
				}

				return _ModuleLoadingSource;
			}
		}

		static TraceSource CreateTraceSource(string name)
		{
			return new TraceSource(name, SourceLevels.Error);
		}
	}
}
