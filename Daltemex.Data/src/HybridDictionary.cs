using System.Collections.Generic;

namespace Daltemex.Data
{
    /// <summary>A dictionary keyed by data-server objects (pointers), as 033's permission converters read it.</summary>
    public class HybridDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
