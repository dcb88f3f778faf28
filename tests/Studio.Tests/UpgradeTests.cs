/*
 * Tests StudioUpgradePackageProvider against the DataServerFixture's server, and
 * StudioUpgradeUtils' restart arguments. The provider gets a package path plus two callbacks, one
 * resolving a path to a pointer and one turning a pointer into an item, so each test can make
 * resolution succeed, return null or yield no item. Start is checked for a package that is found,
 * for failure reported once through StudioPackageAvailabilityChanged, and for doing nothing after
 * Close.
 */
using System;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Studio.Upgrade;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>
    /// The Studio's self-upgrade: the package provider finding the upgrade .msi item on the data server (the
    /// stand-in, on 127.0.0.1) as App hands it the connection's resolution, and the monitor's restart arguments.
    /// </summary>
    public class UpgradeTests : IClassFixture<DataServerFixture>
    {
        private const string PackagePath = "||Data|Deployments|Daltemex Moxie Client Upgrade 8.1.0.0.msi";
        private readonly DataServerFixture _Fixture;

        public UpgradeTests(DataServerFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void PackageItemOnTheDataServer_IsFoundAndItsFileSubscribed()
        {
            var connection = _Fixture.Connect();
            // Published under ||Data|Deployments with the same name as the end of PackagePath, so
            // the provider's path resolves to this item.
            var package = new BackboneDataItem("Daltemex Moxie Client Upgrade 8.1.0.0.msi", "package", BackboneDataType.UnknownFileDataType);
            _Fixture.On(() => connection.AppendPublishItem(connection.EnsureFullPath("||Data|Deployments"), package));

            var provider = _Fixture.On(() =>
            {
                // Both callbacks go through the same connection that published the item.
                var p = new StudioUpgradePackageProvider(PackagePath, path => connection.ResolvePointer(path), pointer => connection[pointer] as BackboneDataItem);
                p.Start();
                return p;
            });

            // The package waits for its file: found, subscribed, neither failed nor there yet.
            Assert.True(package.IsSubscribedToFile);
            // Found but with its file not yet downloaded, the provider is neither failed nor
            // holding a local path.
            Assert.False(provider.Failed);
            Assert.Null(provider.LocalPackagePath);
        }

        [Fact]
        public void NoPointerOrNoItem_FailsAndTellsOnce()
        {
            var connection = _Fixture.Connect();
            // Both callbacks return null, so resolution fails without the server being asked.
            var noPointer = new StudioUpgradePackageProvider(PackagePath, path => null, pointer => null);
            var told = 0;
            noPointer.StudioPackageAvailabilityChanged += (s, e) => told++;
            noPointer.Start();
            // The second Start must not raise the availability event again, so told stays at 1.
            noPointer.Start();
            Assert.True(noPointer.Failed);
            Assert.Null(noPointer.LocalPackagePath);
            Assert.Equal(1, told);

            var noItem = _Fixture.On(() =>
            {
                // The path resolves to ||Data, a folder that exists, but the item callback returns
                // nothing, which counts as failure too.
                var p = new StudioUpgradePackageProvider(PackagePath, path => connection.ResolvePointer("||Data"), pointer => null);
                p.Start();
                return p;
            });
            Assert.True(noItem.Failed);
        }

        [Fact]
        public void ClosedProvider_DoesNotStart()
        {
            var provider = new StudioUpgradePackageProvider(PackagePath, path => null, pointer => null);
            // Closing before Start leaves the provider disabled and not failed.
            provider.Close();
            provider.Start();

            Assert.False(provider.IsEnabled);
            Assert.False(provider.Failed);
        }

        [Fact]
        public void Provider_RefusesAnEmptyPath()
        {
            // A null path throws ArgumentNullException and a whitespace-only one
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => new StudioUpgradePackageProvider(null, path => null, pointer => null));
            Assert.Throws<ArgumentException>(() => new StudioUpgradePackageProvider(" ", path => null, pointer => null));
        }

        [Fact]
        public void RestartArguments_NameStudioItsArgumentsTheNewVersionAndTheWindowPlace()
        {
            // The window position 10.4, 20.6 is expected to come out rounded as 10,21.
            var arguments = StudioUpgradeUtils.GetStudioRestartArguments(@"c:\moxie\studio.exe", " /local", new Version(8, 1, 0, 0), 10.4, 20.6);

            // The Studio path and its arguments are quoted, the arguments keep their leading
            // space, and the version is written in full as 8.1.0.0.
            Assert.Equal("studioPath=\"c:\\moxie\\studio.exe\" studioArguments=\" /local\" newVersion=8.1.0.0 windowLeftTop=10,21", arguments);
            // Empty Studio arguments throw ArgumentException and a null version
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => StudioUpgradeUtils.GetStudioRestartArguments(@"c:\moxie\studio.exe", "", new Version(8, 1), 0, 0));
            Assert.Throws<ArgumentNullException>(() => StudioUpgradeUtils.GetStudioRestartArguments(@"c:\moxie\studio.exe", " /local", null, 0, 0));
        }
    }
}
