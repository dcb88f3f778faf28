/*
 * Each test builds a fresh site with its own databases and folder, resolves managers from its
 * container, and checks through the managers' own read methods what their add and create calls
 * stored. Groups with members, layouts, zones with their permissions and folders, and content
 * items are written and read back. The tests also check how each manager refuses a reference to a
 * missing layout or zone. Ids assigned by the add calls are read from the objects passed in, so
 * each read must follow its add.
 */
using System.IO;
using System.Linq;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Xunit;

/// <summary>
/// Groups, users, layouts, zones and content stored and read back through the managers, wired as the
/// web site wires them, over the SQL Server Compact stand-in.
/// </summary>
public class ManagerTests
{
    /// <summary>
    /// Acting administrator for the request contexts; its display name is what the content test
    /// expects back as CreatedBy.
    /// </summary>
    private static readonly IUser Admin = new User { Id = 1, DisplayName = "admin", UniqueIdentifier = "S-1-5-21-admin" };

    [Fact]
    public void GroupAndItsMemberAreStoredAndReadBack()
    {
        using (var site = new QuickLinkSite())
        {
            var groups = site.Resolve<IGroupManager>();
            var group = new Group { Name = "Reception", PermissionLevelId = (int)PermissionLevel.Contributor };
            CustomError error;

            Assert.True(groups.AddGroup(TestRequestContext.For(Admin, PermissionLevel.Administrator), group, out error));
            Assert.True(groups.AssociateUserToGroup(new User { UniqueIdentifier = "S-1-5-21-7", DisplayName = "Ann", EmailAddress = "ann@example.test" }, group, "admin"));

            // Relies on AddGroup having set group.Id; the member added by AssociateUserToGroup is
            // expected as the only entry of UserCollection.
            var stored = groups.GetGroupById(group.Id, true);
            Assert.Equal("Reception", stored.Name);
            Assert.Equal((int)PermissionLevel.Contributor, stored.PermissionLevelId);
            var member = stored.UserCollection.Single();
            Assert.Equal("Ann", member.DisplayName);
            Assert.Equal("ann@example.test", member.EmailAddress);
        }
    }

    [Fact]
    public void GroupNamesAreUniqueAndAMissingGroupHasIdZero()
    {
        using (var site = new QuickLinkSite())
        {
            var groups = site.Resolve<IGroupManager>();
            CustomError error;

            // "Editors" is one of the groups the database is created with.
            Assert.False(groups.AddGroup(TestRequestContext.For(Admin, PermissionLevel.Administrator), new Group { Name = "Editors", PermissionLevelId = 2 }, out error));
            // A name the database already holds is refused with false and this error code.
            Assert.Equal("E10004", error.ErrorCode);
            // A missing id gives a group object with Id 0, not null and not an exception.
            Assert.Equal(0, groups.GetGroupById(999, true).Id);
        }
    }

    [Fact]
    public void LayoutZoneAndContentItemAreStoredAndReadBack()
    {
        using (var site = new QuickLinkSite())
        {
            var context = TestRequestContext.For(Admin, PermissionLevel.Administrator);
            var layouts = site.Resolve<ILayoutManager>();
            var layout = new Layout { Name = "Lobby", Description = "Screens of the lobby" };
            Assert.True(layouts.AddLayout(layout, "lobby.png", context));
            Assert.Equal("lobby.png", layouts.GetLayoutById(layout.Id).ImageName);

            var zones = site.Resolve<IZoneManager>();
            var zone = new Zone { LayoutId = layout.Id, Name = "Ticker", ZoneType = ZoneType.Content };
            zone.AddGroupPermission(new GroupPermission { Asset = PermissionedAsset.ContentZone, GroupId = 3, Permission = GroupPermissionType.View });
            zone.AddZonePermission(new ZonePermission { UserGroupId = 3, Permission = ZonePermissionType.Add });
            var folders = site.ContentFolders("welcome.png");
            Assert.True(zones.CreateZone(context, zone, folders));

            var storedZone = zones.GetZoneById(zone.Id);
            Assert.Equal("Ticker", storedZone.Name);
            Assert.Equal(layout.Id, storedZone.LayoutId);
            // The folders object given to CreateZone is expected back as the stored zone's type
            // detail.
            Assert.Equal(folders.DestinationFolder, storedZone.ZoneTypeDetail.DestinationFolder);
            Assert.Equal(3, storedZone.GroupPermissions.Single().GroupId);
            // The permission was added as Add and is expected back as CanUploadFile.
            Assert.Equal(ZonePermissionType.CanUploadFile, storedZone.ZonePermissions.Single().Permission);

            var contents = site.Resolve<IContentManager>();
            var error = new CustomError();
            var item = new ContentItem { ZoneId = zone.Id, FileName = "welcome.png", Description = "Welcome", MetadataXml = "<Metadata />" };
            // ContentFolders put welcome.png in the library, and the created item is expected to
            // carry the context's user name and to have its file copied to the destination folder.
            Assert.True(contents.CreateContent(context, item, "welcome.png", ref error));

            var storedItem = contents.GetContentItemById(item.Id);
            Assert.Equal("welcome.png", storedItem.FileName);
            Assert.Equal("<Metadata />", storedItem.MetadataXml);
            Assert.Equal("admin", storedItem.CreatedBy);
            // The zone was created without setting RequiresApproval, and no pending approval is
            // expected.
            Assert.Null(storedItem.PendingApproval);
            Assert.True(File.Exists(Path.Combine(folders.DestinationFolder, "welcome.png")));
        }
    }

    [Fact]
    public void MissingLayoutsAndZonesAreRefused()
    {
        using (var site = new QuickLinkSite())
        {
            var context = TestRequestContext.For(Admin, PermissionLevel.Administrator);
            Assert.Throws<LayoutNotFoundException>(() => site.Resolve<ILayoutManager>().GetLayoutById(42));
            // Zone creation with a missing layout throws, even with null folders.
            Assert.Throws<LayoutNotFoundException>(() => site.Resolve<IZoneManager>().CreateZone(context, new Zone { LayoutId = 42, Name = "Nowhere" }, null));

            var error = new CustomError();
            // A missing zone is refused differently: false with the error code set, not an
            // exception.
            Assert.False(site.Resolve<IContentManager>().CreateContent(context, new ContentItem { ZoneId = 42, FileName = "a.png" }, "a.png", ref error));
            Assert.Equal("E500", error.ErrorCode);
        }
    }
}
