/*
 * Carries one change to a list of core application records as event data: the change action, the
 * added and removed core records, and two wrapper arrays sized to match those lists, with every
 * slot starting as null.
 */
namespace Daltemex.Script.Api.Concrete.V3
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    internal sealed class MoxieAppCoreListChangeArgs : EventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }

        internal IList<MoxieCoreAppData> AddedCoreApps { get; private set; }

        internal IList<MoxieCoreAppData> RemovedCoreApps { get; private set; }

        internal IMoxieApplication[] AddedMoxieApps { get; private set; }

        internal IMoxieApplication[] RemovedMoxieApps { get; private set; }

        internal MoxieAppCoreListChangeArgs(
            NotifyCollectionChangedAction action, IList<MoxieCoreAppData> addedCoreApps, IList<MoxieCoreAppData> removedCoreApps)
        {
            Action = action;
            AddedCoreApps = addedCoreApps;
            RemovedCoreApps = removedCoreApps;
            // Both lists must be non-null, since their Count sets the array lengths.
            AddedMoxieApps = new IMoxieApplication[addedCoreApps.Count];
            RemovedMoxieApps = new IMoxieApplication[removedCoreApps.Count];
        }
    }
}
