/*
 * Hands out one shared TraceSource for the data manager module, created on first read; the Switch
 * attribute names the SourceSwitch that configuration can bind to it.
 */
using System.Diagnostics;

namespace Daltemex.SystemManager.DataPipeSetting
{
    [Switch("Daltemex.DataManagerModule", typeof(SourceSwitch))]
    public static class DataManagerTraceSources
    {
        private static TraceSource _DataManagerTraceSource;

        public static TraceSource DataManagerTraceSource
        {
            get
            {
                if (_DataManagerTraceSource == null)
                    _DataManagerTraceSource = CreateTraceSource("Daltemex.DataManagerModule");
                return _DataManagerTraceSource;
            }
        }
        private static TraceSource CreateTraceSource(string name)
        {
            // Information level passes Information, Warning, Error and Critical events and drops
            // Verbose ones.
            return new TraceSource(name, SourceLevels.Information);
        }
    }
}
