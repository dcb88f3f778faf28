namespace Daltemex.Studio
{
    /// <summary>Tells the user when the data server, its database or its file cache connects or disconnects.</summary>
    public interface IDataServerStatusNotifier
    {
        /// <summary>True while a delayed message waits for its timer.</summary>
        bool NotifierStarted { get; }

        /// <summary>While true no message is shown (the user-inactivity dialog is open).</summary>
        bool SuspendNotifications { get; set; }

        void DelayedConnectionStateMessage(ConnectChangeSource source, bool connected);

        void UpdateConnectionStateMessage(ConnectChangeSource source, bool connected);
    }
}
