using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// A pointer for each locator, in order (see ResolvePointer(path, createPath, waitForTarget)): with
        /// waitForTarget, a pointer whose target is missing waits for it and raises PointerResolved when it appears.
        /// </summary>
        public List<BackboneDataPointer> ResolvePointersViaBatch(List<string> locators, bool waitForTarget)
        {
            return locators.Select(locator => ResolvePointer(locator, false, waitForTarget)).ToList();
        }
    }
}
