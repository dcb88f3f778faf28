namespace Daltemex.Moxie.NamedPipes
{
    /// <summary>
    /// Keys (IPCMessageData.Key) of the general messages a pipe server sends its monitor: a status
    /// line to show, and a line about the server's configuration.
    /// </summary>
    public static class IPCMessageType
    {
        public const int StatusInformation = 0;

        public const int ConfigurationInformation = 1;
    }
}
