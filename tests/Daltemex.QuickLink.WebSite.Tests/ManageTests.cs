/*
 * Covers the administrator's pages through their controllers. These are the dashboard and recent
 * visits, group and member management and their guards, user preferences, the audit log's search,
 * download and purge, the RSS news feed and data pipe options, and the role check on administrator
 * pages. Each test builds a fresh WebSite fixture and signs in as the account it needs. JSON
 * answers are read through WebSite.Json, and views through their models. The news test serves RSS
 * from a local HttpListener, and the role test calls CustomAuthoriseAttribute directly with a
 * mocked action descriptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Mvc;
using System.Web.Routing;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Areas.Auditing.Controllers;
using Daltemex.QuickLink.WebSite.Areas.Auditing.Models;
using Daltemex.QuickLink.WebSite.Areas.ManageUsers.Controllers;
using Daltemex.QuickLink.WebSite.Areas.ManageUsers.Models;
using Daltemex.QuickLink.WebSite.Areas.Options.Controllers;
using Daltemex.QuickLink.WebSite.Areas.Options.Models;
using Daltemex.QuickLink.WebSite.Areas.Preferences.Controllers;
using Daltemex.QuickLink.WebSite.Controllers;
using Moq;
using Xunit;

/// <summary>
/// The dashboard, groups, preferences, options, the audit log and the pages' levels.
/// </summary>
public class ManageTests
{
    [Fact]
    public void TheDashboardShowsTheLevelTheDataPipeAndTheVisitedPages()
    {
        using (var site = new WebSite())
        {
            // Visiting the groups page at this URL is what puts it into the recent items read
            // below.
            site.Controller<GroupsController>("admin", url: "http://127.0.0.1/ManageUsers/Groups").Index(null);
            var home = site.Controller<HomeController>("admin");
            var view = (ViewResult)home.Index();

            // The dashboard's ViewBag names the signed-in user's level and carries the data pipe
            // connection.
            Assert.Equal("Administrator", view.ViewBag.PartialRoleName);
            Assert.NotNull(view.ViewBag.DataPipeConnection);
            var visits = (IEnumerable<PageVisit>)((PartialViewResult)site.Controller<HomePageItemsController>("admin").RecentItem()).Model;
            Assert.Equal("/ManageUsers/Groups", visits.Single().Url);
        }
    }

    [Fact]
    public void AGroupGetsDirectoryMembersAndIsDeleted()
    {
        using (var site = new WebSite())
        {
            var groups = site.Controller<GroupsController>("admin");
            Assert.Equal("OK", WebSite.Json(groups.AddGroup(new Group { Name = "Lobby editors", PermissionLevelId = 2 }))["Status"]);
            var group = ((GroupCollection)((PartialViewResult)groups.Search("Lobby")).Model).Records.Single();

            // The directory search by name finds one user, whose UniqueIdentifier is what
            // AddMembers takes.
            var found = (List<IUser>)((PartialViewResult)groups.SearchActiveDirectory(new SearchCriteria { Name = "Rita", SearchType = SearchType.User })).Model;
            var rita = found.Single().UniqueIdentifier;
            // The identifiers and the false flags are matched by position. This call reports
            // success through ErrorCode rather than Status.
            Assert.Equal("OK", WebSite.Json(groups.AddMembers(group.Id, new[] { rita }, new[] { false }, "t1"))["ErrorCode"]);
            var members = (MemberCollection)((PartialViewResult)groups.SearchMember(group.Id, null)).Model;
            Assert.Equal("Rita Reception", members.Records.Single().DisplayName);

            // Members are removed before the group is deleted. Both calls answer Status OK, and
            // the group no longer appears in the search.
            Assert.Equal("OK", WebSite.Json(groups.DeleteMember((int)group.Id, new[] { rita }))["Status"]);
            Assert.Equal("OK", WebSite.Json(groups.DeleteGroup((int)group.Id))["Status"]);
            Assert.Empty(((GroupCollection)((PartialViewResult)groups.Search("Lobby")).Model).Records);
        }
    }

    [Fact]
    public void BuiltInGroupsTheirNamesAndTheLastAdministratorAreKept()
    {
        using (var site = new WebSite())
        {
            var groups = site.Controller<GroupsController>("admin");
            // Deleting the Administrators group answers error code E10007 with status 500.
            Assert.Equal("E10007", WebSite.Json(groups.DeleteGroup((int)WebSite.Administrators))["ErrorCode"]);
            Assert.Equal(500, groups.Response.StatusCode);
            // Adding this identifier to Contributors answers "Self" below, so it is the signed-in
            // account's own. Removing it from Administrators is refused with E10006.
            Assert.Equal("E10006", WebSite.Json(groups.DeleteMember((int)WebSite.Administrators, new[] { "S-1-5-21-3000-1001" }))["ErrorCode"]);
            // A new group that takes the built-in name "Editors" is refused with Status ERROR.
            Assert.Equal("ERROR", WebSite.Json(groups.AddGroup(new Group { Name = "Editors", PermissionLevelId = 2 }))["Status"]);
            Assert.Equal("Self", WebSite.Json(groups.AddMembers(WebSite.Contributors, new[] { "S-1-5-21-3000-1001" }, new[] { false }, "t2"))["Status"]);
        }
    }

    [Fact]
    public void PostingNoMembersForTheAdministratorsKeepsThem()
    {
        using (var site = new WebSite())
        {
            var groups = site.Controller<GroupsController>("admin");
            // Posting null members for Administrators is refused with E10006, and the group keeps
            // its members instead of being emptied.
            Assert.Equal("E10006", WebSite.Json(groups.Members((int)WebSite.Administrators, null, null))["ErrorCode"]);
            Assert.NotEmpty(((MemberCollection)((PartialViewResult)groups.SearchMember(WebSite.Administrators, null)).Model).Records);
        }
    }

    [Fact]
    public void PreferencesStartFromTheLevelAndAreSavedForTheUser()
    {
        using (var site = new WebSite())
        {
            // Preferences start from the user's level. The contributor gets approval rejections
            // but not options changes, while the administrator gets options changes.
            var carl = (UserPreference)((ViewResult)site.Controller<UserPreferencesController>("carl").Index()).Model;
            Assert.Equal("S-1-5-21-3000-1003", carl.UniqueIdentifier);
            Assert.False(carl.SendOptionsChanges);
            Assert.True(carl.SendApprovalRejections);

            // Only SendEmails is changed and posted back, and a fresh controller reads it as
            // saved.
            carl.SendEmails = false;
            Assert.Equal("OK", WebSite.Json(site.Controller<UserPreferencesController>("carl").Index(carl))["Status"]);
            Assert.False(((UserPreference)((ViewResult)site.Controller<UserPreferencesController>("carl").Index()).Model).SendEmails);
            Assert.True(((UserPreference)((ViewResult)site.Controller<UserPreferencesController>("admin").Index()).Model).SendOptionsChanges);
        }
    }

    [Fact]
    public void TheAuditLogIsSearchedDownloadedAndPurged()
    {
        using (var site = new WebSite())
        {
            // Adding a layout as administrator writes an audit entry in the Layouts section with
            // the action Create, which the search finds by user name and section.
            DefineMessagesTests.AddLayout(site);
            var log = site.Controller<AuditLogController>("admin");
            var found = (AuditLogModel)((ViewResult)log.Search(username: "Ada", section: "Layouts")).Model;
            Assert.Equal("Lobby", found.Records.Single().ObjectName);
            Assert.Equal("Create", found.Records.Single().ActionPerformed);
            // A range whose start, 2000, is after its end, 1000, makes the search answer ERROR.
            Assert.Equal("ERROR", ((AuditLogModel)((ViewResult)log.Search(fromUtc: 2000, toUtc: 1000)).Model).Result);
            // Passing csv 1 turns the search into a CSV download of the entries.
            Assert.IsType<CsvActionResult<IAuditLogEntry>>(log.Search(csv: 1));

            // A purge with no bounds removes the entries, but the purge itself is logged, so
            // exactly one AuditLog entry is left.
            Assert.Equal("OK", WebSite.Json(log.Purge(null, null))["Status"]);
            var left = (AuditLogModel)((ViewResult)log.Search()).Model;
            Assert.Equal("AuditLog", left.Records.Single().Section);
        }
    }

    [Fact]
    public void AnAuditLogPurgeWithOnlyItsStartIsDoneAndAnswered()
    {
        using (var site = new WebSite())
        {
            DefineMessagesTests.AddLayout(site);
            var log = site.Controller<AuditLogController>("admin");
            // With only a start of 0 and no end, the purge still runs and answers OK, again
            // leaving just its own AuditLog entry.
            Assert.Equal("OK", WebSite.Json(log.Purge(0, null))["Status"]);
            Assert.Equal("AuditLog", ((AuditLogModel)((ViewResult)log.Search()).Model).Records.Single().Section);
        }
    }

    [Fact]
    public void TheHomePageShowsTheNewsFeedSetUnderOptions()
    {
        using (var site = new WebSite())
        using (var feed = new HttpListener())
        {
            // The listener gets a free port from the fixture. Its thread answers a single request
            // with a fixed RSS document and then ends.
            var port = WebSite.FreePort();
            feed.Prefixes.Add("http://127.0.0.1:" + port + "/");
            feed.Start();
            new Thread(() =>
            {
                var context = feed.GetContext();
                var rss = Encoding.UTF8.GetBytes("<rss version=\"2.0\"><channel><title>Site news</title><item><title>Opening hours</title><link>http://127.0.0.1/hours</link></item></channel></rss>");
                context.Response.OutputStream.Write(rss, 0, rss.Length);
                context.Response.Close();
            }) { IsBackground = true }.Start();

            var options = site.Controller<AppSettingController>("admin");
            // The feed link points at the local listener. A link that is not a URL, sent with no
            // title, is refused; the reply key here is a lowercase "status".
            Assert.Equal("OK", WebSite.Json(options.SaveRss(new RssConfigModel { FeedTitle = "News", FeedLink = "http://127.0.0.1:" + port + "/news.rss" }))["status"]);
            Assert.Equal("ERROR", WebSite.Json(options.SaveRss(new RssConfigModel { FeedLink = "no link" }))["status"]);

            // The panel fetches the feed when asked, so the item title comes from the listener's
            // RSS.
            var news = (RssFeed)((PartialViewResult)site.Controller<HomePageItemsController>("carl").RssFeed(RssFeedType.News)).Model;
            Assert.Equal("News", news.FeedTitle);
            Assert.Equal("Opening hours", news.RssFeedItem.Single().Title);

            // With the listener stopped, the fetch fails: the panel shows no items and the
            // home-panel error message. A fresh controller keeps the earlier ViewBag out of the
            // check.
            feed.Stop();
            var unread = site.Controller<HomePageItemsController>("carl");
            var empty = (RssFeed)((PartialViewResult)unread.RssFeed(RssFeedType.News)).Model;
            Assert.Empty(empty.RssFeedItem);
            Assert.Equal(Daltemex.QuickLink.Resources.Home.HomePanelErrorNewsAndAnnouncements, unread.ViewBag.ErrorMessage);
        }
    }

    [Fact]
    public void DataPipeSettingsAreValidatedBeforeTheyAreSaved()
    {
        using (var site = new WebSite())
        {
            var options = site.Controller<AppSettingController>("admin");
            // Port 70000 is above 65535, the highest TCP port, so the save answers with the
            // port-range message. Port 9092 is accepted, and StayConnected is stored as sent.
            var bad = new DataPipeConfig { UseDataPipe = true, ClientIdentifier = "QL", Host = "127.0.0.1", Port = "70000" };
            Assert.Equal(Daltemex.QuickLink.Resources.DataPipeConfigResource.ValidationPortRange, WebSite.Json(options.SaveDataPipe(bad))["message"]);

            bad.Port = "9092";
            bad.StayConnected = true;
            Assert.Equal("OK", WebSite.Json(options.SaveDataPipe(bad))["status"]);
            Assert.True(((AppSettingCollection)((ViewResult)site.Controller<AppSettingController>("admin").Index()).Model).DataPipeConfig.StayConnected);
        }
    }

    /// <summary>
    /// A signed-in contributor gets 403, and an anonymous request is redirected to Login, counted
    /// here as 302. The administrator passes with no result set.
    /// </summary>
    [Theory]
    [InlineData("carl", 403)]
    [InlineData(null, 302)]
    public void AdministratorPagesAreRefusedToOtherUsers(string userName, int status)
    {
        using (var site = new WebSite())
        {
            var controller = site.Controller<AuditLogController>(userName);
            // DefaultValue.Mock makes the mocked action descriptor return mocks rather than null
            // for any member the attribute reads.
            var context = new AuthorizationContext(controller.ControllerContext, new Mock<ActionDescriptor> { DefaultValue = DefaultValue.Mock }.Object);
            new CustomAuthoriseAttribute { Roles = "Administrator" }.OnAuthorization(context);

            // Maps the outcome to a number: the status code for the 403 case, or 302 when the
            // anonymous request is redirected to the Login action. Anything else gives 0 and
            // fails.
            var refused = status == 403 ? ((HttpStatusCodeResult)context.Result).StatusCode : ((RedirectToRouteResult)context.Result).RouteValues["action"].Equals("Login") ? 302 : 0;
            Assert.Equal(status, refused);

            var admin = new AuthorizationContext(site.Controller<AuditLogController>("admin").ControllerContext, new Mock<ActionDescriptor> { DefaultValue = DefaultValue.Mock }.Object);
            new CustomAuthoriseAttribute { Roles = "Administrator" }.OnAuthorization(admin);
            Assert.Null(admin.Result);
        }
    }
}
