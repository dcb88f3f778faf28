/*
 * Exercises the Load, Edit, FindValue and Save cycle of the settings classes against a throwaway
 * registry store set up in the static constructor. Load fills in defaults for missing settings,
 * Edit changes a value in memory, Save writes each setting, and a later Load reads them back. The
 * tests check both the raw registry values and what FindValue returns, plus the text mapping of
 * the message encryption status.
 */
using System;
using System.IO;
using Daltemex.BackboneShared;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The settings stores read and write HKLM\SOFTWARE\Daltemex\Moxie. Under Mono the registry is a
/// file tree; MONO_REGISTRY_PATH points HKLM at a folder of this test run, so the machine's own
/// store (/etc/mono/registry) is left alone. It is read once, before the first registry access.
/// </summary>
public class RegistrySettingsTests
{
    static RegistrySettingsTests()
    {
        // All tests of the class share this one store, so values saved by one test are present for
        // the others.
        string store = Path.Combine(Path.GetTempPath(), "backboneshared-registry-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(store);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
    }

    [Fact]
    public void DatabaseSettingsAreSavedAndLoadedWithThePasswordEncrypted()
    {
        DatabaseSettings.Load();
        // First load creates each setting with its default.
        Assert.Equal("1433", DatabaseSettings.FindValue("ServerPort"));
        Assert.Equal("True", DatabaseSettings.FindValue("UseWinAuth"));

        DatabaseSettings.Edit("ServerName", "db.example");
        DatabaseSettings.Edit("SqlAuthPassword", "s3cret!");
        DatabaseSettings.Save();

        // Each setting is kept in its own subkey, holding a value with the same name.
        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\Database\SqlAuthPassword"))
        {
            var stored = (string)key.GetValue("SqlAuthPassword");
            Assert.False(string.IsNullOrEmpty(stored));
            // The stored password is not the plain text, yet the next Load turns it back into the
            // plain text.
            Assert.DoesNotContain("s3cret!", stored);
        }

        DatabaseSettings.Load();
        // The lowercase name still finds ServerName, so lookup ignores case. An unknown name gives
        // an empty string.
        Assert.Equal("db.example", DatabaseSettings.FindValue("servername"));
        Assert.Equal("s3cret!", DatabaseSettings.FindValue("SqlAuthPassword"));
        Assert.Equal(string.Empty, DatabaseSettings.FindValue("NoSuchSetting"));
    }

    [Fact]
    public void ProxySettingNotYetStoredIsKeptAndSaved()
    {
        ProxySettings.Load();
        // Editing a setting that is not stored yet adds it, and Save creates its subkey.
        ProxySettings.Edit("ProxyScratchDir", "/var/cache/proxy");
        Assert.Equal("/var/cache/proxy", ProxySettings.FindValue("ProxyScratchDir"));
        ProxySettings.Save();

        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\Proxy\ProxyScratchDir"))
        {
            Assert.Equal("/var/cache/proxy", (string)key.GetValue("ProxyScratchDir"));
        }
    }

    [Fact]
    public void LocalEmbeddedDatasourceIsReportedAsSQLite()
    {
        DatabaseSettings.Load();
        DatabaseSettings.Edit("Datasource", "sqlite (local)");
        DatabaseSettings.Save();

        DatabaseSettings.Load();
        // The local embedded datasource text is saved and then read back as SQLite.
        Assert.Equal("SQLite", DatabaseSettings.FindValue("Datasource"));
    }

    [Fact]
    public void MessageEncryptionStatusIsStoredAsItsText()
    {
        DataServerMessageEncryption.Load();
        // A fresh store gives a status text that converts to Off.
        Assert.Equal(MessageEncryptionStatus.Off, MessageEncryptionHelper.ConvertStatus(DataServerMessageEncryption.FindValue("Encryption")));

        DataServerMessageEncryption.Edit("Encryption", MessageEncryptionHelper.ConvertStatus(MessageEncryptionStatus.OnExceptFiles));
        DataServerMessageEncryption.Save();
        DataServerMessageEncryption.Load();

        Assert.Equal("On, except for files", DataServerMessageEncryption.FindValue("Encryption"));
        Assert.Equal(MessageEncryptionStatus.OnExceptFiles, MessageEncryptionHelper.ConvertStatus(DataServerMessageEncryption.FindValue("Encryption")));
    }

    [Fact]
    public void UnknownStatusTextAndValuesFallBackToOff()
    {
        // Text the helper does not recognise, such as lowercase on, and null both map to Off.
        // NotSet converts to the text Off.
        Assert.Equal(MessageEncryptionStatus.Off, MessageEncryptionHelper.ConvertStatus("on"));
        Assert.Equal(MessageEncryptionStatus.Off, MessageEncryptionHelper.ConvertStatus((string)null));
        Assert.Equal("Off", MessageEncryptionHelper.ConvertStatus(MessageEncryptionStatus.NotSet));
    }
}
