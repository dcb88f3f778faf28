namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The mail settings; the port is kept as text and the password as stored.
    /// </summary>
    public class SmtpConfig
    {
        public bool UseEmail { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        public string FromEmail { get; set; }

        public string FromName { get; set; }

        public bool UseCredentials { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
