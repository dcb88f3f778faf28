/*
 * Checks the PlayerCommon helpers that a player view depends on. One test saves a preview
 * frequency through one LocalBackboneServer instance and reads it back through others. Another
 * tells apart log paths, server locators and local files. Others read a saved view file and
 * upgrade its column names, and split a player's statistics XML into separate logs. Each test
 * works in a fresh folder under the temp path, which the constructor creates and Dispose removes,
 * with the local server cache variable pointed inside it.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Daltemex.Data;
using Xunit;

namespace Daltemex.PlayerView.Common.Tests
{
    public sealed class PlayerCommonTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, and xUnit creates a new instance for each test, so every test
        /// starts with an empty folder.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "playerview-" + Guid.NewGuid().ToString("N"));

        public PlayerCommonTests()
        {
            Directory.CreateDirectory(_Folder);
            // Set in the constructor, before any test body creates a LocalBackboneServer, and
            // pointed at a subfolder of this test's own folder.
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", Path.Combine(_Folder, "cache"));
        }

        public void Dispose()
        {
            // Cleared before the folder is removed, so the variable is not left pointing at a
            // deleted folder. An IOException from the delete is ignored.
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", null);
            try { Directory.Delete(_Folder, true); } catch (IOException) { }
        }

        [Fact]
        public void ThePreviewFrequency_IsKeptInTheLocalServer_ForTheNextStart()
        {
            // Nothing has been saved in this folder yet, so the load gives 10.0.
            Assert.Equal(10.0, PlayerCommon.LoadPreviewFrequency(new LocalBackboneServer()));

            PlayerCommon.SavePreviewFrequency(30.0, new LocalBackboneServer());
            var server = new LocalBackboneServer();
            // Each load uses either a new server or one that has already saved, and each still
            // finds the last saved value.
            Assert.Equal(30.0, PlayerCommon.LoadPreviewFrequency(server));
            PlayerCommon.SavePreviewFrequency(5.5, server);
            Assert.Equal(5.5, PlayerCommon.LoadPreviewFrequency(new LocalBackboneServer()));
        }

        [Fact]
        public void PlayerPaths_LogsLocatorsAndFiles_AreToldApart()
        {
            string path;
            // From "[12:00] ||Data|Logs|Lobby|Today]" the path between the timestamp and the last
            // bracket comes back, without either bracket.
            Assert.True(PlayerCommon.ExtractLogPath("[12:00] ||Data|Logs|Lobby|Today]", out path));
            Assert.Equal("||Data|Logs|Lobby|Today", path);
            // A line whose first ']' comes before any path gives false, and path is still set, to
            // an empty string.
            Assert.False(PlayerCommon.ExtractLogPath("] before ||Data|Logs", out path));
            Assert.Equal(string.Empty, path);

            // A server locator keeps its extension and is cut at the last '|', while a disk path
            // loses both folder and extension. Only the disk path counts as a local file; neither
            // the locator nor an empty string does.
            Assert.Equal("Lobby.Playerview", PlayerCommon.GetFileNameFromPath("||Data|Views|Lobby.Playerview"));
            Assert.Equal("Lobby", PlayerCommon.GetFileNameFromPath(Path.Combine(_Folder, "Lobby.Playerview")));
            Assert.True(PlayerCommon.IsLocalFile(Path.Combine(_Folder, "Lobby.Playerview")));
            Assert.False(PlayerCommon.IsLocalFile("||Data|Views|Lobby.Playerview"));
            Assert.False(PlayerCommon.IsLocalFile(string.Empty));
        }

        [Fact]
        public void ASavedPlayerView_IsReadBackWhole_AndOlderColumnNamesAreUpgraded()
        {
            var file = Path.Combine(_Folder, "Lobby.Playerview");
            // CurrentStatus is written by name, next to a typed field and a bare number, so the
            // upgrade has one name to change and two to leave alone.
            File.WriteAllText(file, "<MoxiePlayerView Version=\"1.0\">\r\n<Columns>\r\n<column name=\"CurrentStatus\" columnIndex=\"0\" />\r\n"
                + "<column name=\"Player:Region\" columnIndex=\"1\" />\r\n<column name=\"7\" columnIndex=\"2\" />\r\n</Columns>\r\n</MoxiePlayerView>");

            var view = XElement.Parse(PlayerCommon.GetLocalPlayerViewAsString(file));
            // A file that does not exist gives an empty string.
            Assert.Equal(string.Empty, PlayerCommon.GetLocalPlayerViewAsString(Path.Combine(_Folder, "Missing.Playerview")));

            // The first pass reports a change and replaces CurrentStatus with its enum number as
            // text. The second pass finds nothing left to change and returns false.
            Assert.True(PlayerViewUpgradeHelper.TryUpgrade(view));
            var names = view.Element("Columns").Elements("column");
            Assert.Equal(new[] { ((int)ApplicationColumnsEnum.CurrentStatus).ToString(), "Player:Region", "7" },
                System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(names, c => (string)c.Attribute("name"))));
            Assert.False(PlayerViewUpgradeHelper.TryUpgrade(view));
        }

        [Fact]
        public void PlayerStatistics_AreSplitIntoTheirLogs_AndScriptDebugMessagesShowOnlyInTheRestrictedView()
        {
            // Holds a header, an execution log and a debug log whose one entry starts with a UTC
            // timestamp.
            const string ScriptLog = "Script Summary Based on Execution Logs\n***\nExecution log: Clock (Timed, Ready)\n***\nDebug log:\n2024-01-02 03:04:05 UTC\t[Clock]\tticked";
            // mc is present but empty, which comes back as an empty array.
            var stats = new XElement("stats", new XElement("log", "first\nsecond"), new XElement("pop", "played"), new XElement("mc", string.Empty),
                new XElement("scriptlog", ScriptLog)).ToString();
            string[] log, pop, missing, scripts;
            string raw;

            Assert.True(PlayerCommon.TryParseRawXmlString(stats, false, out log, out pop, out missing, out scripts, out raw));
            Assert.Equal(new[] { "first", "second" }, log);
            Assert.Equal(new[] { "played" }, pop);
            Assert.Empty(missing);
            // raw always holds the whole script log text.
            Assert.Equal(ScriptLog, raw);
            // Without the restricted flag the script lines stop before the debug log.
            Assert.Equal(new[] { "Script Summary Based on Execution Logs", "***", "Execution log: Clock (Timed, Ready)" }, scripts);

            Assert.True(PlayerCommon.TryParseRawXmlString(stats, true, out log, out pop, out missing, out scripts, out raw));
            // With the flag the debug entry is kept and its UTC time is shown in the machine's
            // local time. The expected text is therefore built the same way instead of being
            // written out.
            var local = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Equal(local + "\t[Clock]\tticked", scripts[scripts.Length - 1]);

            // An older player sends plain lines; anything but stats is not read.
            Assert.True(PlayerCommon.TryParseRawXmlString("one\ntwo", false, out log, out pop, out missing, out scripts, out raw));
            Assert.Equal(new[] { "one", "two" }, log);
            Assert.False(PlayerCommon.TryParseRawXmlString("<other />", false, out log, out pop, out missing, out scripts, out raw));
        }
    }
}
