using System;
using System.Collections.Generic;


namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// An implementation of ILogServerCacheConfigurationValidator that can perform basic checks to determine if a ILogServerCacheConfiguration instance is considered valid.
    /// </summary>
    public class LogServerCacheConfigurationValidator : ILogServerCacheConfigurationValidator
    {
        #region Public Methods

        /// <summary>
        /// Determines if the configuration passed in a ILogServerCacheConfiguration instance is valid.
        /// </summary>
        /// <param name="configuration">The ILogServerCacheConfiguration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        public bool IsValid(ILogServerCacheConfiguration configuration, out string[] errors)
        {
            var errorList = new List<string>();
            var isValid = true;

            // The null check follows creating the list and flag, but it still throws before any
            // error is collected.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Both bounds are checked, so a value like 0 or 100 is rejected and 1 through 99
            // inclusive is allowed. Every failure is collected rather than stopping at the first
            // one.
            if (configuration.MinimumFreeDiskPercent < 1)
            {
                errorList.Add("MinimumFreeDiskPercent is less than 1.");
                isValid = false;
            }

            if (configuration.MinimumFreeDiskPercent > 99)
            {
                errorList.Add("MinimumFreeDiskPercent is greater than 99.");
                isValid = false;
            }

            if (string.IsNullOrWhiteSpace(configuration.CacheLocation))
            {
                errorList.Add("CacheLocation is blank.");
                isValid = false;
            }

            // errors is always a non-null array, and it is empty when the configuration is valid.
            errors = errorList.ToArray();

            return isValid;
        }

        #endregion Public Methods
    }
}
