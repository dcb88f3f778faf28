using System;


namespace Daltemex.PlayerWebServer
{
    public sealed class StaticWebServerFactory
    {
        private const string localUriTemplate = "http://localhost:{0}";
        public IStaticWebServer GetStaticWebServer(int listeningPort, string fileSystemPath)
        {
            
            var uriString = String.Format(localUriTemplate, listeningPort);
            var localUri = new Uri(uriString, UriKind.Absolute);
            return new OwinStaticWebServer(localUri, fileSystemPath);
        }
    }
}
