namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a <see cref="ILogServerCacheConfiguration"/> instance is valid.
    /// </summary>
    public interface ILogServerCacheConfigurationValidator : IConfigurationValidator<ILogServerCacheConfiguration>
    {
    }
}
