namespace Daltemex.Common
{
    public enum DataPipeConnectionStatus
    {
        /// <summary>
        /// Numbers are explicit, so reordering members does not change the values.
        /// </summary>
        Connected = 0,
        Disconnected = 1,
        NotConfigured = 2,
        Unknown = 3,
        // Studio's names of the same states: a pipe it does not use, one it uses but is not connected to.
        NotUsing = NotConfigured,
        OFF = NotConfigured,
        NotConnected = Disconnected
    }

    public enum DataPipeServerId
    {
        Primary = 0,
        Secondary = 1,
        Undefined = 2
    };
}
