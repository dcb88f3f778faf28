/*
 * Exercises the Permission Manager's data models against a DataServerFixture, and the rights logic
 * of AccessAtributesContainer on its own. The fixture's On runs a step through the fixture and
 * returns its result. WaitFor polls a condition, so asynchronous requests and list updates are
 * awaited before anything is asserted. The container tests trace how the three-state rights depend
 * on each other. Read accompanies higher rights, and clearing Read clears them. A merge keeps the
 * existing right wherever the edit leaves it null.
 */
using System;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Xunit;

namespace Daltemex.Permission.Manager.Tests
{
    public class PermissionManagerTests
    {
        [Fact]
        public void TheModulesTabListsTheInstalledModulesAndTheIdentitiesHoldingRightsOnThem()
        {
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                var schedule = fixture.On(() =>
                {
                    var installed = connection.GetFolder(connection.ResolvePointer("||System|Installed"));
                    // Two items are installed, but the model's module list is expected to hold
                    // only the first of them.
                    connection.AppendPublishItem(installed, new BackboneDataItem("Daltemex.Schedule.module", "1.0", BackboneDataType.StringDataType));
                    connection.AppendPublishItem(installed, new BackboneDataItem("Daltemex.Log.Viewer.Module.Player", "1.0", BackboneDataType.StringDataType));
                    return connection.ResolvePointer("||System|Installed|Daltemex.Schedule.module");
                });
                // The identity is the account running the tests, so the name asserted later is
                // Environment.UserName.
                var user = new Identity { Name = Environment.UserName, Domain = Environment.UserDomainName, Forest = Environment.UserDomainName, TypeOfIdentity = GroupTypeEnum.User };
                // Requests run side by side, so the model asks only once the right is set.
                var set = false;
                connection.SetPermissionsCompleted += (sender, e) => set = true;
                fixture.On(() => connection.SetPermissions(schedule, AccessAttributes.Read, user, false, null));
                // Polls until the SetPermissionsCompleted handler has set the flag.
                DataServerFixture.WaitFor(() => set);

                // The model is built only after the right exists, so its first load already sees
                // the user's Read right.
                var model = fixture.On(() => new ModulesPermissionsDataModel { Connection = connection });

                Assert.True(model.Initialized);
                Assert.Equal(new[] { "Daltemex.Schedule.module" }, fixture.On(() => model.ModulesList.Select(m => m.Name).ToArray()));
                Assert.Equal(schedule.Guid, fixture.On(() => model.ModulesCachedPermissions.Single().ItemGuid));
                // The identity list fills asynchronously. Two entries are expected, in order: the
                // Data Server Admins group and the user granted Read above.
                DataServerFixture.WaitFor(() => fixture.On(() => model.PermissionedIdentityList.Count) == 2);
                Assert.Equal(new[] { "Data Server Admins", Environment.UserName }, fixture.On(() => model.PermissionedIdentityList.Select(i => i.Name).ToArray()));
            }
        }

        [Fact]
        public void TheEditWindowsRightsKeepReadUnderTheOtherRights()
        {
            var rights = new AccessAtributesContainer { Delete = true };
            // Delete alone converts to Delete only; Read is not added to the converted value.
            Assert.Equal(AccessAttributes.Delete, rights.ConvertToAccessAttributes());
            // Clearing Read clears Write, Delete and ChangeMetadata along with it.
            rights.Read = false;
            Assert.Equal(new bool?[] { false, false, false }, new[] { rights.Write, rights.Delete, rights.ChangeMetadata });

            rights.AppAccess = true;
            // Setting AppAccess turns on Write, Delete and ChangeMetadata, and the conversion
            // yields exactly those three.
            Assert.Equal(AccessAttributes.Write | AccessAttributes.Delete | AccessAttributes.ChangeMetadata, rights.ConvertToAccessAttributes());
            // A null Write makes PlayerAccess null too, and the container then counts as using
            // three-state permissions.
            rights.Write = null;
            Assert.Null(rights.PlayerAccess);
            Assert.True(AccessAtributesContainer.IsIsThreeStatePermissionUsed(rights));
            rights.None = true;
            // None set to true overrides the rights set before it, and converts to
            // AccessAttributes.None.
            Assert.Equal(AccessAttributes.None, rights.ConvertToAccessAttributes());

            var read = new AccessAtributesContainer();
            AccessAtributesContainer.ConvertFromAccessAttributes(AccessAttributes.ViewPermission | AccessAttributes.ChangeMetadata, ref read);
            // ViewPermission with ChangeMetadata reads back with Read also true. The array order
            // is Read, Write, Delete, ChangeMetadata, ViewPermission, ChangePermission.
            Assert.Equal(new bool?[] { true, false, false, true, true, false }, new[] { read.Read, read.Write, read.Delete, read.ChangeMetadata, read.ViewPermission, read.ChangePermission });
        }

        [Fact]
        public void GrantingWriteInTheEditWindowGrantsReadWithIt()
        {
            var rights = new AccessAtributesContainer { Read = false };
            rights.Write = true;
            // Write set to true after Read was false turns Read back on.
            Assert.True(rights.Read);
        }

        [Fact]
        public void TheNewAppDefaultsTabListsAPlaceholderAddedAlone()
        {
            using (var fixture = new DataServerFixture())
            {
                var connection = fixture.Connect();
                // Only the parent folder exists when the model is built; Players is added
                // afterwards, so the list must pick it up as a change.
                fixture.On(() => connection.EnsureFullPath("||Default Permissions"));
                var model = fixture.On(() => new NewAppsDefaultPermissionsDataModel { Connection = connection });

                fixture.On(() => connection.EnsureFullPath("||Default Permissions|Players"));

                // Waits for exactly one placeholder, the Players folder added alone.
                DataServerFixture.WaitFor(() => fixture.On(() => model.NewAppPlaceHolderList.Count) == 1);
                Assert.Equal("Players", fixture.On(() => model.NewAppPlaceHolderList[0].Name));
            }
        }

        [Fact]
        public void AMixedEditKeepsTheRightsItLeavesUndecided()
        {
            var existing = new AccessAtributesContainer { Write = true, ViewPermission = true };
            var edit = new AccessAtributesContainer { Read = null, Write = false, Delete = true, ChangeMetadata = null, ViewPermission = null, ChangePermission = true };

            // Delete and ChangePermission come from the edit's true values. ViewPermission is null
            // in the edit, so it is kept from the existing rights. Write is false in the edit, so
            // it is left out even though the existing rights hold it. Neither Read nor
            // ChangeMetadata ends up in the result.
            Assert.Equal(AccessAttributes.Delete | AccessAttributes.ViewPermission | AccessAttributes.ChangePermission,
                AccessAtributesContainer.MergePermissions(edit, existing));

            bool? parsed = true;
            // A null string parses successfully to null.
            Assert.True(AccessAtributesContainer.TryParseNullable(null, ref parsed));
            Assert.Null(parsed);
            // The upper-case "FALSE" parses to false.
            Assert.True(AccessAtributesContainer.TryParseNullable("FALSE", ref parsed));
            Assert.False(parsed.Value);
            // An unparsable string returns false and leaves the previous value, false, untouched.
            Assert.False(AccessAtributesContainer.TryParseNullable("mixed", ref parsed));
            Assert.False(parsed.Value);
        }

        [Fact]
        public void TheObjectTypeTextOfTheIdentitySearchNamesUsersGroupsOrBoth()
        {
            // "Groups" maps to Group, the UsersOrGroups text maps to null, and any other text
            // falls back to User.
            Assert.Equal(GroupTypeEnum.Group, IdentitySearchTargetTypes.GetEnumType("Groups"));
            Assert.Null(IdentitySearchTargetTypes.GetEnumType(PermissionCommon.GetStringFromEnum(IdentitySearchTargetTypesEnum.UsersOrGroups)));
            Assert.Equal(GroupTypeEnum.User, IdentitySearchTargetTypes.GetEnumType("anything else"));
        }
    }
}
