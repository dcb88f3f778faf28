/*
 * Runs AzureAdUserHelpers.SearchForExactGroup against an HttpListener on a loopback port, which
 * answers every request with the same JSON list of two groups. The helper's static endpoint
 * template is swapped for the local URL for the test. It is restored in finally, so the original
 * value holds whether the assertions pass or fail.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Daltemex.Login.Tests
{
    /// <summary>
    /// The exact group search of the identity search window, against a loopback stand-in of Microsoft Graph's
    /// group search (it answers every search with the same two groups).
    /// </summary>
    public class AzureAdGroupSearchTests
    {
        private const string Groups = "{\"value\":[{\"id\":\"1\",\"displayName\":\"Admins Team\"},{\"id\":\"2\",\"displayName\":\"Lobby Admins\"}]}";

        [Fact]
        public async Task TheExactGroupSearch_GivesOnlyAGroupOfThatName()
        {
            // A TcpListener on port 0 is given a free port by the system. It is stopped at once so
            // that the HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var serving = new Thread(() =>
            {
                try
                {
                    // The loop serves until listener.Close runs in finally. GetContext then
                    // throws, the exception is caught below, and the background thread ends.
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        var body = Encoding.UTF8.GetBytes(Groups);
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
                catch (System.ObjectDisposedException)
                {
                }
            }) { IsBackground = true };
            serving.Start();

            string endPoint = AzureAdUserHelpers._userGroupsSearchFilterApiEndPoint;
            AzureAdUserHelpers._userGroupsSearchFilterApiEndPoint = "http://127.0.0.1:" + port + "/groups?search={ID}";
            try
            {
                // Both display names contain "Admins", but neither is exactly that name, so the
                // search returns null. "lobby admins" matches "Lobby Admins" regardless of case.
                Assert.Null(await AzureAdUserHelpers.SearchForExactGroup("Admins"));
                Assert.Equal("Lobby Admins", (await AzureAdUserHelpers.SearchForExactGroup("lobby admins")).GroupName);
            }
            finally
            {
                AzureAdUserHelpers._userGroupsSearchFilterApiEndPoint = endPoint;
                listener.Close();
            }
        }
    }
}
