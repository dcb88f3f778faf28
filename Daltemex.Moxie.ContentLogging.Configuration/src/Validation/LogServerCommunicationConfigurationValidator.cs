using System;
using System.Collections.Generic;


namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// An implementation of ILogServerCommunicationConfigurationValidator that can perform basic checks to determine if a ILogServerCommunicationConfiguration instance is considered valid.
    /// </summary>
    public class LogServerCommunicationConfigurationValidator : ILogServerCommunicationConfigurationValidator
    {
        #region Public Methods

        /// <summary>
        /// Determines if the configuration passed in a ILogServerCommunicationConfiguration instance is valid.
        /// </summary>
        /// <param name="configuration">The ILogServerCommunicationConfiguration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        public bool IsValid(ILogServerCommunicationConfiguration configuration, out string[] errors)
        {
            var errorList = new List<string>();
            var isValid = true;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (string.IsNullOrWhiteSpace(configuration.LogServerName))
            {
                errorList.Add("LogServerName is blank.");
                isValid = false;
            }

            // Each port must be in 1 through 65535, the TCP port range. Port 0 is excluded.
            if (configuration.HttpPort < 1)
            {
                errorList.Add("HttpPort is less than 1.");
                isValid = false;
            }

            if (configuration.HttpPort > 65535)
            {
                errorList.Add("HttpPort is grater than 65535.");
                isValid = false;
            }

            if (configuration.HttpsPort < 1)
            {
                errorList.Add("HttpsPort is less than 1.");
                isValid = false;
            }

            if (configuration.HttpsPort > 65535)
            {
                errorList.Add("HttpsPort is less than 65535.");
                isValid = false;
            }

            // None is the enum's zero default, so this check catches a configuration whose
            // Protocol was never set.
            if (configuration.Protocol == LogServerProtocol.None)
            {
                errorList.Add("Protocol is None.");
                isValid = false;
            }

            // All failures are gathered into one array, which is empty but never null when the
            // configuration is valid.
            errors = errorList.ToArray();

            return isValid;
        }

        #endregion Public Methods
    }
}
