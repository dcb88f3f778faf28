/*
 * Names the connection states a data pipe can be in.
 */
namespace Daltemex.Backbone
{
    public enum DataPipeConnectionStatus
    {
        /// <summary>
        /// Being first, Unknown has value zero, the enum's default.
        /// </summary>
        Unknown, //Initial state
        NotConfigured,
        Connected,
        Disconnected
    }
}
