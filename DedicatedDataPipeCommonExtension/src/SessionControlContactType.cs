namespace DedicatedDataPipeCommonExtension.Common
{
    /// <summary>
    /// What a message from a client is: payload data, or the opening or closing of its session.
    /// </summary>
    public enum SessionControlContactType
    {
        Data = 0,
        Connect = 1,
        Disconnect = 2
    }
}
