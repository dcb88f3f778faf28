/*
 * Redirects Mono's registry to a fresh temporary folder once for this class. The tests write
 * Uninstall entries and an NDP key under HKLM and check the detection methods against them.
 * Dispose deletes both trees after every test, so each test starts with neither present.
 */
using System;
using System.IO;
using CustomBootstrapperShared;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The prerequisite and installed-program checks read HKLM. Under Mono the registry is a file
/// tree; MONO_REGISTRY_PATH points it at a folder of this test run (read once, before the first
/// registry access), so the machine's own store is left alone.
/// </summary>
public class RegistryTests : IDisposable
{
    private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>
    /// A static constructor runs once, before the first instance of the class is made, so the
    /// variable is set before these tests touch Registry.
    /// </summary>
    static RegistryTests()
    {
        string store = Path.Combine(Path.GetTempPath(), "bootstrapper-registry-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(store);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
    }

    public void Dispose()
    {
        // Passing false lets the delete pass quietly when a test never created the key.
        Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\NET Framework Setup", false);
    }

    /// <summary>
    /// Creates one Uninstall entry named key. The version and location are written only when given,
    /// so an entry can carry just a DisplayName.
    /// </summary>
    private static void Program(string key, string displayName, string version = null, string location = null)
    {
        using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(Uninstall + "\\" + key))
        {
            entry.SetValue("DisplayName", displayName);
            if (version != null)
                entry.SetValue("DisplayVersion", version);
            if (location != null)
                entry.SetValue("InstallLocation", location);
        }
    }

    [Fact]
    public void TheFrameworkGateNeedsRelease461OrLater()
    {
        // With no NDP key at all, the gate reports false.
        Assert.False(RegistryDetection.DetectNET461orNewerInstalled());
        using (RegistryKey ndp = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
        {
            ndp.SetValue("Release", 393295);   // 4.6
            // These values put the threshold above 393295 and at or below 394254; higher releases
            // such as 528040 also pass.
            Assert.False(RegistryDetection.DetectNET461orNewerInstalled());
            ndp.SetValue("Release", 394254);   // 4.6.1
            Assert.True(RegistryDetection.DetectNET461orNewerInstalled());
            ndp.SetValue("Release", 528040);   // 4.8
            Assert.True(RegistryDetection.DetectNET461orNewerInstalled());
        }
    }

    [Fact]
    public void AnInstalledSuiteGivesItsFolder()
    {
        string folder = "unchanged";
        Assert.False(InstalledProgramsDetection.IsProgramInstalled("Daltemex Moxie", ref folder));
        // When no entry matches, the ref argument is left as it was.
        Assert.Equal("unchanged", folder);

        Program("{11111111-2222-3333-4444-555555555555}", "Daltemex Moxie", "7.8.1234", @"C:\Program Files\Daltemex\Moxie\");
        Assert.True(InstalledProgramsDetection.IsProgramInstalled("Daltemex Moxie", ref folder));
        // The InstallLocation comes back as stored, trailing backslash included.
        Assert.Equal(@"C:\Program Files\Daltemex\Moxie\", folder);
    }

    [Fact]
    public void RuntimesAreFoundByVersionPrefixAndBitness()
    {
        Program("vc2017x86", "Microsoft Visual C++ 2017 x86 Minimum Runtime - 14.16.27033", "14.16.27033");
        // The x86 entry matches the prefix "14.1" only when the bitness flag is false. "12."
        // matches nothing until the 2013 x64 entry is added.
        Assert.False(InstalledProgramsDetection.IsRedistributableInstalled("12.", true));
        Assert.True(InstalledProgramsDetection.IsRedistributableInstalled("14.1", false));
        Assert.False(InstalledProgramsDetection.IsRedistributableInstalled("14.1", true));

        Program("vc2013x64", "Microsoft Visual C++ 2013 x64 Additional Runtime - 12.0.40660", "12.0.40660");
        Assert.True(InstalledProgramsDetection.IsRedistributableInstalled("12.", true));
    }

    [Fact]
    public void OnlyAnotherMoxieProductBlocksTheInstall()
    {
        Program("studio", "Studio App");
        // An installed Studio does not block Studio itself but does block Player and Moxie.
        Assert.False(InstalledProgramsDetection.IsAnotherMoxieProductInstalled(MoxieProduct.Studio));
        Assert.True(InstalledProgramsDetection.IsAnotherMoxieProductInstalled(MoxieProduct.Player));
        Assert.True(InstalledProgramsDetection.IsAnotherMoxieProductInstalled(MoxieProduct.Moxie));
    }
}
