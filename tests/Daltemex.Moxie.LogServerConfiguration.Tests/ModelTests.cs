/*
 * Tests ModelUtilities in both directions between the wizard's shared static options and a log
 * server configuration, plus parsing of configuration text. Reading
 * ConfigOptions.ConfigurationOptions after it has been set to null gives an object with default
 * values, so the constructor and Dispose both null it to give each test fresh defaults and leave
 * none behind.
 */
using System;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.LogServer;
using Xunit;

/// <summary>The translation between the wizard's options and the log server's configuration.</summary>
public class ModelTests : IDisposable
{
    public ModelTests()
    {
        ConfigOptions.ConfigurationOptions = null;
    }

    public void Dispose()
    {
        ConfigOptions.ConfigurationOptions = null;
    }

    [Fact]
    public void HttpsKeepsTheServerCertificateAndThePassphraseWithoutTheCertificateId()
    {
        var options = ConfigOptions.ConfigurationOptions;
        options.LogServerCommunicationProtocol = LogServerProtocol.Https;
        options.LogServerHttpsPort = 8443;
        // The certificate text ends in a bracketed id, which Adapt folds into the stored
        // passphrase rather than keeping it separately.
        options.Certificate = "CN=logs, O=Daltemex Corporation (Expires: 2030-01-01 00:00:00) [A1B2]";
        options.ClientCertificate = "agents passphrase";

        var configuration = ModelUtilities.Adapt(options);
        Assert.Equal(LogServerProtocol.Https, configuration.Communication.Protocol);
        // Traced: the passphrase 'agents passphrase' and the id A1B2 decrypt as 'agents passphrase
        // [A1B2]'.
        Assert.Equal("agents passphrase [A1B2]", ConfigurationHelpers.DecryptPassword(configuration.Communication.ClientCertificate));

        // Nulling the static options gives a fresh object to read into, so the values checked
        // below can only come from the configuration.
        ConfigOptions.ConfigurationOptions = null;
        var read = ConfigOptions.ConfigurationOptions;
        ModelUtilities.ReverseAdapter(configuration, read);
        Assert.Equal(LogServerProtocol.Https, read.LogServerCommunicationProtocol);
        Assert.Equal(8443, read.LogServerHttpsPort);
        // ReverseAdapter strips the ' [A1B2]' suffix off the passphrase again, while Certificate
        // returns with its id still in place.
        Assert.Equal("agents passphrase", read.ClientCertificate);
        Assert.Equal(options.Certificate, read.Certificate);

        // Over HTTP the certificate settings the options hold are not replaced.
        configuration.Communication.Protocol = LogServerProtocol.Http;
        // With Http set, ReverseAdapter leaves read.Certificate as it was, even though the
        // configuration now holds 'other'.
        configuration.Communication.Certificate = "other";
        ModelUtilities.ReverseAdapter(configuration, read);
        Assert.Equal(LogServerProtocol.Http, read.LogServerCommunicationProtocol);
        Assert.Equal(options.Certificate, read.Certificate);
    }

    [Fact]
    public void WindowsAuthenticationSavesNoCredentialsAndThePrefixNamesTheFourDatabases()
    {
        var options = ConfigOptions.ConfigurationOptions;
        // The default status database name, before any prefix is set.
        Assert.Equal("DaltemexLogStatus", options.StatusDatabaseName);
        options.DatabaseNamePrefix = "Signs";
        // Setting the prefix renames all four databases: 'Signs' followed by Status, Stage1,
        // Stage2 and Log.
        Assert.Equal(new[] { "SignsStatus", "SignsStage1", "SignsStage2", "SignsLog" },
                     new[] { options.StatusDatabaseName, options.Stage1DatabaseName, options.Stage2DatabaseName, options.LogDatabaseName });

        options.SqlServerUserNameForGenOperations = "moxie";
        options.SqlServerPasswordForGenOperations = "secret";
        // The user name and password are set first, so the loop shows that Windows authentication
        // drops them rather than never having had them.
        options.UseWindowsAuthenticationForGenOperations = true;
        var configuration = ModelUtilities.Adapt(options);
        foreach (var database in new[] { configuration.StatusDatabase, configuration.Stage1Database, configuration.Stage2Database, configuration.LogDatabase })
        {
            Assert.True(database.UseIntegratedSecurity);
            Assert.Null(database.UserName);
            Assert.Null(database.EncryptedPassword);
        }

        // With the switch off, the same options carry the SQL login into the database entries, and
        // the password is stored encrypted.
        options.UseWindowsAuthenticationForGenOperations = false;
        configuration = ModelUtilities.Adapt(options);
        Assert.Equal("SignsStage1", configuration.Stage1Database.DatabaseName);
        Assert.Equal("moxie", configuration.Stage1Database.UserName);
        Assert.Equal("secret", ConfigurationHelpers.DecryptPassword(configuration.LogDatabase.EncryptedPassword));
    }

    [Fact]
    public void TextThatIsNoLogServerConfigurationIsRefusedWithItsErrors()
    {
        ILogServerConfiguration configuration;
        string[] errors;
        // An empty element of another configuration type does not parse: the call returns false, a
        // null configuration and at least one error.
        Assert.False(ModelUtilities.TryGetLogServerConfiguration(ModelUtilities.GetSerializerService(), "<ClientLogServerConfiguration />", out configuration, out errors));
        Assert.Null(configuration);
        Assert.NotEmpty(errors);
        // A null configuration is refused with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => ModelUtilities.ReverseAdapter(null, ConfigOptions.ConfigurationOptions));
    }
}
