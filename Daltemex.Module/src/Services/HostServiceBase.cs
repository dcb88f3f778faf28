namespace Daltemex.Module.Services
{
    /// <summary>
    /// Base of the services a host offers its modules: the host creates each on first request and
    /// starts it; Stop ends it.
    /// </summary>
    public abstract class HostServiceBase
    {
        public string Name { get; set; }

        public bool IsStarted { get; private set; }

        public virtual void Start()
        {
            IsStarted = true;
        }

        public virtual void Stop()
        {
            IsStarted = false;
        }
    }
}
