// Stand-in for Raize.CodeSiteLogging (not served by any registry): the viewer target is noted;
// messages are written to System.Diagnostics.Trace instead of a CodeSite viewer.
namespace Raize.CodeSiteLogging
{
    public static class CodeSiteManager
    {
        public static void ConnectUsingTcp(string hostName, int port)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("CodeSite target {0}:{1}", hostName, port), "CodeSite");
        }
    }
}
