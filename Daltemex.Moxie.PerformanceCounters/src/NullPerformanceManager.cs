using System;
using System.Collections;
using System.Collections.Generic;
using Daltemex.Moxie.PerformanceCounters.Snapshotting;

namespace Daltemex.Moxie.PerformanceCounters
{
    /// <summary>
    /// Empty, read-only category collection behind NullPerformanceManager. Reads report nothing,
    /// while indexers and both Add overloads throw NotImplementedException, so callers must use
    /// Find or Count rather than the indexers.
    /// </summary>
    internal class NullPerformanceCounterCategoryCollection : IPerformanceCounterCategoryCollection
    {
        public IEnumerator<IPerformanceCounterCategory> GetEnumerator()
        {
            yield break;
        }

        /// <summary>
        /// The non-generic enumerator also yields nothing, so both enumeration paths agree on an
        /// empty collection.
        /// </summary>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            yield break;
        }

        public IPerformanceCounterCategory this[int index]
        {
            get { throw new NotImplementedException(); }
        }

        public IPerformanceCounterCategory this[string name]
        {
            get { throw new NotImplementedException(); }
        }

        public IPerformanceCounterCategory Add(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false because nothing can ever have been added.
        /// </summary>
        public bool Remove(string name)
        {
            return false;
        }

        public void Add(IPerformanceCounterCategory item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Nothing to clear, since the collection is always empty.
        /// </summary>
        public void Clear()
        {
            // no-op
        }

        public bool Contains(IPerformanceCounterCategory item)
        {
            return false;
        }

        /// <summary>
        /// Copies nothing, so the target array is left unchanged.
        /// </summary>
        public void CopyTo(IPerformanceCounterCategory[] array, int arrayIndex)
        {
            // no-op
        }

        public int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// Reports read-only, matching the Add overloads that throw.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(IPerformanceCounterCategory item)
        {
            return false;
        }

        /// <summary>
        /// Always null here, so callers of Find must already handle a missing category.
        /// </summary>
        public IPerformanceCounterCategory Find(string name)
        {
            return null;
        }
    }
    /// <summary>
    /// A no-op performance manager that satsifies the <see cref="IPerformanceManager"/>
    /// interface but does nothing.
    /// </summary>
    /// <remarks>
    /// Use this whenever you need a performance manager that doesn't do anything,
    /// for example: use dependency injection to pass this in to a class to be
    /// disabled for an environment.
    /// </remarks>
    public class NullPerformanceManager : IPerformanceManager
    {
        public IPerformanceCounterCategoryCollection Categories
        {

            get { return this._Categories; }
        }
        /// <summary>
        /// One shared empty collection per manager, so Categories returns the same instance each
        /// time.
        /// </summary>
        private readonly IPerformanceCounterCategoryCollection _Categories = new NullPerformanceCounterCategoryCollection();

        public NullPerformanceManager()
        {
            // no-op
        }

        /// <summary>
        /// Returns a fresh empty snapshot on each call rather than a shared one.
        /// </summary>
        public IPerformanceSnapshot GetSnapshot()
        {

            return new NullPerformanceSnapshot();
        }
    }
}
