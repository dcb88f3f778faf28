/*
 * Contract for a local file-serving web server that can be started and stopped.
 */
namespace Daltemex.PlayerWebServer
{
    public interface IStaticWebServer
    {
        int ListeningPort { get; }
        string ListeningUri { get; }
        string RootFolderPath { get; }

        void Start();

        void Stop();
    }
}
