namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a <see cref="ILogServerConfiguration"/> instance is valid.
    /// </summary>
    public interface ILogServerConfigurationValidator : IConfigurationValidator<ILogServerConfiguration>
    {
    }
}
