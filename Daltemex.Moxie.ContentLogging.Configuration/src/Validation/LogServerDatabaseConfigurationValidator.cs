/*
 * Checks one database configuration field by field, collecting every failure message rather than
 * stopping at the first, and returns false if any check failed, along with the whole message list.
 * A null configuration throws instead of returning errors. The data source and database name must
 * not be blank. The credential rules depend on UseIntegratedSecurity: when it is set, the user
 * name and password must be null or empty; when it is not set, both must be non-blank. The
 * database serializer calls this before writing XML and puts its own message in front of these
 * errors.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// A concrete implementation of ILogServerDatabaseConfigurationValidator that can perform basic checks to determine if ILogServerDatabaseConfiguration instance is considered valid.
    /// </summary>
    public class LogServerDatabaseConfigurationValidator : ILogServerDatabaseConfigurationValidator
    {
        #region Public Methods

        /// <summary>
        /// Determines if the configuration passed in a ILogServerDatabaseConfiguration instance is valid.
        /// </summary>
        /// <param name="configuration">The ILogServerDatabaseConfiguration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        public bool IsValid(ILogServerDatabaseConfiguration configuration, out string[] errors)
        {
            var errorList = new List<string>();
            var isValid = true;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Null and whitespace-only values get different messages, and the else-if keeps a null
            // value from producing both.
            if (configuration.DataSource == null)
            {
                errorList.Add("DataSource is null.");
                isValid = false;
            }
            else if (string.IsNullOrWhiteSpace(configuration.DataSource))
            {
                errorList.Add("DataSource is blank.");
                isValid = false;
            }

            if (configuration.DatabaseName == null)
            {
                errorList.Add("DatabaseName is null.");
                isValid = false;
            }
            else if (string.IsNullOrWhiteSpace(configuration.DatabaseName))
            {
                errorList.Add("DatabaseName is blank.");
                isValid = false; ;
            }

            if (configuration.UseIntegratedSecurity)
            {
                // This uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so a user name of " "
                // still counts as set and is rejected.
                if (!string.IsNullOrEmpty(configuration.UserName))
                {
                    errorList.Add("UserName is not null or empty and UseIntegratedSecurity is true.");
                    isValid = false;
                }

                if (!string.IsNullOrEmpty(configuration.EncryptedPassword))
                {
                    errorList.Add("EncryptedPassword is not null or empty and UseIntegratedSecurity is true.");
                    isValid = false;
                }
            }
            else
            {
                // In this branch a whitespace-only value also fails, so " " is reported as blank.
                if (configuration.UserName == null)
                {
                    errorList.Add("UserName is null and UseIntegratedSecurity is false.");
                    isValid = false;
                }
                else if (string.IsNullOrWhiteSpace(configuration.UserName))
                {
                    errorList.Add("UserName is blank and UseIntegratedSecurity is false.");
                    isValid = false;
                }

                if (configuration.EncryptedPassword == null)
                {
                    errorList.Add("EncryptedPassword is null and UseIntegratedSecurity is false.");
                    isValid = false;
                }
                else if (string.IsNullOrWhiteSpace(configuration.EncryptedPassword))
                {
                    errorList.Add("EncryptedPassword is blank and UseIntegratedSecurity is false.");
                    isValid = false;
                }
            }

            // A null TcpPort compares false against any bound, so it passes both range checks. For
            // example, 0 fails this check and 65536 fails the next one.
            if (configuration.TcpPort < 1 && configuration.TcpPort != null)
            {
                errorList.Add("TcpPort is less than 1.");
                isValid = false;
            }

            if (configuration.TcpPort > 65535 && configuration.TcpPort != null)
            {
                errorList.Add("TcpPort is grater than 65535.");
                isValid = false;
            }

            // The errors array is never null and is empty when the configuration is valid, so
            // callers can read Length without a null test.
            errors = errorList.ToArray();

            return isValid;
        }

        #endregion Public Methods
    }
}
