// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: supplies the enumerable a vendor items collection shows, on demand.
using System.Collections;

namespace DevComponents.WPF.Controls
{
    /// <summary>Hands an <see cref="ItemsCollection"/> its source when it first needs one.</summary>
    internal interface IEnumerableProvider
    {
        bool HasItems { get; }

        IEnumerable GetEnumerable();
    }
}
