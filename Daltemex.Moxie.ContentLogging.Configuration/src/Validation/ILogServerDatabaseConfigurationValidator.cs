namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a <see cref="ILogServerDatabaseConfiguration"/> instance is valid.
    /// </summary>
    public interface ILogServerDatabaseConfigurationValidator : IConfigurationValidator<ILogServerDatabaseConfiguration>
    {
    }
}
