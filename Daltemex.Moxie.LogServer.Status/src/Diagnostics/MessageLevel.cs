namespace Daltemex.Moxie.LogServer.Status.Diagnostics
{
    /// <summary>
    /// Level of a message sent to the log server monitor; passed as its id (int).
    /// </summary>
    public enum MessageLevel
    {
        /// <summary>
        /// An informational status line (id 0, as the other senders pass).
        /// </summary>
        Info = 0,
    }
}
