// Stand-in for Microsoft.Web.Administration (IIS's configuration API, not served by any registry): the
// sites and application pools of one IIS, kept in a table in the process and shared by every
// ServerManager; changes take effect at once and CommitChanges keeps them.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private static readonly ApplicationPoolCollection Pools = new ApplicationPoolCollection();
        private static readonly SiteCollection AllSites = new SiteCollection();

        public ApplicationPoolCollection ApplicationPools
        {
            get { return Pools; }
        }

        public SiteCollection Sites
        {
            get { return AllSites; }
        }

        public void CommitChanges()
        {
        }

        public void Dispose()
        {
        }
    }

    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    /// <summary>Items found by name, ignoring case, as IIS finds them.</summary>
    public abstract class NamedCollection<T> : IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        public int Count
        {
            get { return Items.Count; }
        }

        public T this[string name]
        {
            get { return Items.Find(item => string.Equals(NameOf(item), name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Remove(T item)
        {
            Items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Items.ToArray()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected abstract string NameOf(T item);
    }
}
