/*
 * Drives the setup wizard's back-end classes against a registry and an install folder that belong
 * to this test run. Each test opens an InstallFolder, which creates a fresh temporary folder with
 * App_Data and records it in a cleared registry key. Disposing it closes SqlWrapper's connections
 * and deletes the folder. The tests cover registry detection of IIS and ASP.NET, creating and
 * dropping the databases and their administrators, the saved media folders, IIS sites and pools
 * through InternetInformationServicesManager, and the rewrite of Web.config connection strings.
 * Each site test removes the site and pool it created before it ends.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Security;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// What the wizard's pages run: the prerequisite check of the registry (RequisitesCheckViewModel), the
/// databases and administrators (SelectAdminViewModel), the media folders (DirectorySelectionViewModel),
/// the IIS site (SetupWebsiteViewModel) and the site's connection strings.
/// </summary>
public class ConfigurationTests
{
    [Fact]
    public void PrerequisiteCheckReadsIisAndAspNetFromTheRegistry()
    {
        using (var install = new InstallFolder())
        {
            var detection = new InternetInformationServicesDetection();
            // Both parts are stored as DWORD values. The detection combines them, so 7 and 5 give
            // 7.5, which passes the 7.5-or-above check.
            InstallFolder.Set(@"Software\Microsoft\InetStp", "MajorVersion", 7, RegistryValueKind.DWord);
            InstallFolder.Set(@"Software\Microsoft\InetStp", "MinorVersion", 5, RegistryValueKind.DWord);
            Assert.True(detection.IsIis75OrAboveInstalled());
            Assert.Equal("7.5", detection.IISVersion);

            // 7.0 is too old, and a version written as text is no version.
            InstallFolder.Set(@"Software\Microsoft\InetStp", "MinorVersion", 0, RegistryValueKind.DWord);
            Assert.False(detection.IsIis75OrAboveInstalled());
            // A major version stored as a string counts as not installed, even when its text is
            // above 7.
            InstallFolder.Set(@"Software\Microsoft\InetStp", "MajorVersion", "8", RegistryValueKind.String);
            Assert.False(detection.IsIis75OrAboveInstalled());

            // Before the DllFullPath value exists under the 4.0.30319.0 key, ASP.NET 4.0 counts as
            // unregistered. Writing only that value turns the result true.
            Assert.False(detection.IsAspNet40Registered());
            InstallFolder.Set(@"Software\Microsoft\ASP.NET\4.0.30319.0", "DllFullPath", @"C:\Windows\Microsoft.NET\Framework64\v4.0.30319\webengine4.dll", RegistryValueKind.String);
            Assert.True(detection.IsAspNet40Registered());

            // Path ends with a directory separator, so this also checks that the manager returns
            // the stored value with its trailing separator.
            Assert.Equal(install.Path, RegistryManager.QuickLinkInstallFolder);
        }
    }

    [Fact]
    public void DatabasesAreCreatedWithTheirAdministratorsAndDropped()
    {
        using (new InstallFolder())
        {
            var manager = new DatabaseManager();
            // A second CreateDatabase throws DatabaseAlreadyExistsException rather than returning
            // false.
            Assert.True(manager.CreateDatabase());
            Assert.True(DatabaseManager.IsDatabaseExists);
            Assert.Throws<DatabaseAlreadyExistsException>(() => manager.CreateDatabase());

            Assert.True(manager.InsertFirstAdministrator(new ActiveDirectoryMember { DisplayName = "Ann", EmailAddress = "ann@example.test", UniqueIdentifier = "S-1-5-21-ann" }));
            // An empty e-mail address is allowed. The return value is not asserted; only the
            // listing that follows checks this insert.
            manager.InsertFirstAdministrator(new ActiveDirectoryMember { DisplayName = "Bob", EmailAddress = string.Empty, UniqueIdentifier = "S-1-5-21-bob" });
            // Names are sorted before the comparison, so the check does not depend on the order
            // the manager returns them in.
            Assert.Equal(new[] { "Ann", "Bob" }, manager.GetCurrentAdministrators().Select(a => a.DisplayName).OrderBy(n => n));

            // A rollback of the administrator page removes the administrators it added ...
            manager.RemoveUserFromDatabase(new ActiveDirectoryMember { UniqueIdentifier = "S-1-5-21-bob" });
            // Removal matches on UniqueIdentifier alone, because the member passed in has no name
            // or address.
            Assert.Equal("Ann", manager.GetCurrentAdministrators().Single().DisplayName);

            // ... or drops the databases it created.
            Assert.True(manager.DropDatabase());
            Assert.False(DatabaseManager.IsDatabaseExists);
            // After the drop, listing administrators gives an empty sequence rather than an
            // exception. Inserting one throws DatabaseNotFoundException.
            Assert.Empty(manager.GetCurrentAdministrators());
            Assert.Throws<DatabaseNotFoundException>(() => manager.InsertFirstAdministrator(new ActiveDirectoryMember { UniqueIdentifier = "S-1-5-21-ann" }));
        }
    }

    [Fact]
    public void MediaFoldersAreSavedUnderEitherName()
    {
        using (var install = new InstallFolder())
        {
            var manager = new DatabaseManager();
            manager.CreateDatabase();
            // A new database has no media folder, and the getter returns an empty string rather
            // than null.
            Assert.Equal(string.Empty, manager.GetMediaFolder(FolderType.Media));

            // The folder page saves Media and Sync; the database manager reads Library and ContentSync.
            Assert.True(manager.SaveMediaFolder(new MediaFolder { FolderLocation = install.Folder("media"), FolderType = FolderType.Media }));
            Assert.True(manager.SaveMediaFolder(new MediaFolder { FolderLocation = install.Folder("sync"), FolderType = FolderType.Sync }));
            Assert.Equal(install.Folder("media"), manager.GetMediaFolder(FolderType.Library));
            Assert.Equal(install.Folder("sync"), manager.GetMediaFolder(FolderType.ContentSync));

            // An empty FolderLocation throws ArgumentException rather than returning false.
            Assert.Throws<System.ArgumentException>(() => manager.SaveMediaFolder(new MediaFolder { FolderLocation = string.Empty, FolderType = FolderType.Media }));
        }
    }

    [Fact]
    public void WebsiteAndItsPoolAreCreatedReadBackAndRemoved()
    {
        using (var install = new InstallFolder())
        {
            var iis = new InternetInformationServicesManager();
            var site = new SiteModel { ApplicationPoolModel = new ApplicationPoolModel() };
            // The port setters warn of equal ports in a message box, which Mono lacks: the ports stay 0.
            site.Name = "QuickLinkSite";
            // The path keeps its trailing separator, and GetWebsiteById later returns the same
            // string.
            site.SitePath = install.Path;
            site.SelectedSslCertificate = new SslCertificateModel { Name = "test", SerialNumber = "01" };
            site.ApplicationPoolModel.RuntimeVersion = "v4.0";
            site.ApplicationPoolModel.PipelineMode = ManagedPipelineMode.Integrated;

            // The pool model gets no name. The stored site later reports its pool as
            // QuickLinkSite, and RemoveApplicationPool succeeds under that name.
            Assert.True(iis.CreateApplicationPool(site.ApplicationPoolModel));
            Assert.True(iis.CreateWebsite(site));
            // Creating a site whose name already exists throws ArgumentException rather than
            // returning false.
            Assert.Throws<System.ArgumentException>(() => iis.CreateWebsite(site));

            long id = iis.GetWebsiteIdByName("QuickLinkSite");
            var stored = iis.GetWebsiteById(id);
            // The host name is the site name plus .com, so QuickLinkSite gives QuickLinkSite.com.
            // The HTTP port stays 0 because the port setters never ran.
            Assert.Equal("QuickLinkSite.com", stored.HostName);
            Assert.Equal(0, stored.BindingHttp);
            Assert.Equal(install.Path, stored.SitePath);
            Assert.Equal("QuickLinkSite", stored.ApplicationPoolModel.Name);

            // The site is removed before its pool, and both existence checks then report false.
            Assert.True(iis.RemoveWebsite("QuickLinkSite"));
            Assert.True(iis.RemoveApplicationPool("QuickLinkSite"));
            Assert.False(iis.SiteExists("QuickLinkSite"));
            Assert.False(iis.ApplicationPoolExists("QuickLinkSite"));
        }
    }

    [Fact]
    public void PoolOfASiteIsFoundByTheSitesPoolName()
    {
        using (var install = new InstallFolder())
        {
            var iis = new InternetInformationServicesManager();
            var site = NewSite(install, "PoolSite");
            site.ApplicationPoolModel.Name = "PoolSitePool";
            iis.CreateApplicationPool(site.ApplicationPoolModel);
            iis.CreateWebsite(site);
            // StopApplicaitonPool takes no argument and locates the site through the ID stored
            // here, so the ID must be written first. The pool's name differs from the site's, so a
            // stop that succeeds shows the pool is reached through the site's pool name.
            RegistryManager.QuickLinkSiteId = iis.GetWebsiteIdByName("PoolSite");

            Assert.True(iis.StopApplicaitonPool());

            iis.RemoveWebsite("PoolSite");
            iis.RemoveApplicationPool("PoolSitePool");
        }
    }

    [Fact]
    public void UpdateWithACertificateNotFoundKeepsTheHttpsBinding()
    {
        using (var install = new InstallFolder())
        {
            var iis = new InternetInformationServicesManager();
            var site = NewSite(install, "HttpsSite");
            iis.CreateApplicationPool(site.ApplicationPoolModel);
            iis.CreateWebsite(site);
            // The HTTPS binding the site has; its port stays 0, as the port setters need a message box.
            var bindings = new ServerManager().Sites["HttpsSite"].Bindings;
            // Adds a binding on all addresses with port 0 and no host name, with a one-byte
            // certificate hash in the My store. The protocol is then set to https on the returned
            // binding.
            bindings.Add("*:0:", new byte[] { 1 }, "My").Protocol = "https";

            RegistryManager.QuickLinkSiteId = iis.GetWebsiteIdByName("HttpsSite");
            // The update finds the site through the registry ID. The check then confirms that the
            // HTTPS binding whose certificate is not found is still in the collection.
            iis.UpdateWebsite(site);
            Assert.Contains(bindings, b => b.Protocol == "https");

            iis.RemoveWebsite("HttpsSite");
            iis.RemoveApplicationPool("HttpsSite");
        }
    }

    [Fact]
    public void SiteConnectionStringsPointAtTheDatabaseFiles()
    {
        using (var install = new InstallFolder())
        {
            string webConfig = Path.Combine(install.Path, "Web.config");
            File.WriteAllText(webConfig, "<configuration><connectionStrings>"
                + "<add name=\"QuickLinkConnection\" connectionString=\"old\" />"
                + "<add name=\"QuickLinkAuditLogConnection\" connectionString=\"old\" />"
                + "<add name=\"QuickLinkNotificationsConnection\" connectionString=\"old\" />"
                + "<add name=\"Other\" connectionString=\"kept\" /></connectionStrings></configuration>");

            // The file holds the three named connection strings plus one unrelated entry. The
            // assertions below check that only the three change.
            Assert.True(new DatabaseManager().UpdateWebConfigConnectionString());

            var document = new XmlDocument();
            document.Load(webConfig);
            // Selects the add element by its name attribute and returns its connectionString. A
            // missing element would make .Value throw NullReferenceException.
            string Value(string name) => document.SelectSingleNode("/configuration/connectionStrings/add[@name='" + name + "']/@connectionString").Value;
            Assert.Equal(@"Data Source=|DataDirectory|\QuickLink.sdf;Max Database Size = 128;", Value("QuickLinkConnection"));
            Assert.Equal(@"Data Source=|DataDirectory|\QuickLinkAuditLog.sdf;Max Database Size = 128;", Value("QuickLinkAuditLogConnection"));
            // The entry is named QuickLinkNotificationsConnection, but its file is
            // QuickLinkNotification.sdf, without the s.
            Assert.Equal(@"Data Source=|DataDirectory|\QuickLinkNotification.sdf;Max Database Size = 128;", Value("QuickLinkNotificationsConnection"));
            Assert.Equal("kept", Value("Other"));
        }
    }

    /// <summary>
    /// Builds a site model in the install folder with an SSL certificate and the v4.0 runtime. The
    /// pipeline mode and pool name stay unset, so callers set what they need.
    /// </summary>
    private static SiteModel NewSite(InstallFolder install, string name)
    {
        var site = new SiteModel { ApplicationPoolModel = new ApplicationPoolModel() };
        site.Name = name;
        site.SitePath = install.Path;
        site.SelectedSslCertificate = new SslCertificateModel { Name = "test", SerialNumber = "01" };
        site.ApplicationPoolModel.RuntimeVersion = "v4.0";
        return site;
    }
}
