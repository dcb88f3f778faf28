using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// A concrete implementation of ILogServerStatusDatabaseConfigurationValidator that can perform basic checks to determine if ILogServerStatusDatabaseConfiguration instance is considered valid.
    /// </summary>
    public class LogServerStatusDatabaseConfigurationValidator : ILogServerStatusDatabaseConfigurationValidator
    {
        #region Public Methods

        /// <summary>
        /// Determines if the configuration passed in a ILogServerStatusDatabaseConfiguration instance is valid.
        /// </summary>
        /// <param name="configuration">The ILogServerDatabaseConfiguration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        public bool IsValid(ILogServerDatabaseConfiguration configuration, out string[] errors)
        {
            // Unlike the other validators, this one throws before allocating the error list.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            var errorList = new List<string>();
            var isValid = true;

            // There are no else branches, so a null value adds both the "null" message and the
            // "empty or whitespace" message.
            if (configuration.DatabaseName == null)
            {
                errorList.Add("StatusDatabaseName property is null");
                isValid = false;
            }

            if (string.IsNullOrWhiteSpace(configuration.DatabaseName))
            {
                errorList.Add("StatusDatabaseName property is empty or whitespace");
                isValid = false;
            }

            if (configuration.DataSource == null)
            {
                errorList.Add("DataSource property is null");
                isValid = false;
            }

            if (string.IsNullOrWhiteSpace(configuration.DataSource))
            {
                errorList.Add("DataSource property is empty or whitespace");
                isValid = false;
            }

            // Only the integrated-security-off case is checked. A blank but non-null
            // EncryptedPassword passes, and credentials that are set while integrated security is
            // on are not flagged.
            if (!configuration.UseIntegratedSecurity)
            {
                if (configuration.UserName == null)
                {
                    // These message texts say 'true' even though this branch runs when
                    // UseIntegratedSecurity is false.
                    errorList.Add("UseIntegratedSecurity is set to 'true' and UserName property is null");
                    isValid = false;
                }

                if (string.IsNullOrWhiteSpace(configuration.UserName))
                {
                    errorList.Add("UseIntegratedSecurity is set to 'true' and UserName property is empty or whitespace");
                    isValid = false;
                }

                if (configuration.EncryptedPassword == null)
                {
                    errorList.Add("UseIntegratedSecurity is set to 'true' and dPassword property is null");
                    isValid = false;
                }
            }

            errors = errorList.ToArray();

            return isValid;
        }

        #endregion Public Methods
    }
}
