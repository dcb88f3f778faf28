namespace Daltemex.Sync.Manager.Shared.TaskTriggers
{
    /// <summary>A day of the week a task runs on: the whole day, or between two times.</summary>
    public class TimedDow
    {
        public bool IsFullDay { get; set; }
    }
}
