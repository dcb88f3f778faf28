/*
 * Runs the wizard pages' view models without their views and checks when each page lets the user
 * go on. The view models read and write the static ConfigOptions.ConfigurationOptions, so the
 * constructor and Dispose null it to start and end each test with defaults. The tests cover the
 * retrieval page's state texts, the communication page's ports and certificate rules, the SQL
 * server page, and the general-account page, including a check against a closed loopback port.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;
using Xunit;

/// <summary>The pages' rules for going on, run on their view models (the views need WPF).</summary>
public class PageRulesTests : IDisposable
{
    public PageRulesTests()
    {
        ConfigOptions.ConfigurationOptions = null;
    }

    public void Dispose()
    {
        ConfigOptions.ConfigurationOptions = null;
    }

    [Fact]
    public void RetrievalShowsEachStatesTextAndCompletesOnlyOnTheConfiguration()
    {
        // ProgressMessage takes a state name when set and gives back that state's text when read;
        // an unknown name reads as 'Not yet known.'.
        var model = RetrieveCurrentLogServerConfigurationViewModel.SingletonModel;
        model.ProgressMessage = LogServerRepositoryState.LogServerConnectionEstablished.ToString();
        Assert.Equal("Connected to the log server.", model.ProgressMessage);
        // WarningMessage follows the state: 0 once the connection is established, and 100 when
        // retrieval is complete.
        Assert.Equal(0, model.WarningMessage);
        model.ProgressMessage = "no state";
        Assert.Equal("Not yet known.", model.ProgressMessage);
        model.ProgressMessage = LogServerRepositoryState.LogServerConfigurationRetrievalComplete.ToString();
        Assert.Equal("Log server configuration retrieved.", model.ProgressMessage);
        Assert.Equal(100, model.WarningMessage);
    }

    [Fact]
    public void CommunicationKeepsAPortPerProtocolAndHttpsNeedsACertificateAndPassphrase()
    {
        ConfigOptions.ConfigurationOptions.LogServerName = "logs.example.com";
        var page = new LoggingServerCommunicationViewModel();
        // Defaults are HTTP on port 80, and with a server name set the page allows Next.
        Assert.Equal(80, page.LogServerPortNumber);
        Assert.True(page.IsNextButtonAllowed());

        page.CommunicationProtocol = LogServerProtocol.Https;
        // Switching to HTTPS shows 443; each protocol keeps its own port.
        Assert.Equal(443, page.LogServerPortNumber);
        page.LogServerPortNumber = 8443;
        // HTTPS without a certificate and a passphrase keeps Next off.
        Assert.False(page.IsNextButtonAllowed());
        page.Certificate = "CN=logs.example.com, OU=Daltemex Moxie Log Server, O=Daltemex Corporation (Expires: 2030-01-01 00:00:00) [A1]";
        // This certificate, whose CN is the server name, is taken as self-signed; the later one,
        // with a different CN and no OU, is not.
        Assert.True(page.IsSelfSigned);
        page.CertificatePassphrase = "agents";
        // A certificate plus a passphrase is enough for Next, here on port 8443.
        Assert.True(page.IsNextButtonAllowed());
        page.Certificate = "CN=logs.example.com.other, O=Daltemex Corporation (Expires: 2030-01-01 00:00:00) [B2]";
        Assert.False(page.IsSelfSigned);

        page.CommunicationProtocol = LogServerProtocol.Http;
        // Back on HTTP the page shows 80 again, while 8443 stays saved as the HTTPS port in the
        // shared options.
        Assert.Equal(80, page.LogServerPortNumber);
        Assert.Equal(8443, ConfigOptions.ConfigurationOptions.LogServerHttpsPort);
    }

    [Fact]
    public void SqlServerPageNeedsAServerAVerificationAndForSqlLoginsAUserAndPrefix()
    {
        var page = new SqlInfoAndStructureViewModel();
        // Setting the flag alone does not allow Next without a server name.
        page.CanMoveToNextAction = true;
        Assert.False(page.IsNextButtonAllowed());
        page.DatabaseServerName = "sql01";
        Assert.False(page.IsNextButtonAllowed());
        // After the server name changes, Next needs CanMoveToNextAction set again; the same
        // happens after each change below.
        page.CanMoveToNextAction = true;
        Assert.True(page.IsNextButtonAllowed());

        page.UseSqlServerAuthentication = true;
        page.CanMoveToNextAction = true;
        // SQL authentication also needs a user name before Next is allowed.
        Assert.False(page.IsNextButtonAllowed());
        page.UserName = "admin";
        page.CanMoveToNextAction = true;
        Assert.True(page.IsNextButtonAllowed());
        // The page writes its choice to the shared options, so SQL authentication leaves Windows
        // authentication off for create-and-manage operations.
        Assert.False(ConfigOptions.ConfigurationOptions.UseWindowsAuthenticationForCreateAndManage);
    }

    [Fact]
    public void GeneralAccountCheckAgainstAnUnreachableServerReportsEachDatabaseAndHoldsNext()
    {
        // The port is taken and then released, so a connection to it should be refused, which
        // makes the server unreachable without a network wait.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ConfigOptions.ConfigurationOptions.DatabaseServerName = "127.0.0.1";
        ConfigOptions.ConfigurationOptions.DatabasePortNumber = closedPort;

        var page = new SqlGeneralOptionViewModel();
        // Before SQL authentication is chosen, Next is allowed without any check.
        Assert.True(page.IsNextButtonAllowed());
        page.UseSqlServerAuthentication = true;
        page.UserName = "moxie";
        page.Password = "secret";
        // SQL credentials hold Next back until a check succeeds.
        Assert.False(page.IsNextButtonAllowed());

        page.CheckUserAccessRights();
        // One status line per database, four in all, and none of them says 'Operation permits'
        // because no connection could be made.
        Assert.Equal(4, page.VerificationStatus.Count);
        Assert.All(page.VerificationStatus, line => Assert.DoesNotContain("Operation permits", line));
        Assert.False(page.IsNextButtonAllowed());

        page.UseWindowsAuthentication = true;
        // Going back to Windows authentication clears the lines and allows Next again.
        Assert.Empty(page.VerificationStatus);
        Assert.True(page.IsNextButtonAllowed());
    }

    [Fact]
    public void LeavingWindowsAuthenticationNeedsANewCheckOfTheGeneralAccount()
    {
        var page = new SqlGeneralOptionViewModel();
        page.UserName = "moxie";
        page.Password = "secret";
        // While Windows authentication is still on, typed credentials do not hold Next back;
        // turning it off makes them need a new check.
        Assert.True(page.IsNextButtonAllowed());

        page.UseWindowsAuthentication = false;
        Assert.False(page.IsNextButtonAllowed());
    }
}
