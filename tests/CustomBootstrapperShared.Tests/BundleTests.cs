/*
 * Writes a BootstrapperApplicationData XML file beside the shared assembly, reads its packages
 * back, and builds ClientPackage objects to check the values derived from them. VersionText's
 * padding method is not public, so PadVersion reaches it through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using CustomBootstrapperShared;
using Xunit;

/// <summary>
/// What the wizard takes from the bundle: the packages Burn lists beside the bootstrapper
/// application, the client package made of one of them, and the version text shown for it.
/// </summary>
public class BundleTests
{
    private static string PadVersion(string version)
    {
        // Looks up the type by its full name, and the static method with NonPublic, because
        // neither is public.
        MethodInfo pad = typeof(ClientPackage).Assembly.GetType("CustomBootstrapperShared.VersionText").GetMethod("UpdateVersionifMinorNumberIsSingleDigit", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            return (string)pad.Invoke(null, new object[] { version });
        }
        catch (TargetInvocationException e)
        {
            // Rethrowing the inner exception lets callers see the method's own exception, such as
            // the IndexOutOfRangeException expected below, instead of the reflection wrapper.
            throw e.InnerException;
        }
    }

    [Fact]
    public void TheClientPackageComesFromTheBundleDataWithItsHelpFileInTheLogFolder()
    {
        // The file goes into the folder of the assembly that defines BootstrapperApplicationData,
        // under its FileName. The finally block deletes it so it does not outlive the test.
        string data = Path.Combine(Path.GetDirectoryName(typeof(BootstrapperApplicationData).Assembly.Location), BootstrapperApplicationData.FileName);
        File.WriteAllText(data,
            "<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'>" +
            "<WixBundleProperties DisplayName='Moxie' LogPathVariable='WixBundleLog' />" +
            "<WixPackageProperties Package='NetFx461' Version='4.6.1' InstalledSize='1024' />" +
            "<WixPackageProperties Package='Moxie' Version='7.8.1234' InstalledSize='5242880' />" +
            "</BootstrapperApplicationData>");
        try
        {
            Package[] packages = new BootstrapperApplicationData().Data.Packages;
            Assert.Equal(new[] { "NetFx461", "Moxie" }, Array.ConvertAll(packages, p => p.Id));

            var client = new ClientPackage(packages[1]);
            Assert.Equal("7.8.1234", client.Version);
            // InstalledSize 5242880 bytes is 5 × 1024 × 1024, which gives 5.0.
            Assert.Equal(5.0, client.Cost);   // MB
            Assert.Equal(client.LogDirectory, Path.GetDirectoryName(client.HelpFile));
            Assert.Contains(client.Id, Path.GetFileName(client.HelpFile));   // the help resource is found by the product id
            // The minor part "8" has one digit, so it becomes "08", and "7.8.1234" turns into
            // "7.08.1234".
            Assert.Equal("7.08.1234", PadVersion(client.Version));
        }
        finally
        {
            File.Delete(data);
        }
    }

    [Fact]
    public void OnlyAOneDigitMinorNumberIsPadded()
    {
        Assert.Equal("10.05", PadVersion("10.5"));
        Assert.Equal("7.12.3", PadVersion("7.12.3"));
        // "7" has no minor part, and the test expects IndexOutOfRangeException instead of an
        // unchanged string.
        Assert.Throws<IndexOutOfRangeException>(() => PadVersion("7"));
    }

    [Fact]
    public void BitnessAndEditionTakeOnlyTheirOwnNames()
    {
        var suite = new ClientPackage(new Package { Id = "Moxie", Version = "7.8" });
        // The bitness starts as x64. A null value keeps the bitness already set.
        Assert.Equal("x64", suite.PackageBitness);
        suite.SetPackageBitness("x86");
        Assert.Equal("x86", suite.PackageBitness);
        suite.SetPackageBitness(null);   // an MSI whose bitness could not be read
        Assert.Equal("x86", suite.PackageBitness);

        Assert.Equal(InstallStage.WelcomeMoxieCommercial, suite.BackgroundImage);
        // Matching ignores case. A name that is not taken, such as "Evaluation", leaves the
        // earlier type in place, and the background image follows the type.
        suite.SetInstallType("enterprise");
        Assert.Equal(InstallType.Enterprise, suite.InstallType);
        Assert.Equal(InstallStage.WelcomeMoxieEnterprise, suite.BackgroundImage);
        suite.SetInstallType("Evaluation");
        Assert.Equal(InstallType.Enterprise, suite.InstallType);
        Assert.False(suite.RequiresLaunchClient);

        var player = new ClientPackage(new Package { Id = "Player", Version = "7.8" });
        Assert.Equal(InstallStage.WelcomePlayer, player.BackgroundImage);
        Assert.True(player.RequiresLaunchClient);
        player.BuildExecutable(@"C:\Program Files\Daltemex");
        // The executable path is the given base folder, then Moxie, then the product id plus
        // ".exe".
        Assert.Equal(Path.Combine(@"C:\Program Files\Daltemex", "Moxie", "Player.exe"), player.Executable);
    }
}
