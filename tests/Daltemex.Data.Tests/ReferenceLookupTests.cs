using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Xunit;

namespace Daltemex.Data.Tests
{
    /// <summary>
    /// The reference lookups 059's find, relationship and clean-up dialogs run (through BackboneConnection) over a
    /// tree on the data-server stand-in: a playlist names one media file, a sheet cell names the other.
    /// </summary>
    public sealed class ReferenceLookupTests : IDisposable
    {
        private const string Intro = "||Data|Media|Intro.mp4";
        private const string Spare = "||Data|Media|Spare.mp4";
        private const string Unused = "||Data|Media|Unused.mp4";
        private const string Playlist = "||Data|Playlists|Lobby";
        private const string Sheet = "||Data|Sources|Local|Sheet 1";
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly BackboneConnection _Connection;
        private readonly List<TelvidorLocatorReferenceArgs> _Found = new List<TelvidorLocatorReferenceArgs>();

        public ReferenceLookupTests()
        {
            _Connection = _Fixture.Connect();
            _Fixture.On(() =>
            {
                var media = _Connection.EnsureFullPath("||Data|Media");
                foreach (var name in new[] { "Intro.mp4", "Spare.mp4", "Unused.mp4" })
                {
                    _Connection.AppendPublishItem(media, new BackboneDataItem(name, "file", BackboneDataType.UnknownFileDataType));
                }
                _Connection.AppendPublishItem(_Connection.EnsureFullPath("||Data|Playlists"), new BackboneDataItem("Lobby",
                    "<playlist><item src=\"" + Intro + "\" /><item src=\"" + Unused + "x\" /></playlist>", BackboneDataType.PlaylistDataType));
                var sheet = new BackboneDataSheet();
                // The test below reports this cell as C2, so the row comes first here and the
                // column second, both counted from 1.
                sheet.CreateCell(new CellLocation(2, 3), "Now showing " + Spare);
                _Connection.AppendPublishItem(_Connection.EnsureFullPath("||Data|Sources|Local"), new BackboneDataItem("Sheet 1", sheet, BackboneDataType.DataSheetDataType));
                _Connection.LocatorReferenceResolved += (s, e) => { lock (_Found) _Found.Add(e); };
            });
        }

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>
        /// Clears the collected hits, runs the request on the dispatcher thread, and polls until at
        /// least the expected number has arrived. It gives a copy, so events that come later do not
        /// change the list the test inspects.
        /// </summary>
        private List<TelvidorLocatorReferenceArgs> Run(Action request, int expected)
        {
            lock (_Found) _Found.Clear();
            _Fixture.On(request);
            DataServerFixture.WaitFor(() => { lock (_Found) return _Found.Count >= expected; });
            lock (_Found) return _Found.ToList();
        }

        [Fact]
        public void UsedBy_FindsTheItemsThatNameTheLocator_InTextAndInSheetCells()
        {
            // Hits come in the order the locators were asked for. No item names Unused, so its hit
            // has no referencing path and Exists is false.
            var found = Run(() => _Connection.RequestLocatorUsedByReferences(new[] { Intro, Spare, Unused }), 3);

            Assert.Equal(new[] { Intro, Spare, Unused }, found.Select(f => f.OriginalLocator));
            Assert.Equal(new[] { Playlist, Sheet, null }, found.Select(f => f.ReferenceItemFullPath));
            Assert.All(found, f => Assert.Equal(LocatorReferenceType.ReferencedByLocator, f.LocatorReferenceType));
            Assert.Equal(BackboneDataType.PlaylistDataType.Id, found[0].DataType);
            Assert.False(found[2].Exists);
        }

        [Fact]
        public void Using_ListsTheLocatorsAnItemNames_MissingTargetsAsNotExisting()
        {
            // Each locator the playlist names is listed in document order; the one with no item
            // behind it is reported with Exists false rather than left out.
            var found = Run(() => _Connection.RequestLocatorUsingReferences(Playlist), 2);

            Assert.Equal(new[] { Intro, Unused + "x" }, found.Select(f => f.ReferenceItemFullPath));
            Assert.Equal(new[] { true, false }, found.Select(f => f.Exists));
            Assert.All(found, f => Assert.Equal(LocatorReferenceType.UsedByLocator, f.LocatorReferenceType));
        }

        [Fact]
        public void Search_FindsItemsByNameBelowTheFolder()
        {
            var media = _Fixture.On(() => _Connection.ResolvePointer("||Data|Media"));
            // The name search ignores case: SPARE finds Spare.mp4.
            var found = Run(() => _Connection.RequestSearchForItemReferences(media.Guid, "SPARE"), 1);

            Assert.Equal(new[] { Spare }, found.Select(f => f.ReferenceItemFullPath));
        }

        [Fact]
        public void UsageDetail_GivesTheSheetCellsThatNameTheLocator()
        {
            // Detail is given only for sheet cells; for the playlist, which also names a locator,
            // the list is empty.
            var detail = _Fixture.On(() => _Connection.GetUsageDetailForItem(Sheet, Spare).Single());

            Assert.Equal("C2", detail.Cell);
            Assert.Equal("Sheet 1", detail.Name);
            Assert.Equal("Now showing " + Spare, detail.FullText);
            Assert.Empty(_Fixture.On(() => _Connection.GetUsageDetailForItem(Playlist, Intro)));
        }

        [Fact]
        public void CanDelete_FollowsTheAccessAttributes()
        {
            Assert.True(_Fixture.On(() => _Connection.CanDelete(_Connection.ResolvePointer(Spare))));
            // Narrowing the item's access to Write alone takes away deletion, and a path with no
            // item cannot be deleted either.
            _Fixture.On(() => _Connection[Spare].SetAccessAttributes(AccessAttributes.Write));

            Assert.False(_Fixture.On(() => _Connection.CanDelete(_Connection.ResolvePointer(Spare))));
            Assert.False(_Fixture.On(() => _Connection.CanDelete(_Connection.ResolvePointer("||Data|Media|None.mp4"))));
        }
    }
}
