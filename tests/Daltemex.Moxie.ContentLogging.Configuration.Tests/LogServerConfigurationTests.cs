/*
 * Exercises the log server configuration through its serializer service, comparer and validators.
 * NewConfiguration builds a complete setting from four Db entries. The round-trip test writes that
 * setting to a temporary file, loads it back and requires the comparer to report no difference.
 * The other tests break one value each and check the exact error texts the validators return. They
 * also check that serialization refuses an invalid configuration and leaves its output null.
 */
using System;
using System.IO;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Collections;
using Daltemex.Moxie.ContentLogging.Configuration.Validation;
using Xunit;

public class LogServerConfigurationTests
{
    /// <summary>
    /// Each entry uses SQL login credentials with integrated security off, so a user name and
    /// password must both be present for the validator to accept it.
    /// </summary>
    internal static LogServerDatabaseConfiguration Db(string name) => new LogServerDatabaseConfiguration
    {
        DatabaseName = name, DataSource = "127.0.0.1", UseIntegratedSecurity = false, UserName = "moxie", EncryptedPassword = "secret", TcpPort = 1433,
    };

    internal static LogServerConfiguration NewConfiguration() => new LogServerConfiguration
    {
        Cache = new LogServerCacheConfiguration { CacheLocation = "/var/cache/moxie", MinimumFreeDiskPercent = 10 },
        Communication = new LogServerCommunicationConfiguration { LogServerName = "127.0.0.1", HttpPort = 8080, HttpsPort = 8443, Protocol = LogServerProtocol.Http, ClientCertificate = "", CertificateStore = "My", Certificate = "" },
        StatusDatabase = Db("MoxieStatus"), Stage1Database = Db("MoxieStage1"), Stage2Database = Db("MoxieStage2"), LogDatabase = Db("MoxieLog"),
        DatabaseNamesPrefix = "Moxie",
    };

    [Fact]
    public void ConfigurationSavedToXmlIsLoadedBackAndValid()
    {
        var service = ConfigurationUtility.BuildSerializerService();
        // The joined errors become the assertion message, and the empty-array fallback keeps
        // string.Join working when no error list comes back.
        Assert.True(ConfigurationUtility.TrySerializeToString(service, NewConfiguration(), out var xml, out var errors), string.Join(";", errors ?? new string[0]));
        var file = Path.GetTempFileName();
        File.WriteAllText(file, xml);

        Assert.True(ConfigurationUtility.TryGetLogServerConfiguration(service, File.ReadAllText(file), out var loaded, out errors), string.Join(";", errors ?? new string[0]));
        File.Delete(file);
        // A second, fresh NewConfiguration is compared with the loaded one, because Compare
        // returning 0 means equal content.
        Assert.Equal(0, new LogServerConfigurationComparer().Compare(NewConfiguration(), loaded));
        Assert.Equal("MoxieStage1", loaded.Stage1Database.DatabaseName);
        Assert.True(new LogServerConfigurationValidator().IsValid(loaded, out errors));
    }

    [Fact]
    public void PortOutOfRangeIsCaughtBeforeSavingAndByTheValidator()
    {
        var config = NewConfiguration();
        // 70000 is above 65535, the highest TCP port.
        config.Communication.HttpPort = 70000;

        Assert.False(new LogServerConfigurationValidator().IsValid(config, out var errors));
        // The parent property's error comes first, followed by the nested cause, and the test
        // fixes that order.
        Assert.Equal(new[] { "Communication property is invalid.", "HttpPort is grater than 65535." }, errors);
        Assert.False(ConfigurationUtility.TrySerializeToString(ConfigurationUtility.BuildSerializerService(), config, out var xml, out errors));
        Assert.Null(xml);
    }

    [Fact]
    public void IntegratedSecurityRejectsCredentialsAndSqlLoginRequiresThem()
    {
        IConfigurationValidator<ILogServerDatabaseConfiguration> validator = new LogServerDatabaseConfigurationValidator();
        var db = Db("MoxieLog");
        db.UseIntegratedSecurity = true;
        Assert.False(validator.IsValid(db, out var errors));
        // Switching to integrated security while a user name is still set is itself an error.
        Assert.Contains("UserName is not null or empty and UseIntegratedSecurity is true.", errors);

        db = Db("MoxieLog");
        // A single space counts as blank, so only the password check fails and exactly one error
        // is returned.
        db.EncryptedPassword = " ";
        Assert.False(validator.IsValid(db, out errors));
        Assert.Equal(new[] { "EncryptedPassword is blank and UseIntegratedSecurity is false." }, errors);
    }
}
