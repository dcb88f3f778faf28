// Stand-in for Microsoft.Web.Administration (IIS's configuration API, not served by any registry): an
// application pool, the account it runs as, and its state.
namespace Microsoft.Web.Administration
{
    public class ApplicationPool
    {
        internal ApplicationPool(string name)
        {
            Name = name;
            ManagedRuntimeVersion = "v4.0";
            ProcessModel = new ApplicationPoolProcessModel { IdentityType = ProcessModelIdentityType.ApplicationPoolIdentity };
            State = ObjectState.Started;
        }

        public string Name { get; set; }

        public string ManagedRuntimeVersion { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; private set; }

        public ObjectState State { get; private set; }

        /// <summary>
        /// Start, Stop and Recycle only set the recorded state here; unlike IIS, no worker process
        /// is started, stopped or recycled.
        /// </summary>
        public ObjectState Start()
        {
            return State = ObjectState.Started;
        }

        public ObjectState Stop()
        {
            return State = ObjectState.Stopped;
        }

        public ObjectState Recycle()
        {
            return State = ObjectState.Started;
        }
    }

    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public class ApplicationPoolCollection : NamedCollection<ApplicationPool>
    {
        public ApplicationPool Add(string name)
        {
            // A second pool with the same name is simply appended here, where IIS rejects a
            // duplicate entry.
            var pool = new ApplicationPool(name);
            Items.Add(pool);
            return pool;
        }

        protected override string NameOf(ApplicationPool item)
        {
            return item.Name;
        }
    }
}
