/*
 * Each test builds a fresh site, creates zones on layouts of their own through AddZone, and checks
 * access with the zone and layout managers and the two permission services. A grant to a group
 * reaches its members, whether they are stored in the group directly or reached through a
 * directory group and its GroupUsersCache rows. Editors also reach zones where all editors
 * approve, and administrators reach zones with no grant. Checks pass zones and layouts that carry
 * only an Id, so any grant they find is a stored one.
 */
using System.Linq;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Permission.Interfaces;
using Xunit;

/// <summary>
/// Zone and layout permissions (102 over 103): granted through the zone manager, checked for the
/// members of the granted groups.
/// </summary>
public class PermissionTests
{
    private const long Editors = 2;
    private const long Contributors = 3;
    private static readonly IUser Admin = new User { Id = 1, DisplayName = "admin", UniqueIdentifier = "S-1-5-21-admin" };

    [Fact]
    public void GrantsOfAGroupAreCheckedForItsMembers()
    {
        using (var site = new QuickLinkSite())
        {
            // Both zones are created the same way except for the contributors' grant, so the
            // second zone is the control.
            var granted = AddZone(site, "Lobby", grantContributors: true, allEditorsApprove: false);
            var other = AddZone(site, "Canteen", grantContributors: false, allEditorsApprove: false);
            var carl = TestRequestContext.For(site.AddMember(Contributors, "carl"), PermissionLevel.Contributor);
            var zones = site.Resolve<IZoneManager>();
            var layouts = site.Resolve<ILayoutManager>();

            Assert.True(zones.HasAccess(carl, GroupPermissionType.View, new Zone { Id = granted.Id }));
            // Text zones check the same grant as Update.
            Assert.True(zones.HasAccess(carl, GroupPermissionType.Update, new Zone { Id = granted.Id }));
            // The zone permission stored as Add is checked as CanUploadFile.
            Assert.True(zones.HasPermission(carl, ZonePermissionType.CanUploadFile, new Zone { Id = granted.Id }));
            // A grant on a zone is expected to give ReadWrite on the layout holding it; the layout
            // without a grant is refused below.
            Assert.True(layouts.HasPermission(carl, GroupPermissionType.ReadWrite, new Layout { Id = granted.LayoutId }));

            Assert.False(zones.HasAccess(carl, GroupPermissionType.View, new Zone { Id = other.Id }));
            Assert.False(zones.HasPermission(carl, ZonePermissionType.CanUploadFile, new Zone { Id = other.Id }));
            Assert.False(layouts.HasPermission(carl, GroupPermissionType.ReadWrite, new Layout { Id = other.LayoutId }));

            var admin = TestRequestContext.For(Admin, PermissionLevel.Administrator);
            // The administrator reaches a zone with no grant to any group, though it is never
            // added to a group in this test.
            Assert.True(zones.HasAccess(admin, GroupPermissionType.View, new Zone { Id = other.Id }));
            // For an administrator the service is expected to return null, not a list of zone ids.
            Assert.Null(site.Resolve<IZonePermissionService>().GetPermissionedZonesIdList(admin, GroupPermissionType.View));
        }
    }

    [Fact]
    public void EditorsReachZonesWhereAllEditorsApprove()
    {
        using (var site = new QuickLinkSite())
        {
            // Neither zone grants any group; they differ only in AllEditorsApprove, with
            // RequiresApproval set alongside it.
            var open = AddZone(site, "Lobby", grantContributors: false, allEditorsApprove: true);
            var closed = AddZone(site, "Canteen", grantContributors: false, allEditorsApprove: false);
            var edna = TestRequestContext.For(site.AddMember(Editors, "edna"), PermissionLevel.Editor);

            Assert.True(site.Resolve<IZoneManager>().HasAccess(edna, GroupPermissionType.View, new Zone { Id = open.Id }));
            Assert.False(site.Resolve<IZoneManager>().HasAccess(edna, GroupPermissionType.View, new Zone { Id = closed.Id }));
            // Only the layout of the zone where all editors approve is expected.
            Assert.Equal(new[] { open.LayoutId }, site.Resolve<ILayoutPermissionService>().GetPermissionedLayoutIdsByRequestContext(edna));
        }
    }

    [Fact]
    public void MembersOfADirectoryGroupGetItsGrantsThroughTheCache()
    {
        using (var site = new QuickLinkSite())
        {
            var zone = AddZone(site, "Lobby", grantContributors: true, allEditorsApprove: false);
            // IsGroup marks this user as a directory group, which is added to the contributors
            // group like any member.
            var nightShift = new User { DisplayName = "Night shift", UniqueIdentifier = "S-1-5-21-night", IsGroup = true };
            var groups = site.Resolve<IGroupManager>();
            groups.AssociateUserToGroup(nightShift, groups.GetGroupById(Contributors, false), "admin");
            // The cache row ties a person to the directory group by its user Id, relying on
            // AssociateUserToGroup having set nightShift.Id.
            site.Execute(site.Main, "INSERT INTO [GroupUsersCache] ([UserId], [Name], [EmailAddress], [UniqueIdentifier]) VALUES (@U, 'Dora', 'dora@example.test', 'S-1-5-21-dora')", "@U", nightShift.Id);

            // Dora is no QuickLink account of her own: only her directory group is.
            var dora = new TestRequestContext { UserName = "Dora", UniqueIdentifier = "S-1-5-21-dora", UserPermissionLevel = PermissionLevel.Contributor };
            // The context leaves UserId at 0 and carries only the identifier that the cache row
            // holds.
            Assert.True(site.Resolve<IZoneManager>().HasAccess(dora, GroupPermissionType.View, new Zone { Id = zone.Id }));
            Assert.True(site.Resolve<IZoneManager>().HasPermission(dora, ZonePermissionType.CanUploadFile, new Zone { Id = zone.Id }));
        }
    }

    [Fact]
    public void SavingPermissionsReplacesTheZonesGrants()
    {
        using (var site = new QuickLinkSite())
        {
            var zone = AddZone(site, "Lobby", grantContributors: true, allEditorsApprove: false);
            var service = site.Resolve<IZonePermissionService>();
            var context = TestRequestContext.For(Admin, PermissionLevel.Administrator);

            // The new grant carries no AssetId; the stored grant is expected to have the zone's
            // Id.
            zone.GroupPermissions = new[] { new GroupPermission { Asset = PermissionedAsset.Zone, GroupId = Editors, Permission = GroupPermissionType.View } };
            zone.ZonePermissions = new ZonePermission[0];
            // Saving replaces the zone's grants, so the contributors' grant and zone permission
            // from AddZone are expected to be gone.
            Assert.True(service.SavePermissions(context, zone));

            var loaded = new Zone { Id = zone.Id };
            // LoadPermissions fills the grants of the zone passed by ref.
            service.LoadPermissions(ref loaded);
            Assert.Equal(Editors, loaded.GroupPermissions.Single().GroupId);
            Assert.Equal(zone.Id, loaded.GroupPermissions.Single().AssetId);
            Assert.Empty(loaded.ZonePermissions);

            Assert.True(service.DeletePermissionsByZone(context, zone));
            // The same object is loaded again after the deletion and is expected to hold no
            // grants.
            service.LoadPermissions(ref loaded);
            Assert.Empty(loaded.GroupPermissions);
        }
    }

    /// <summary>
    /// Each zone gets its own layout named after it and an empty type detail, so no folders are
    /// set; approval is required only where all editors approve.
    /// </summary>
    private static Zone AddZone(QuickLinkSite site, string name, bool grantContributors, bool allEditorsApprove)
    {
        var context = TestRequestContext.For(Admin, PermissionLevel.Administrator);
        var layout = new Layout { Name = name };
        site.Resolve<ILayoutManager>().AddLayout(layout, name + ".png", context);
        var zone = new Zone { LayoutId = layout.Id, Name = name + " zone", ZoneType = ZoneType.Content, RequiresApproval = allEditorsApprove, AllEditorsApprove = allEditorsApprove };
        if (grantContributors)
        {
            zone.AddGroupPermission(new GroupPermission { Asset = PermissionedAsset.ContentZone, GroupId = Contributors, Permission = GroupPermissionType.View });
            zone.AddZonePermission(new ZonePermission { UserGroupId = Contributors, Permission = ZonePermissionType.Add });
        }

        site.Resolve<IZoneManager>().CreateZone(context, zone, new ZoneTypeDetail());
        return zone;
    }
}
