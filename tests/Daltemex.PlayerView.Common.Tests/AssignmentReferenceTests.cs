/*
 * Publishes a layout and a schedule that refer to each other, then runs PreviewReferenceResolver
 * from the schedule. It checks the data-pipe references the resolver reports and their offset
 * flags. Finally it checks the offset and lookup-column helpers on sample references.
 */
using System;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Presentation.Common.Controls.Resources;
using Daltemex.Presentation.Common.Controls.VideoManager;
using Daltemex.Presentation.Zones.Resources;
using Xunit;

namespace Daltemex.PlayerView.Common.Tests
{
    /// <summary>
    /// What the local data viewer (SheetDataViewer) lists for a player: the data-pipe references of its assignment,
    /// found on the data-server stand-in through the items the assignment names, and the offsets they take.
    /// </summary>
    public sealed class AssignmentReferenceTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void TheReferencesOfTheAssignmentAndOfTheItemsItNames_AreFoundOnce_WithTheirOffsets()
        {
            var studio = _Fixture.Connect();
            PreviewReferenceFoundEventArgs found = null;
            _Fixture.On(() =>
            {
                // The layout holds references both as attributes and as element text, along with a
                // Local source, a media item and a back reference to the schedule.
                studio.AppendPublishItem(studio.EnsureFullPath("||Data|Layouts"), new BackboneDataItem("Lobby",
                    "<layout><zone source=\"||Data|Sources|DataPipe|Sheet 2!B^7\" /><zone source=\"||Data|Sources|Local|Sheet 1!A1^\" />"
                    + "<zone><source>||Data|Sources|DataPipe|Sheet 1!A1:C9&lt;Lookup!C:@Region&gt;</source></zone>"
                    + "<zone source=\"||Data|Media|Intro.mp4\" /><back>||Data|Schedules|Day</back></layout>", BackboneDataType.LayoutDataType));
                // The schedule names the layout and repeats the Sheet 2 reference, so the search
                // meets both a cycle and a duplicate.
                studio.AppendPublishItem(studio.EnsureFullPath("||Data|Schedules"), new BackboneDataItem("Day",
                    "<schedule><event item=\"||Data|Layouts|Lobby\" /><event cell=\"||Data|Sources|DataPipe|Sheet 2!B^7\" /></schedule>", BackboneDataType.ScheduleDataType));
                var resolver = new PreviewReferenceResolver(studio, "||Data|Schedules|Day");
                resolver.ResolutionComplete += (s, e) => found = e;
                // found is read right after this step, so the assertions rely on
                // ResolutionComplete having fired within it.
                resolver.StartSearch();
            });

            // Each reference is listed once, in the order first met, with the escaped angle
            // brackets read back as plain ones; the media item is not listed.
            Assert.Equal(new[] { "||Data|Sources|DataPipe|Sheet 2!B^7", "||Data|Sources|Local|Sheet 1!A1^", "||Data|Sources|DataPipe|Sheet 1!A1:C9<Lookup!C:@Region>" },
                found.DatapipeRefs);
            Assert.True(found.HasRowOffsets);
            Assert.True(found.HasColumnOffsets);
            Assert.False(found.HasSheetOffsets);

            // A caret after the column letters gives ColumnOffset, after the row number RowOffset,
            // and after both RowAndColumnOffset. No caret gives None.
            Assert.Equal(DynamicPointerOffsets.ColumnOffset, LayoutZoneHelper.GetDynamicOffsets("B^7"));
            Assert.Equal(DynamicPointerOffsets.RowOffset, LayoutZoneHelper.GetDynamicOffsets("^A1^"));
            Assert.Equal(DynamicPointerOffsets.RowAndColumnOffset, LayoutZoneHelper.GetDynamicOffsets("B^7^"));
            Assert.Equal(DynamicPointerOffsets.None, LayoutZoneHelper.GetDynamicOffsets("B7"));
            // The lookup names column C, which gives 3; a reference without a lookup gives 1.
            Assert.Equal(3, LookupHelpers.GetLookupColumn(found.DatapipeRefs[2]));
            Assert.Equal(1, LookupHelpers.GetLookupColumn("||Data|Sources|DataPipe|Sheet 1!A1:C9"));
        }
    }
}
