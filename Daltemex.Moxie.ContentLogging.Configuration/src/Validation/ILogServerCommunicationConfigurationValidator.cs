namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a <see cref="ILogServerCommunicationConfiguration"/> instance is valid.
    /// </summary>
    public interface ILogServerCommunicationConfigurationValidator : IConfigurationValidator<ILogServerCommunicationConfiguration>
    {
    }
}
