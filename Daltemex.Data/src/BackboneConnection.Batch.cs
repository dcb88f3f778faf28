using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// A pointer for each locator, in order (see ResolvePointer(path, createPath, waitForTarget)): with
        /// waitForTarget, a pointer whose target is missing waits for it and raises PointerResolved when it appears;
        /// without, the batch answers for it too: it raises PointerResolved unsuccessful (on the dispatcher, for the
        /// handlers attached after this call), as the player and engine rows count every answer of their batch.
        /// </summary>
        public List<BackboneDataPointer> ResolvePointersViaBatch(List<string> locators, bool waitForTarget)
        {
            var pointers = locators.Select(locator => ResolvePointer(locator, false, waitForTarget, waitForTarget)).ToList();
            if (!waitForTarget)
            {
                foreach (var missing in pointers.Where(p => !p.IsValid))
                {
                    var pointer = missing;
                    Post(() => pointer.ReportNotFound());
                }
            }
            return pointers;
        }
    }
}
