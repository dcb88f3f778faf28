/*
 * Follows a message from a contributor's edit through approval. A file, uploaded or picked from
 * the library for a content zone, or a cell value typed into a text zone, waits in the pending
 * list until an editor or administrator approves or rejects it. Approval copies the file into the
 * zone's destination folder, or sends the value to the data pipe, where the test reads the cell
 * back. Rejection deletes the item and leaves a notification for its author. The last test checks
 * that group permissions control both viewing and editing, and that an editor's own edit goes live
 * with nothing pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Controllers;
using Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Models;
using Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers;
using Daltemex.QuickLink.WebSite.Areas.EditMessages.Models;
using Daltemex.QuickLink.WebSite.Controllers;
using Unity;
using Xunit;

/// <summary>
/// Messages edited by a contributor (carl) in zones that require approval, approved or rejected by an editor
/// (edna) or an administrator.
/// </summary>
public class EditAndApproveTests
{
    [Fact]
    public void AnUploadedFileWaitsForApprovalAndGoesLiveWhenApproved()
    {
        using (var site = new WebSite())
        {
            var zone = ContentZone(site);
            // The key names the temporary upload file that the content comes from. The file is
            // written before Add, and after approval it is expected to be gone.
            var key = Guid.NewGuid();
            var upload = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Upload", "temp", key + ".tmp");
            Directory.CreateDirectory(Path.GetDirectoryName(upload));
            File.WriteAllText(upload, "poster");
            // Only the file-name part of the client path is kept, as the waiting item's FileName
            // "poster.png" shows.
            var add = site.Controller<ContentController>("carl").Add(new ContentModel { ZoneId = zone.Id, FileUploadName = @"C:\Users\carl\poster.png", UploadKey = key, Description = "Poster" });
            Assert.Equal("OK", WebSite.Json(add)["Result"]);

            var waiting = (List<PendingApprovalModel>)((ViewResult)site.Controller<MessagesController>("edna").Search()).Model;
            var item = waiting.Single().ContentItem;
            Assert.Equal("poster.png", item.FileName);
            // Before approval, nothing has been copied into the zone's destination folder.
            Assert.False(File.Exists(Path.Combine(zone.ZoneTypeDetail.DestinationFolder, "poster.png")));

            Assert.Equal("OK", WebSite.Json(site.Controller<MessagesController>("edna").ApproveFile(item.Id, zone.LayoutId, zone.Id))["Result"]);
            Assert.Equal("poster", File.ReadAllText(Path.Combine(zone.ZoneTypeDetail.DestinationFolder, "poster.png")));
            // After approval the item is kept but has no pending approval, and the temporary
            // upload file is removed.
            Assert.Null(site.Container.Resolve<IContentManager>().GetContentItemById(item.Id).PendingApproval);
            Assert.False(File.Exists(upload));
        }
    }

    [Fact]
    public void ARejectedFileIsDroppedAndItsAuthorSeesTheReasonUntilDismissed()
    {
        using (var site = new WebSite())
        {
            var zone = ContentZone(site, "menu.png");
            var add = site.Controller<ContentController>("carl").AddFromLibrary(new ContentModel { ZoneId = zone.Id, LibraryFileName = "menu.png", MetadataCollection = new MetadataField[0] });
            Assert.Equal("OK", WebSite.Json(add)["Result"]);
            // The search for "menu" finds the one item added from the library.
            var item = site.Container.Resolve<IContentManager>().Search(zone.Id, "menu", 0, 10, out long total).Single();

            Assert.Equal("OK", WebSite.Json(site.Controller<MessagesController>("admin").RejectFile(item.Id, zone.LayoutId, zone.Id, "Wrong menu"))["Result"]);
            // A rejected item is removed entirely rather than kept with a rejected state.
            Assert.Null(site.Container.Resolve<IContentManager>().GetContentItemById(item.Id));

            var home = site.Controller<HomePageItemsController>("carl");
            var rejected = (IEnumerable<PendingApprovalNotification>)((PartialViewResult)home.RejectedEdit()).Model;
            Assert.Equal("Wrong menu", rejected.Single().Comment);
            // Dismissing answers Status OK, and after it the author's list of rejections is empty.
            Assert.Equal("OK", WebSite.Json(home.ClearRejectedEdit())["Status"]);
            Assert.Empty((IEnumerable<PendingApprovalNotification>)((PartialViewResult)home.RejectedEdit()).Model);
        }
    }

    [Fact]
    public void ACellValueWaitsForApprovalAndIsSentToTheDataPipeWhenApproved()
    {
        using (var site = new WebSite())
        {
            // The pipe is opened and its connection awaited first, because the later checks read
            // the value back from the pipe.
            site.Container.Resolve<IDataPipeService>().Open();
            Assert.True(SpinWait.SpinUntil(() => site.Container.Resolve<IDataPipeClient>().IsDataPipeConnected, 5000));
            var zone = TextZone(site);
            // The Headline cell sits at sheet 1, row 1, column 1, which is the position read back
            // with GetCell(1, 1, 1).
            var headline = zone.ZoneTypeDetail.DataPipeMappingCollection.First(m => m.Name == "Headline");
            var text = "Welcome " + Guid.NewGuid().ToString("N");

            var cell = WebSite.Json(site.Controller<TextController>("carl").Cell(headline.Id, text, zone.Id));
            // Zones from TextZone require approval, so the contributor's value is held back. The
            // search shows it as PendingValue while the pipe still holds something else.
            Assert.Equal(true, cell["needApproval"]);
            var search = (MessageCollection<TextModel>)((PartialViewResult)site.Controller<TextController>("carl").Search(zone.Id, null)).Model;
            Assert.Equal(text, search.Records.Single(r => r.Id == headline.Id).PendingValue);
            Assert.NotEqual(text, WebSite.DataPipe.GetCell(1, 1, 1));

            var waiting = (List<PendingApprovalModel>)((ViewResult)site.Controller<MessagesController>("edna").Search()).Model;
            var pending = waiting.Single();
            Assert.Equal(text, pending.PendingTextCollection.Single().PendingValue);
            Assert.Equal("OK", WebSite.Json(site.Controller<MessagesController>("edna").ApproveCellSet(pending.PendingApproval.Id, zone.LayoutId, zone.Id))["Result"]);
            // The value may reach the pipe only after ApproveCellSet returns, so the test polls
            // for up to five seconds.
            Assert.True(SpinWait.SpinUntil(() => WebSite.DataPipe.GetCell(1, 1, 1) == text, 5000));
        }
    }

    [Fact]
    public void UsersChangeOnlyTheZonesOfTheirGroupsAndEditorsChangesGoLiveAtOnce()
    {
        using (var site = new WebSite())
        {
            site.Container.Resolve<IDataPipeService>().Open();
            // With contributors false, the contributor account has no rights on this zone.
            var zone = TextZone(site, contributors: false);
            var headline = zone.ZoneTypeDetail.DataPipeMappingCollection.First();

            // This reply uses a lowercase "result" key, unlike most other JSON replies here.
            Assert.Equal("ERROR", WebSite.Json(site.Controller<TextController>("carl").Cell(headline.Id, "x", zone.Id))["result"]);
            Assert.Equal(0, ((Daltemex.QuickLink.WebSite.Models.ZoneCollection)((PartialViewResult)site.Controller<ZonesController>("carl").Search(zone.LayoutId, null)).Model).TotalRecordCount);
            // The contributor sees no zones in the layout and gets 401 from the zone's text page.
            Assert.Equal(401, ((HttpStatusCodeResult)site.Controller<TextController>("carl").Search(zone.Id, null)).StatusCode);

            var text = "Live " + Guid.NewGuid().ToString("N");
            // An editor's value needs no approval even though the zone requires it, and nothing is
            // left pending afterwards.
            Assert.Equal(false, WebSite.Json(site.Controller<TextController>("edna").Cell(headline.Id, text, zone.Id))["needApproval"]);
            Assert.True(SpinWait.SpinUntil(() => WebSite.DataPipe.GetCell(1, 1, 1) == text, 5000));
            Assert.Empty(site.Container.Resolve<IPendingApprovalManager>().GetPendingApprovals(site.SignIn("admin").Context()));
        }
    }

    /// <summary>A content zone of the lobby requiring approval by all editors, for the contributors, its library holding the files named.</summary>
    private static Zone ContentZone(WebSite site, params string[] libraryFiles)
    {
        var layout = DefineMessagesTests.AddLayout(site);
        var folders = site.Data.ContentFolders(libraryFiles);
        // The zone is built directly on the zone manager rather than through the controller, with
        // view and add rights for the contributor group.
        var zone = new Zone { LayoutId = layout.Id, Name = "Posters", ZoneType = ZoneType.Content, RequiresApproval = true, AllEditorsApprove = true };
        zone.AddGroupPermission(new GroupPermission { Asset = PermissionedAsset.ContentZone, GroupId = WebSite.Contributors, Permission = GroupPermissionType.View });
        zone.AddZonePermission(new ZonePermission { UserGroupId = WebSite.Contributors, Permission = ZonePermissionType.Add });
        site.Container.Resolve<IZoneManager>().CreateZone(site.SignIn("admin").Context(), zone, folders);
        // The zone is read back by Id so the returned object carries stored details, such as the
        // destination folder the tests check.
        return site.Container.Resolve<IZoneManager>().GetZoneById(zone.Id);
    }

    private static Zone TextZone(WebSite site, bool contributors = true)
    {
        var layout = DefineMessagesTests.AddLayout(site);
        var serial = DefineMessagesTests.TextZone(layout.Id, "1!A1:B2");
        // When contributors is false, the posted group 3 is replaced with 99, so the contributor
        // group gets no permission on the zone.
        site.Controller<Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers.ZoneController>("admin").Add(contributors ? serial : serial.Replace("\"GroupId\":3", "\"GroupId\":99"));
        // A null name with a page size of 1 returns the first zone of the new layout, which is its
        // only zone.
        return site.Container.Resolve<IZoneManager>().GetZoneById(site.Container.Resolve<IZoneManager>().SearchZoneByName(site.SignIn("admin").Context(), layout.Id, null, 0, 1, out long total).Single().Id);
    }
}
