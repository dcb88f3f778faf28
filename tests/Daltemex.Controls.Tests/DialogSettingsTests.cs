using System;
using System.IO;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Xunit;

namespace Daltemex.Controls.Tests
{
    /// <summary>
    /// What 059's reference dialogs keep in the local server: their sizes, per dialog, for the next start. (Their
    /// models build their rows through WPF converters, which Mono lacks; the reference lookups they run on are
    /// tested in Daltemex.Data.Tests.)
    /// </summary>
    public sealed class DialogSettingsTests : IDisposable
    {
        private readonly string _Cache = Path.Combine(Path.GetTempPath(), "dialogsettings-" + Guid.NewGuid().ToString("N"));

        public DialogSettingsTests()
        {
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", _Cache);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", null);
            try { Directory.Delete(_Cache, true); } catch (IOException) { }
        }

        [Fact]
        public void DialogSizes_AreKeptPerDialog_ForTheNextStart()
        {
            var server = new LocalBackboneServer();
            var sizes = new BachelorModeService(server, "RelationShipDialog");
            Assert.Equal(400, sizes.GetValue("Width", 400));
            sizes.SetValue("Width", 640);
            sizes.SetValue("Width", 720);
            Assert.Equal(400, new BachelorModeService(server, "FileCleanupDialog").GetValue("Width", 400));

            Assert.Equal(720, new BachelorModeService(new LocalBackboneServer(), "RelationShipDialog").GetValue("Width", 400));
        }

        [Fact]
        public void WithoutALocalServer_DefaultsAreGivenAndNothingIsKept()
        {
            var sizes = new BachelorModeService(null, "RelationShipDialog");
            sizes.SetValue("Width", 720);
            Assert.Equal(400, sizes.GetValue("Width", 400));
        }
    }

    /// <summary>059's reading of the cells of a pasted lookup range (DialogHelpers).</summary>
    public class LookupCellTests
    {
        [Fact]
        public void TheRowOfACell_IsItsNumber_OrOneWhenItHasNone()
        {
            Assert.Equal(12, DialogHelpers.GetRowValue("AB12"));
            Assert.Equal(1, DialogHelpers.GetRowValue("AB"));
        }
    }

    /// <summary>059's offset and lookup expander: its two modes kept as opposites for the view.</summary>
    public class DataPipeOffsetExpanderTests
    {
        [Fact]
        public void CheckingAnOffsetBoxInLookupMode_TellsTheViewBothModesChanged()
        {
            var model = new DataPipeOffsetExpanderViewModel();
            model.LookupMode = true;
            var changed = new System.Collections.Generic.List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            model.ColumnOffsetIsChecked = true;
            Assert.Equal(false, model.LookupMode);
            Assert.Contains("OffsetMode", changed);
            Assert.Contains("LookupMode", changed);

            changed.Clear();
            model.LookupMode = true;
            Assert.Equal(false, model.OffsetMode);
            Assert.Contains("OffsetMode", changed);
        }
    }
}
