using CustomBootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host creates the class this attribute names and calls its Run.
[assembly: BootstrapperApplication(typeof(CustomBootstrapperApplication))]
