using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Daltemex.Moxie.LogServer.Flattening.Serialization.SHA256;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.Serialization.Contexts;
using Daltemex.Moxie.LogServer.Flattening.Serialization;

namespace Daltemex.Moxie.LogServer.Flattening
{
    /// <summary>
    /// IFlatContentLogFactory that evaluates a set off <see cref="IContentLog" /> objects sequentially as opposed to in parallel.
    /// </summary>
    public class SerialFlatContentLogFactory : FlatContentLogFactory
    {
    }
}
