using System;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Studio.Modules;
using Ionic.Zip;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>
    /// The module packages the build lays for the data-server stand-in (036's bin/&lt;Configuration&gt;/net48/DataServerData),
    /// served by the stand-in. ServerModuleLoader, ModuleController and ModuleInstaller reach App (WPF) and do not load on
    /// Mono, so the data-server calls they make are made here: the items of ||System|Installed, IsLatest, the file subscription.
    /// </summary>
    public class ServerModulesTests : IClassFixture<DataServerFixture>
    {
        private readonly DataServerFixture _Fixture;

        public ServerModulesTests(DataServerFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void LaidPackages_AreListedForTheStudiosVersion_AndOneIsDownloadedWithItsModule()
        {
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            var laid = Path.Combine(bin.Parent.Parent.Parent.Parent.Parent.FullName, "Studio", "bin", bin.Parent.Name, bin.Name, "DataServerData", "System", "Installed");
            foreach (var file in Directory.GetFiles(laid))
            {
                File.Copy(file, Path.Combine(_Fixture.Folder, "server", "System", "Installed", Path.GetFileName(file)));
            }
            var connection = _Fixture.Connect();
            var items = _Fixture.On(() => connection.GetFolder(connection.ResolvePointer("||System|Installed", false, true)).Items.ToList());

            // One item per package laid, named for the version App.Version gives (the Studio assembly's).
            var version = typeof(ModuleProductTypeFilter).Assembly.GetName().Version;
            Assert.Equal(Directory.GetFiles(laid, "*.zip.item.xml").Select(f => Path.GetFileName(f).Replace(".item.xml", string.Empty)).OrderBy(n => n), items.Select(i => i.Name).OrderBy(n => n));
            Assert.All(items, i => Assert.EndsWith(".module." + version + ".zip", i.Name));

            // Its file is not here, so it is not the latest: ModuleController subscribes to the file, which downloads it.
            var item = items.First(i => i.Name.StartsWith("Daltemex.Schedule.module.", StringComparison.Ordinal));
            bool? latest = null;
            var downloaded = new ManualResetEvent(false);
            _Fixture.On(() =>
            {
                connection.IsLatestQueryCompleted += (s, e) => latest = e.Result;
                connection.DownloadComplete += (s, e) => downloaded.Set();
                connection.IsLatest(item, null);
            });
            DataServerFixture.WaitFor(() => latest.HasValue);
            Assert.False(latest.Value);
            _Fixture.On(() => item.SubscribeToFile());
            Assert.True(downloaded.WaitOne(TimeSpan.FromSeconds(20)));

            // The package ModuleInstaller unpacks holds one *.module.dll, the one ModuleFilePath finds: the module's.
            using (var zip = new ZipFile(((Uri)item.Value).LocalPath))
            {
                Assert.Equal(new[] { "Daltemex.Schedule.module.dll" }, zip.EntryFileNames.Where(n => n.EndsWith(".module.dll", StringComparison.OrdinalIgnoreCase)));
            }
        }
    }
}
