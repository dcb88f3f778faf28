/*
 * Contract for starting and stopping a status repository connection monitor.
 */
namespace Daltemex.Moxie.LogServer.Status.Database.Monitoring
{
    public interface IStatusRepositoryConnectionMonitor
    {
        void StartMonitor();

        void StopMonitor();
    }
}
