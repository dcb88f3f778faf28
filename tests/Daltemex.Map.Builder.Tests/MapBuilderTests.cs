/*
 * Covers the map builder's pieces: ordering points and cross-area links by PID, the validation
 * rules for point IDs and coordinates, point alignment, and the thumb-state converter. It also
 * covers saving maps and their images to a data server through DataHelper and reading them back.
 * Each data-server test makes its own DataServerFixture, runs server calls through fixture.On, and
 * waits up to 20 seconds on a ManualResetEvent for events the server raises. WpfTypes.Register
 * runs in the constructor before every test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.MapBuilder.Properties;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Wayfinding.Data;
using Xunit;

namespace Daltemex.MapBuilder.Tests
{
    public class MapBuilderTests
    {
        public MapBuilderTests()
        {
            WpfTypes.Register();
        }

        /// <summary>
        /// Makes a Route point at the given coordinates. A null pid leaves PID as the MapPoint
        /// constructor set it.
        /// </summary>
        private static MapPoint RoutePoint(string pid, double x = 0, double y = 0)
        {
            var point = new MapPoint(new Point(x, y), MapPointType.Route);
            if (pid != null)
                point.PID = pid;
            return point;
        }

        [Fact]
        public void PointsSortByTheirPIDsInNaturalOrderEitherWay()
        {
            var p2 = RoutePoint("P2");
            var p10 = RoutePoint("p10");
            var list = new List<MapPoint> { p10, null, p2 };

            // PIDs sort naturally and ignore case. P2 comes before p10 although "1" comes before
            // "2" as text, and a null point sorts first.
            list.Sort(new MapPointIDComparer());
            Assert.Equal(new[] { null, "P2", "p10" }, list.Select(p => p == null ? null : p.PID));

            var items = new System.Collections.ArrayList { p2, null, p10 };
            // Descending reverses the whole order, the null included. The comparer also sorts a
            // non-generic ArrayList.
            items.Sort(new MapPointIDComparer(ListSortDirection.Descending));
            Assert.Equal(new object[] { p10, p2, null }, items.ToArray());

            // The cross-area links sort by their start or their end point.
            var a = new MapAreaMapLink { Link = new MapLink { StartPoint = p10, EndPoint = RoutePoint("P1") } };
            var b = new MapAreaMapLink { Link = new MapLink { StartPoint = p2, EndPoint = RoutePoint("P3") } };
            var links = new System.Collections.ArrayList { a, b };
            // With true, links sort by start point: P2 before p10 puts b first. With false they
            // sort by end point: P1 before P3 gives a then b. Descending by end point gives b then
            // a.
            links.Sort(new MapPointIdCrossAreaComparer(ListSortDirection.Ascending, true));
            Assert.Equal(new object[] { b, a }, links.ToArray());
            links.Sort(new MapPointIdCrossAreaComparer(ListSortDirection.Ascending, false));
            Assert.Equal(new object[] { a, b }, links.ToArray());
            links.Sort(new MapPointIdCrossAreaComparer(ListSortDirection.Descending, false));
            Assert.Equal(new object[] { b, a }, links.ToArray());
        }

        [Fact]
        public void APointIdMustBeGivenAndBeNoOtherPointsId()
        {
            var rule = new UniqueStringValidationRule { ExistingNames = new[] { "P1", "Lobby" } };

            // An empty string and a non-string value both give InvalidPointID. The duplicate check
            // ignores case, so "lobby" clashes with "Lobby". A rule without ExistingNames accepts
            // "P1".
            Assert.Equal(Tuple.Create(false, (object)Resources.InvalidPointID), WpfTypes.Validate(rule, ""));
            Assert.Equal(Tuple.Create(false, (object)Resources.InvalidPointID), WpfTypes.Validate(rule, 12));
            Assert.Equal(Tuple.Create(false, (object)Resources.InvalidPIDDuplicate), WpfTypes.Validate(rule, "lobby"));
            Assert.True(WpfTypes.Validate(rule, "P2").Item1);
            Assert.True(WpfTypes.Validate(new UniqueStringValidationRule(), "P1").Item1);
        }

        [Fact]
        public void CoordinatesMustLieWithinTheArea()
        {
            var rule = new PointCoordValidation { BoundingSize = new Size(800, 600) };

            // Coordinates are "x,y" text. Both edges of the 800 by 600 area count as inside, and
            // the message for x = 801 includes 800.
            Assert.True(WpfTypes.Validate(rule, "0,0").Item1);
            Assert.True(WpfTypes.Validate(rule, "800,600").Item1);
            var outside = WpfTypes.Validate(rule, "801,10");
            Assert.False(outside.Item1);
            Assert.Contains("800", (string)outside.Item2);
            // A negative value, non-numeric text and an empty string are each rejected.
            Assert.False(WpfTypes.Validate(rule, "10,-1").Item1);
            Assert.False(WpfTypes.Validate(rule, "ten,eleven").Item1);
            Assert.False(WpfTypes.Validate(rule, "").Item1);
        }

        [Fact]
        public void SelectedPointsAlignOntoTheLineThroughTheEndsOrOntoTheirEdgesAndCenters()
        {
            // AlignToLine projects each point onto the line through the two ends. On y = x, (2,0)
            // lands on (1,1) and (0,4) lands on ((0+4)/2, (0+4)/2) = (2,2).
            var diagonal = AlignPointList.AlignToLine(new Point(0, 0), new Point(2, 2), new List<Point> { new Point(2, 0), new Point(0, 4) });
            Assert.Equal(new[] { new Point(1, 1), new Point(2, 2) }, diagonal);
            // For vertical or horizontal lines the projection takes the line's x or y and keeps
            // the other coordinate.
            Assert.Equal(new[] { new Point(5, 3) }, AlignPointList.AlignToLine(new Point(5, 0), new Point(5, 9), new List<Point> { new Point(1, 3) }));
            Assert.Equal(new[] { new Point(1, 7) }, AlignPointList.AlignToLine(new Point(0, 7), new Point(9, 7), new List<Point> { new Point(1, 3) }));
            // Equal end points define no line, and the result is empty.
            Assert.Empty(AlignPointList.AlignToLine(new Point(1, 1), new Point(1, 1), new List<Point> { new Point(1, 3) }));

            var points = new List<Point> { new Point(4, 2), new Point(10, 10), new Point(2, 6) };
            // Left and right are the minimum and maximum x. The center is the midpoint of those
            // extremes: for x values 4, 10 and 2 it is (2 + 10) / 2 = 6, not the mean 5.33. The
            // vertical values use y the same way.
            Assert.Equal(new[] { 2d, 6d, 10d }, new[] { AlignPointList.GetLeftX(points), AlignPointList.GetCenterHoriz(points), AlignPointList.GetRightX(points) });
            Assert.Equal(new[] { 2d, 6d, 10d }, new[] { AlignPointList.GetTopY(points), AlignPointList.GetCenterVert(points), AlignPointList.GetBottomY(points) });
            // An empty list has no extremes, and its center is NaN.
            Assert.True(double.IsNaN(AlignPointList.GetCenterVert(new List<Point>())));
        }

        [Fact]
        public void APointsThumbShowsItsLinksKindStatusAndLockUnderTheMouse()
        {
            var container = new MapContainer();
            var area = new MapArea { MapAreaIndex = 0 };
            container.AddMapArea(area);
            var route = RoutePoint(null);
            var destination = new MapPoint(new Point(5, 5), MapPointType.Destination);
            var lonely = new MapPoint(new Point(9, 9), MapPointType.Destination);
            // Only route and destination are linked, so lonely has no link.
            foreach (var point in new[] { route, destination, lonely })
                container.AddPoint(point, area, null);
            container.AddMapLink(route, destination, RouteDirection.Both, null);

            var converter = new MapThumbStateConverter();
            // Only the first and sixth values are filled, mouse-over and the point; the converter
            // reads nothing else here.
            Func<bool, MapPoint, object> state = (mouseOver, point) => converter.Convert(new object[] { mouseOver, null, null, null, null, point }, null, null, null);

            // The colour follows kind and status: a Route point is blue, a Destination green and
            // an Inactive point red. Linked or Unlinked follows whether the point has a link.
            Assert.Equal(MapThumbVisualStates.BlueLinked, state(false, route));
            Assert.Equal(MapThumbVisualStates.GreenLinked, state(false, destination));
            Assert.Equal(MapThumbVisualStates.GreenUnlinked, state(false, lonely));
            route.IsLocked = true;
            // The lock shows only under the mouse: the locked route is BlueLinked without the
            // mouse over it and BlueLinkedLocked with it.
            Assert.Equal(MapThumbVisualStates.BlueLinked, state(false, route));
            Assert.Equal(MapThumbVisualStates.BlueLinkedLocked, state(true, route));
            route.Status = RouteStatus.Inactive;
            Assert.Equal(MapThumbVisualStates.RedLinkedLocked, state(true, route));
            lonely.Status = RouteStatus.Inactive;
            Assert.Equal(MapThumbVisualStates.RedUnlinked, state(true, lonely));
            // A null point gives GreenLinked.
            Assert.Equal(MapThumbVisualStates.GreenLinked, state(true, null));
        }

        [Fact]
        public void AMapSavedOnTheDataServerOpensAgainWithItsAreasPointsAndLinks()
        {
            using (var fixture = new DataServerFixture())
            {
                // writer creates the folder, the image item and the saved map. A second
                // connection, reader, opens the map later.
                var writer = fixture.Connect();
                var folder = fixture.On(() => writer.EnsureFullPath("||Data|Maps|Draft"));
                var image = fixture.On(() =>
                {
                    // The image is published into a Files folder inside the Draft folder that also
                    // receives the map.
                    var files = writer.AppendPublishFolder(folder, "Files");
                    var item = new BackboneDataItem("floor.png", "file:///floor.png", BackboneDataType.UnknownFileDataType);
                    writer.AppendPublishItem(files, item);
                    return item;
                });

                var map = new MapContainer();
                MapArea ground, first;
                // The ground area's image refers to that item by its pointer. The second area has
                // none, and it reads back with a null ImageSource.
                map.AddMapArea(new ValueReference(writer, image.Pointer), out ground);
                map.AddMapArea((IDataReference)null, out first);
                ground.Width = 800;
                var entrance = new MapPoint(new Point(10.5, 20), MapPointType.Destination) { Name = "Entrance", Tags = "door main", ShowInDirectory = true };
                var hall = new MapPoint(new Point(300, 40), MapPointType.Route);
                var lift = new MapPoint(new Point(50, 50), MapPointType.Route) { IsLocked = true };
                map.AddPoint(entrance, ground, null);
                map.AddPoint(hall, ground, null);
                map.AddPoint(lift, first, null);
                map.AddMapLink(entrance, hall, RouteDirection.StartEnd, null);
                // The hall-to-lift link joins two areas and comes back as the single cross-area
                // link, with P3 marked IsCrossLinked.
                map.AddMapLink(new MapLink { StartPoint = hall, EndPoint = lift, DirectCost = 0, Status = RouteStatus.Open });
                var file = WayfindingMapFile.CreateNew(map);
                file.ModifiedBy = "tester";

                BackboneDataItem saved = null;
                Assert.True(fixture.On(() => DataHelper.SaveMapDefinitionToDataServer(folder, "Lobby", file.Save(), writer, out saved)));
                // After the save the points carry P1, P2 and P3 in the order they were added.
                Assert.Equal(new[] { "P1", "P2", "P3" }, new[] { entrance.PID, hall.PID, lift.PID });

                var reader = fixture.Connect();
                var latest = new ManualResetEvent(false);
                BackboneDataItem opened = null;
                fixture.On(() =>
                {
                    // IsLatestQueryCompleted hands the item back in UserState. The handler is
                    // attached before IsLatest is called, so the result cannot arrive unseen.
                    reader.IsLatestQueryCompleted += (s, e) => { opened = e.UserState as BackboneDataItem; latest.Set(); };
                    var pointer = reader.ResolvePointer("||Data|Maps|Draft|Lobby", false, true);
                    reader.IsLatest(reader[pointer], reader[pointer]);
                });
                Assert.True(latest.WaitOne(TimeSpan.FromSeconds(20)));
                Assert.Equal(BackboneDataType.MapDataType, opened.DataType);
                // The saved item is typed as a map and has the extension mmap.
                Assert.Equal("mmap", opened.SystemMetadata["Extension"].Value.ToString());

                var services = new ServiceContainer();
                // Load resolves area image references through the IDataSourceProvider registered
                // here, which wraps reader. That is why the area image's DataSource is reader and
                // not writer.
                services.AddService(typeof(IDataSourceProvider), new DataSourceProvider(reader));
                var loaded = WayfindingMapFile.Load(opened.Value.ToString(), services);
                // Build is given an empty container to fill, and the result is read back through
                // RouteMapContainer.
                loaded.RouteMapContainer = new MapContainer();
                loaded.Build();
                var again = loaded.RouteMapContainer;

                Assert.Equal("tester", loaded.ModifiedBy);
                // Areas that were never named read back as "Map Area" followed by their index.
                Assert.Equal(new[] { "Map Area 0", "Map Area 1" }, again.AreaList.Select(a => a.Name));
                Assert.Equal(800d, again.AreaList[0].Width);
                Assert.Same(reader, again.AreaList[0].ImageSource.DataSource);
                Assert.Equal("||Data|Maps|Draft|Files|floor.png", again.AreaList[0].ImageSource.Pointer.FullPath);
                Assert.Null(again.AreaList[1].ImageSource);
                var points = again.GetAllPoints().ToDictionary(p => p.PID);
                Assert.Equal(new Point(10.5, 20), points["P1"].Coordinates);
                Assert.Equal(new object[] { entrance.Id, "Entrance", "door main", true, MapPointType.Destination }, new object[] { points["P1"].Id, points["P1"].Name, points["P1"].Tags, points["P1"].ShowInDirectory, points["P1"].Type });
                // Entrance and hall kept area 0 and lift kept area 1 through the round trip.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { points["P1"].MapAreaIndex, points["P2"].MapAreaIndex, points["P3"].MapAreaIndex });
                Assert.True(points["P3"].IsLocked);
                Assert.Equal(RouteDirection.StartEnd, again.GetMapLinks(points["P1"], points["P2"]).Single().Direction);
                var crossLink = again.GetCrossMapAreaLinks().Single();
                Assert.Equal(new object[] { points["P2"], points["P3"], 0d, RouteStatus.Open }, new object[] { crossLink.StartPoint, crossLink.EndPoint, crossLink.DirectCost, crossLink.Status });
                Assert.True(points["P3"].IsCrossLinked);

                // Saved again, the map replaces the item's value; a folder of the map's name is not overwritten.
                hall.Name = "Hall";
                BackboneDataItem resaved = null;
                Assert.True(fixture.On(() => DataHelper.SaveMapDefinitionToDataServer(folder, "Lobby", file.Save(), writer, out resaved)));
                // Assert.Same shows the second save returns the very item object of the first
                // rather than a new one.
                Assert.Same(saved, resaved);
                Assert.Contains("Hall", (string)resaved.Value);
                Assert.Single(fixture.On(() => folder.Items.Where(i => i.Name == "Lobby").ToArray()));
            }
        }

        [Fact]
        public void AnAreaImageLocatorThatNamesNoDataItemReportsTheFailure()
        {
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                var failures = new List<EventArgs>();
                fixture.On(() =>
                {
                    connection.EnsureFullPath("||Data|Maps");
                    var provider = new DataItemFileProvider();
                    provider.DataSourceResolvedFailed += (s, e) => failures.Add(e);
                    // The provider is handed a folder rather than an item. The failure is raised
                    // by the time On returns, since failures is checked without waiting.
                    provider.SetDataReference(new ValueReference(connection, connection.ResolvePointer("||Data|Maps")));
                });

                var failure = Assert.IsType<MapImageArgs>(Assert.Single(failures));
                Assert.False(failure.Resolved);
            }
        }

        [Fact]
        public void AMapIsSavedOnlyIntoAFolderOfTheConnectedServerWithTheRightsToWriteAndGoThrough()
        {
            BackboneDataItem none;
            // The argument checks come before any server work: a null folder throws
            // ArgumentNullException and an empty map name throws ArgumentException, both with no
            // connection given.
            Assert.Throws<ArgumentNullException>(() => DataHelper.SaveMapDefinitionToDataServer(null, "Lobby", "<WayfindingMap />", null, out none));
            Assert.Throws<ArgumentException>(() => DataHelper.SaveMapDefinitionToDataServer(new BackboneDataFolder("Maps"), "", "<WayfindingMap />", null, out none));
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                var folder = fixture.On(() => connection.EnsureFullPath("||Data|Maps"));
                // A folder fresh from EnsureFullPath cannot be updated until ApplyAllPermissions
                // is applied. Setting AccessAttributes to Write alone makes the check fail again.
                Assert.False(fixture.On(() => DataHelper.CanUpdateFolder(connection, folder)));
                fixture.On(() => Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(folder));
                Assert.True(fixture.On(() => DataHelper.CanUpdateFolder(connection, folder)));
                fixture.On(() => folder.SystemMetadata["AccessAttributes"].Value = Daltemex.Common.AccessAttributes.Write);
                Assert.False(fixture.On(() => DataHelper.CanUpdateFolder(connection, folder)));

                // A folder made with new rather than obtained from the connection fails even with
                // all permissions applied.
                var elsewhere = new BackboneDataFolder("Maps");
                Daltemex.Controls.BackboneDataPermissions.ApplyAllPermissions(elsewhere);
                Assert.False(fixture.On(() => DataHelper.CanUpdateFolder(connection, elsewhere)));
            }
        }

        [Fact]
        public void TheMapsImagesGoIntoTheFilesFolderOfItsDraftOrReleaseFolder()
        {
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                var files = fixture.On(() =>
                {
                    connection.EnsureFullPath("||Data|Maps|Release|Station");
                    return connection.EnsureFullPath("||Data|Maps|Release|Files");
                });
                // From a map's path the Files folder is found beside it: Release|Station gives
                // Release|Files.
                Assert.Same(files, fixture.On(() => DataHelper.GetFilesFolder("||Data|Maps|Release|Station", connection)));
                Assert.Equal("||Data|Maps|Release|Files", fixture.On(() => DataHelper.GetFilesFolderPath("||Data|Maps|Release|Station", connection)));
                // A path under "draft" in lower case gives ||Data|Files. A path with no map folder
                // below Maps gives null from both methods.
                Assert.Equal("||Data|Files", fixture.On(() => DataHelper.GetFilesFolderPath("||Data|draft|Lobby", connection)));
                Assert.Null(fixture.On(() => DataHelper.GetFilesFolder("||Data|Maps", connection)));
                Assert.Null(fixture.On(() => DataHelper.GetFilesFolderPath("||Data|Maps", connection)));

                var imagePath = Path.Combine(fixture.Folder, "floor plan.png");
                File.WriteAllBytes(imagePath, new byte[] { 137, 80, 78, 71 });
                // GetDataReference wraps an existing local file in a reference whose source is
                // FileSystemDataSource.Local. For a file that does not exist it returns null.
                var local = DataHelper.GetDataReference(imagePath, connection);
                var onServer = new ValueReference(connection, connection.ResolvePointer("||Data|Maps|Release|Files"));
                Assert.Same(FileSystemDataSource.Local, local.DataSource);
                Assert.Null(DataHelper.GetDataReference(Path.Combine(fixture.Folder, "missing.png"), connection));

                PublishProgress progress = null;
                var completed = new ManualResetEvent(false);
                Assert.True(fixture.On(() =>
                {
                    // The list mixes the local file, a null and a reference already on the server.
                    // The call returns true with a PublishProgress, and its Complete event is
                    // awaited outside On.
                    var done = DataHelper.SaveImageFilesToDataServer(new List<IDataReference> { local, null, onServer }, files, connection, true, out progress);
                    progress.Complete += (s, e) => completed.Set();
                    return done;
                }));
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(20)));

                var item = fixture.On(() => files.FindItem("floor plan.png"));
                Assert.Equal("png", item.SystemMetadata["Extension"].Value.ToString());
                Assert.False(item.IsUnpublished);
                // The item's value is the local file's URI. The local reference is repointed in
                // place to the connection and the new item's path, while the reference already on
                // the server is left as it was.
                Assert.Equal(new Uri(imagePath), new Uri(item.Value.ToString()));
                Assert.Same(connection, local.DataSource);
                Assert.Equal("||Data|Maps|Release|Files|floor plan.png", local.Pointer.FullPath);
                Assert.Equal("||Data|Maps|Release|Files", onServer.Pointer.FullPath);

                // Nothing left to publish: no progress.
                Assert.True(fixture.On(() => DataHelper.SaveImageFilesToDataServer(new List<IDataReference> { local }, files, connection, true, out progress)));
                Assert.Null(progress);
            }
        }
    }
}
