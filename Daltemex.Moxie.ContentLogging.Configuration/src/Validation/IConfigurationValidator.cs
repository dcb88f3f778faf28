namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a configuration instace is valid.
    /// </summary>
    /// <typeparam name="T">The configuration type to determine if its instance is considered valid.</typeparam>
    public interface IConfigurationValidator<T>
    {
        /// <summary>
        /// Determines if the configuration passed in a generic instance is valid.
        /// </summary>
        /// <param name="configuration">The configuration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        bool IsValid(T configuration, out string[] errors);
    }
}
