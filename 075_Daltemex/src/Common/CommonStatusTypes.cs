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
        Unknown = 3
    }

    public enum DataPipeServerId
    {
        Primary = 0,
        Secondary = 1,
        Undefined = 2
    };
}
