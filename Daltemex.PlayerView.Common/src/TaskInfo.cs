/*
 * Pairs a task path with a display name; both properties stay writable after construction.
 */
namespace Daltemex.PlayerView.Common
{
    public class TaskInfo
    {
        public TaskInfo(string path, string friendlyName)
        {
            Path = path;
            Name = friendlyName;
        }

        public string Path { get; set; }

        public string Name { get; set; }
    }
}
