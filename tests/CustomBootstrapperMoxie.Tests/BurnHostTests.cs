using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

/// <summary>
/// Burn's managed host starts a bootstrapper application in an application domain whose
/// configuration is BootstrapperCore.config, and creates it there with BootstrapperCore's factory.
/// The test does the same; Burn's engine itself is not here, so none is handed in.
/// </summary>
public class BurnHostTests
{
    [Fact]
    public void BurnsHostCreatesTheSuiteBootstrapperApplication()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        var setup = new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "BootstrapperCore.config") };
        AppDomain domain = AppDomain.CreateDomain("mbahost", null, setup);
        try
        {
            var host = (Host)domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
            Assert.Equal(typeof(CustomBootstrapperMoxie.CustomBootstrapperApplication).FullName, host.CreateBootstrapperApplication());
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    public class Host : MarshalByRefObject
    {
        public string CreateBootstrapperApplication()
        {
            var command = new Command();
            var application = (BootstrapperApplication)new BootstrapperApplicationFactory().Create(null, ref command);
            Assert.NotNull(application.Engine);
            return application.GetType().FullName;
        }
    }
}
