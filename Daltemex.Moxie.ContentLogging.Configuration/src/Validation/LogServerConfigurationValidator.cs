/*
 * Validates a whole log server configuration by checking its four parts, Communication, Cache,
 * StatusDatabase and LogDatabase, in that order, each with its own part validator created fresh
 * for the call. Each part is checked even after an earlier one fails, so every problem is gathered
 * into one list. For each failing part, a heading message comes first, followed by that part
 * validator's detailed messages. A null configuration throws instead of returning errors.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Indicates whether or not an instance of an <see cref="ILogServerConfiguration"/> is valid based on implicit rules.
    /// </summary>
    public class LogServerConfigurationValidator : ILogServerConfigurationValidator, IConfigurationValidator<ILogServerConfiguration>
    {        
        /// <summary>Returns a value indicating whether or not a provided <see cref="ILogServerConfiguration" /> is valid.</summary>
        /// <param name="configuration">Configuration to check.</param>
        /// <param name="errors">If the configuration is invalid, lists the errors found.</param>
        /// <returns><c>True</c> if valid, otherwise <c>False</c>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="configuration"/> is <see langword="null"/></exception>
        public bool IsValid(ILogServerConfiguration configuration, out string[] errors)
        {
            var errorList = new List<string>();
            var isValid = true;
            // The four part validators share this variable, and each call overwrites it before its
            // messages are appended.
            string[] subErrors = null;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (configuration.Communication == null)
            {
                errorList.Add("Communication is null.");
                isValid = false;
            }
            else if (!(new LogServerCommunicationConfigurationValidator().IsValid(configuration.Communication, out subErrors)))
            {
                // The heading goes in before the detail messages so the list reads from general to
                // specific.
                errorList.Add("Communication property is invalid.");
                errorList.AddRange(subErrors);
                isValid = false;
            }

            if (configuration.Cache == null)
            {
                errorList.Add("Cache is null.");
                isValid = false;
            }
            else if (!(new LogServerCacheConfigurationValidator().IsValid(configuration.Cache, out subErrors)))
            {
                errorList.Add("Cache property is invalid.");
                errorList.AddRange(subErrors);
                isValid = false;
            }

            if (configuration.StatusDatabase == null)
            {
                errorList.Add("StatusDatabase is null.");
                isValid = false;
            }
            else if (!(new LogServerDatabaseConfigurationValidator().IsValid(configuration.StatusDatabase, out subErrors)))
            {
                errorList.Add("StatusDatabase property is invalid.");
                errorList.AddRange(subErrors);
                isValid = false;
            }

            // The same validator type checks both database parts, so only the heading text tells a
            // StatusDatabase failure from a LogDatabase failure.
            if (configuration.LogDatabase == null)
            {
                errorList.Add("LogDatabase is null.");
                isValid = false;
            }
            else if (!(new LogServerDatabaseConfigurationValidator().IsValid(configuration.LogDatabase, out subErrors)))
            {
                errorList.Add("LogDatabase property is invalid.");
                errorList.AddRange(subErrors);
                isValid = false;
            }

            // When the configuration is valid, errors is an empty array rather than null, and
            // isValid is false exactly when the list holds at least one message.
            errors = errorList.ToArray();
            return isValid;
        }
    }
}
