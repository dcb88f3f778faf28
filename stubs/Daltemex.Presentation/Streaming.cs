// Stand-in for the layout engine's streaming services (Daltemex.Presentation.Streaming): the streaming packages a
// media zone can play (kinds of stream and the packages that provide them), found by a locator service over the data
// server and the Studio's web server. The streaming packages are outside programs and are not in the suite: the locator
// lists the packages registered with it, none by default.
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.Data;
using Daltemex.StaticWebServer;

namespace Daltemex.Presentation.Streaming
{
    /// <summary>A kind of stream a package provides.</summary>
    public class StreamMediaPackageType
    {
        public string StreamType { get; set; }

        public string PackageId { get; set; }

        public override string ToString()
        {
            return StreamType;
        }
    }

    /// <summary>How a package plays a kind of stream.</summary>
    public class StreamPlaybackDescriptor
    {
        public string StreamType { get; set; }

        public string PackageId { get; set; }

        public string PackageName { get; set; }
    }

    /// <summary>Finds the streaming packages installed for the designers.</summary>
    public interface IStreamingPackageLocatorService
    {
        IList<StreamPlaybackDescriptor> Descriptors { get; }

        bool IsConnected { get; }

        void Connect();
    }

    public class StreamingPackageLocatorService : IStreamingPackageLocatorService
    {
        readonly List<StreamPlaybackDescriptor> _Descriptors = new List<StreamPlaybackDescriptor>();

        public StreamingPackageLocatorService(IDataSource dataSource, StudioWebServerConfigurator webServer)
        {
            DataSource = dataSource;
            WebServer = webServer;
        }

        public IDataSource DataSource { get; private set; }

        public StudioWebServerConfigurator WebServer { get; private set; }

        public IList<StreamPlaybackDescriptor> Descriptors
        {
            get { return _Descriptors; }
        }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
        }
    }

    public static class StreamingServicesFactory
    {
        static IStreamingPackageLocatorService _Locator;

        public static IStreamingPackageLocatorService BuildStreamingPackageLocatorService(IDataSource dataSource, StudioWebServerConfigurator webServer)
        {
            _Locator = new StreamingPackageLocatorService(dataSource, webServer);
            return _Locator;
        }

        public static void ConnectStreamingPackageLocatorService()
        {
            if (_Locator != null)
                _Locator.Connect();
        }

        public static StreamPlaybackDescriptor[] GetCurrentStreamDescriptors()
        {
            return _Locator == null ? new StreamPlaybackDescriptor[0] : _Locator.Descriptors.ToArray();
        }

        public static StreamMediaPackageType[] GetStreamTypes()
        {
            return GetCurrentStreamDescriptors().Select(d => new StreamMediaPackageType { StreamType = d.StreamType, PackageId = d.PackageId }).ToArray();
        }

        public static string GetPackageName(string packageId)
        {
            var descriptor = GetCurrentStreamDescriptors().FirstOrDefault(d => d.PackageId == packageId);
            return descriptor == null ? packageId : descriptor.PackageName;
        }
    }
}
