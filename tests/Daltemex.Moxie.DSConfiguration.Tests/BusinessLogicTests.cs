/*
 * Drives each wizard page's business-logic object the way the wizard would, against a registry
 * that the base class empties for every test. A test builds the page with recording notifications
 * that collect every shown message, calls Initialize to load the view model and sets view-model
 * properties. It then asks IsValid and SaveStateToRepository and reads the written values back
 * through Stored. Some tests seed values with SetStored before Initialize to see how stored
 * settings load. FreePort supplies a loopback port with no listener, so connection attempts there
 * fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Moxie.DSConfiguration.BusinessLogic;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Xunit;

/// <summary>
/// Each page of the wizard as its configurator drives it: Initialize reads the settings, the page's view model takes the
/// user's entries, IsValid gates Next, SaveStateToRepository writes HKLM\SOFTWARE\Daltemex\Moxie (Mono's registry).
/// </summary>
public class BusinessLogicTests : WizardTestSupport
{
    [Fact]
    public void DatabasePageSavesTheEmbeddedDatabaseChoice()
    {
        var messages = new List<string>();
        // Every message a page shows is added to this list, so tests assert on exact texts and
        // their order.
        var notifications = WpfTypes.Notifications(messages);
        var page = new DatabaseTypeSelectionBL(null, notifications);
        page.Initialize();
        var model = (DatabaseConfigOptionsViewModel)page.ViewModel;
        // With nothing stored, Initialize fills in this default database name and server port.
        Assert.Equal("Moxie_Database", model.DatabaseName);
        Assert.Equal(1433, model.DatabaseServerPort);
        // No database type is chosen yet, so IsValid is false.
        Assert.False(page.IsValid());

        model.DatabaseType = "SQLite";
        Assert.True(page.IsValid());
        Assert.False(page.IsSqlServerDatabaseUsed());
        // Each setting is saved under its section as a subkey named after the setting, holding a
        // value of the same name, which is the layout Stored reads.
        page.SaveStateToRepository();

        Assert.Equal("SQLite", Stored("Database", "Datasource"));
        Assert.Equal("Moxie_Database", Stored("Database", "DatabaseName"));
        // Saving also records PreviouslySetup as True alongside the chosen values.
        Assert.Equal("True", Stored("Database", "PreviouslySetup"));
    }

    [Fact]
    public void SqlServerDatabaseIsValidOnlyOnceCreatedAndUntilItsDetailsChange()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var first = new DatabaseTypeSelectionBL(null, notifications);
        first.Initialize();
        var model = (DatabaseConfigOptionsViewModel)first.ViewModel;
        model.DatabaseType = "Microsoft SQL Server";
        model.DatabaseServerName = "db-host";
        Assert.True(first.IsSqlServerDatabaseUsed());
        // No Create / Update has run for these SQL Server details, so the page is not valid yet
        // even though saving is still possible.
        Assert.False(first.IsValid());
        first.SaveStateToRepository();

        // Stored server settings count as a database created earlier; an edited name needs Create / Update again.
        var again = new DatabaseTypeSelectionBL(null, notifications);
        again.Initialize();
        var stored = (DatabaseConfigOptionsViewModel)again.ViewModel;
        Assert.True(again.IsValid());
        stored.DatabaseName = "Other";
        // Editing only the database name counts as a change, which makes IsValid false again.
        Assert.True(again.HaveSqlServerDetailsChanged());
        Assert.False(again.IsValid());
    }

    [Fact]
    public void CreateUpdateOnAServerThatCannotBeReachedReportsFailure()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new DatabaseTypeSelectionBL(null, notifications);
        page.Initialize();
        var model = (DatabaseConfigOptionsViewModel)page.ViewModel;
        model.DatabaseType = "Microsoft SQL Server";
        model.DatabaseServerName = "127.0.0.1";
        // Nothing listens on this port, so the connection attempt is refused.
        model.DatabaseServerPort = FreePort();
        model.SQLAuthUserName = "sa";

        // With a server name and SQL user set, the command is enabled, so the failure below comes
        // from the connection attempt, not from the command's guard.
        Assert.True(model.CreateUpdateDatabaseCommand.CanExecute(null));
        model.CreateUpdateDatabaseCommand.Execute(null);

        // The failed attempt is shown in the status text and leaves the page invalid.
        Assert.Equal("The database could not be created or updated.", model.DatabaseCreateUpdateStatus);
        Assert.False(page.IsValid());
    }

    [Fact]
    public void CreateUpdateWithoutAServerNameAsksForIt()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new DatabaseTypeSelectionBL(null, notifications);
        page.Initialize();
        var model = (DatabaseConfigOptionsViewModel)page.ViewModel;
        model.DatabaseType = "Microsoft SQL Server";

        // Execute runs without a CanExecute check, and the command itself asks for the server name
        // as the only notification.
        model.CreateUpdateDatabaseCommand.Execute(null);

        Assert.Equal(new[] { "Enter a server name." }, messages);
    }

    [Fact]
    public void CredentialsPageSavesTheSqlLoginWithItsPasswordEncrypted()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new SQLServerDatabaseConnectionBL(null, notifications);
        page.Initialize();
        var model = (DatabaseCredentialsViewModel)page.ViewModel;
        // Windows authentication is selected when nothing is stored.
        Assert.True(model.IsWindowsAuth);
        model.IsSqlAuth = true;
        model.SQLAuthUserName = "moxie";
        model.SQLAuthPassword = "s3cret!";
        Assert.False(page.IsValid());
        page.SaveStateToRepository();

        Assert.Equal("False", Stored("Database", "UseWinAuth"));
        Assert.Equal("moxie", Stored("Database", "SqlAuthUsername"));
        // The registry holds a different string, yet a freshly initialized page shows the original
        // password, so saving encodes it and Initialize decodes it.
        Assert.NotEqual("s3cret!", Stored("Database", "SqlAuthPassword"));
        var reread = new SQLServerDatabaseConnectionBL(null, notifications);
        reread.Initialize();
        Assert.Equal("s3cret!", ((DatabaseCredentialsViewModel)reread.ViewModel).SQLAuthPassword);
    }

    [Fact]
    public void PortsPageSavesThePortsAndRefusesTheSamePortTwice()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new PortConfigurationBL(null, () => true, notifications);
        page.Initialize();
        var model = (PortsViewModel)page.ViewModel;
        // Initialize supplies 2293 as the data server port when none is stored.
        Assert.Equal(2293, model.DataServerPort);
        model.DataServerPort = 8790;
        model.DedicatedDataPipeIsUsed = true;
        model.DedicatedDataPipePort = 8790;

        Assert.False(page.IsValid());
        // The clash makes IsValid false and is reported exactly once through notifications.
        Assert.Equal(new[] { "The dedicated data pipe port must differ from the Data Server port." }, messages);

        model.DedicatedDataPipePort = 8791;
        Assert.True(page.IsValid());
        page.SaveStateToRepository();
        Assert.Equal("8790", Stored("DataServerCommunication", "Port"));
        Assert.Equal("8791", Stored("DedicatedDataPipe", "Port"));
        // Enabled is saved as True because the dedicated pipe was switched on.
        Assert.Equal("True", Stored("DedicatedDataPipe", "Enabled"));
    }

    [Fact]
    public void ClientPageSavesANewPassphraseAndNeverTheMask()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new ClientConfigurationBL(null, notifications);
        page.Initialize();
        var model = (ClientConfigurationViewModel)page.ViewModel;
        model.UsePassphrase = true;
        model.Passphrase = "open sesame";
        // The confirmation differs only in the case of its last letter, and that alone fails
        // validation, so the comparison is case-sensitive.
        model.ConfirmPassphrase = "open sesamE";
        Assert.False(page.IsValid());
        model.ConfirmPassphrase = "open sesame";
        model.UsePlayerID = true;
        Assert.True(page.IsValid());
        page.SaveStateToRepository();
        Assert.Equal("True", Stored("ClientRegistrationAccess", "UsePlayerId"));
        // The stored form differs from the entry, but ClientRegistrationAccessSettings returns the
        // plain text after Load.
        Assert.NotEqual("open sesame", Stored("ClientRegistrationAccess", "Passphrase"));
        ClientRegistrationAccessSettings.Load();
        Assert.Equal("open sesame", ClientRegistrationAccessSettings.FindValue("Passphrase"));

        // The data server applied a passphrase this machine does not hold: the page shows the mask, which passes and is not saved.
        SetStored("ClientRegistrationAccess", "Passphrase", "");
        SetStored("ClientRegistrationAccess", "DataServerPassphraseApplied", "True");
        var masked = new ClientConfigurationBL(null, notifications);
        masked.Initialize();
        var maskedModel = (ClientConfigurationViewModel)masked.ViewModel;
        // The mask is fifteen asterisks, the same string PassphraseRule uses as its mask.
        Assert.Equal(new string('*', 15), maskedModel.Passphrase);
        Assert.True(masked.IsValid());
        masked.SaveStateToRepository();
        ClientRegistrationAccessSettings.Load();
        // The stored passphrase is still empty after saving, so the mask was not written.
        Assert.Equal("", ClientRegistrationAccessSettings.FindValue("Passphrase"));
    }

    [Fact]
    public void PassphraseRule()
    {
        // Each case below changes one input to show which argument decides the result.
        var validator = new Daltemex.Moxie.DSConfiguration.Utils.PassphraseValidator();
        const string mask = "***************";

        // An entry equal to the first argument passes even with an empty confirmation.
        Assert.True(validator.Validate("stored one", false, "stored one", "", mask));
        // The mask as entry is refused while the second argument is false.
        Assert.False(validator.Validate("", false, mask, "", mask));
        // The same mask passes once the second argument is true.
        Assert.True(validator.Validate("", true, mask, "", mask));
        // Four characters are refused and five accepted, so five is the shortest passing length
        // here.
        Assert.False(validator.Validate(null, false, "abcd", "abcd", mask));
        Assert.True(validator.Validate(null, false, "abcde", "abcde", mask));
        // A leading space makes an otherwise passing five-character entry fail.
        Assert.False(validator.Validate(null, false, " abcde", " abcde", mask));
        // Matching entries of 257 characters are refused.
        Assert.False(validator.Validate(null, false, new string('x', 257), new string('x', 257), mask));
    }

    [Fact]
    public void EncryptionPageSavesTheChosenMode()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new CommEncryptionConfigurationBL(null, notifications);
        page.Initialize();
        var model = (CommEncryptionViewModel)page.ViewModel;
        // Encryption is off when nothing is stored.
        Assert.True(model.IsOffSelected);

        model.IsOnSpecialSelected = true;
        // Selecting another mode clears IsOffSelected, so the flags act as one choice.
        Assert.False(model.IsOffSelected);
        page.SaveStateToRepository();
        // The mode is stored as its display text.
        Assert.Equal("On, except for files", Stored("DataServerMessageEncryption", "Encryption"));
        model.IsOnSelected = true;
        // Initialize reloads the saved mode into the same view model and overrides the unsaved
        // switch to On.
        page.Initialize();
        Assert.True(model.IsOnSpecialSelected);
    }

    [Fact]
    public void FailOverPageKeepsItsDetectTimeAtThirtySecondsOrMoreAndSaves()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        // A stored detect time below thirty seconds is raised to 30 on load, and that raised value
        // is what gets saved.
        SetStored("FailOver", "DetectTime", "10");
        var page = new FailOverBL(null, () => false, notifications);
        page.Initialize();
        var model = (FailoverViewModel)page.ViewModel;
        Assert.Equal(30, model.FailoverDetectSeconds);

        model.RunApplication = true;
        model.ApplicationName = @"C:\Tools\notify.exe";
        model.ApplicationArgs = "/failover";
        page.SaveStateToRepository();
        Assert.Equal("30", Stored("FailOver", "DetectTime"));
        Assert.Equal("True", Stored("FailOver", "RunApplication"));
        Assert.Equal(@"C:\Tools\notify.exe", Stored("FailOver", "Application"));
    }

    [Fact]
    public void PermissionsPageSavesTheDirectorySettings()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new PermissionsConfigurationBL(null, notifications);
        page.Initialize();
        var model = (PermissionsViewModel)page.ViewModel;
        // Type 2 with a server, port and path passes without any connection test.
        model.AuthenticationType = 2;
        model.UsePermissions = true;
        model.LDAPServer = "directory";
        model.LDAPPort = 389;
        model.LDAPPath = "DC=corp";
        Assert.True(page.IsValid());
        page.SaveStateToRepository();

        Assert.Equal("True", Stored("DirectoryServices", "UsePermissions"));
        Assert.Equal("2", Stored("DirectoryServices", "AuthenticationType"));
        Assert.Equal("389", Stored("DirectoryServices", "LdapPort"));
        Assert.Equal("DC=corp", Stored("DirectoryServices", "LdapPath"));
    }

    [Fact]
    public void PermissionsNeedAPassedDirectoryTest()
    {
        var messages = new List<string>();
        var notifications = WpfTypes.Notifications(messages);
        var page = new PermissionsConfigurationBL(null, notifications);
        page.Initialize();
        var model = (PermissionsViewModel)page.ViewModel;
        model.UsePermissions = true;
        // With type 1, IsValid stays false before a connection test and after a failed one.
        model.AuthenticationType = 1;
        model.LDAPServer = "127.0.0.1";
        model.LDAPPort = FreePort();
        model.LDAPUserName = "admin";
        Assert.False(page.IsValid());

        model.TestConnection.Execute(null);
        // The failed check is reported as the latest notification.
        Assert.Equal("The LDAP credentials could not be verified.", messages.Last());
        Assert.False(page.IsValid());

        // Azure AD: identifiers that are no GUIDs are refused before any sign-in.
        model.AuthenticationType = 3;
        model.AzureActiveDirectoryClientId = "not a guid";
        model.TestConnection.Execute(null);
        Assert.Equal("Enter a valid client ID.", messages.Last());
        Assert.False(page.IsValid());
    }

    /// <summary>
    /// Writes a value where Stored reads it: a subkey named after the setting under its section,
    /// holding a value of that name.
    /// </summary>
    private static void SetStored(string section, string name, string value)
    {
        using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie\" + section + @"\" + name))
        {
            key.SetValue(name, value);
        }
    }

    private static int FreePort()
    {
        // Port 0 makes the system pick a free port; after Stop nothing listens there, so
        // connections to it are refused.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
