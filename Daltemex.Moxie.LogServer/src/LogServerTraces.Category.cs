namespace Daltemex.Moxie.LogServer
{
    public static partial class LogServerTraces
    {
        /// <summary>
        /// The id of trace data; General (0) is also the key of the status messages sent to the
        /// monitor (LogServerNamedPipeMessage.StatusMessage).
        /// </summary>
        public enum Category
        {
            General = 0,
        }
    }
}
