using System;
using System.Linq;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.Common;
using Xunit;

namespace Daltemex.Data.Tests
{
    /// <summary>The data server's permissions and directory as the permission manager (033) reads and changes them.</summary>
    public class PermissionTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly BackboneConnection _Connection;

        public PermissionTests()
        {
            _Connection = _Fixture.Connect();
        }

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>
        /// The account running the tests. Each read builds a new instance, so the tests match
        /// entries by Name rather than by reference.
        /// </summary>
        private static Identity User
        {
            get { return new Identity { Name = Environment.UserName, Domain = Environment.UserDomainName, Forest = Environment.UserDomainName, TypeOfIdentity = GroupTypeEnum.User }; }
        }

        /// <summary>
        /// Runs one permission request and gives the arguments of its completion event. The set
        /// flag chooses the event that is listened to: SetPermissionsCompleted for changes,
        /// RequestPermissionsCompleted for reads. The test fails if no answer comes within 20
        /// seconds.
        /// </summary>
        private PermissionEventArgs Await(Action<BackboneConnection> request, bool set)
        {
            PermissionEventArgs answer = null;
            var done = new ManualResetEvent(false);
            _Fixture.On(() =>
            {
                EventHandler<PermissionEventArgs> handler = null;
                handler = (s, e) => { answer = e; done.Set(); };
                if (set) _Connection.SetPermissionsCompleted += handler; else _Connection.RequestPermissionsCompleted += handler;
                request(_Connection);
            });
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
            return answer;
        }

        /// <summary>
        /// Like Await, for the directory calls. A fresh Guid goes in as user state, and the handler
        /// keeps only the answer carrying that Guid, so answers to earlier lookups on the same
        /// connection, whose handlers stay attached, are not taken for this one.
        /// </summary>
        private RequestIdentitiesEventArgs AwaitIdentities(Action<BackboneConnection, Guid> request)
        {
            RequestIdentitiesEventArgs answer = null;
            var done = new ManualResetEvent(false);
            var state = Guid.NewGuid();
            _Fixture.On(() =>
            {
                _Connection.IdentityRequestCompleted += (s, e) => { if (Equals(e.UserState, state)) { answer = e; done.Set(); } };
                request(_Connection, state);
            });
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
            return answer;
        }

        /// <summary>
        /// Ensures ||Data|Shows exists, publishes a string item Title under it, and gives the
        /// folder's pointer; the item is then at ||Data|Shows|Title.
        /// </summary>
        private BackboneDataPointer MakeFolderWithItem()
        {
            return _Fixture.On(() =>
            {
                var folder = _Connection.EnsureFullPath("||Data|Shows");
                _Connection.AppendPublishItem(folder, new BackboneDataItem("Title", "Spring", BackboneDataType.StringDataType));
                return folder.Pointer;
            });
        }

        [Fact]
        public void RightsGrantedOnAFolderAndItsChildrenAreReadBackAndTakenAway()
        {
            var folder = MakeFolderWithItem();
            var item = _Fixture.On(() => _Connection.ResolvePointer("||Data|Shows|Title"));

            // Before any grant, the item lists only the system group Data Server Admins with all
            // rights, and the Guid passed as user state comes back unchanged.
            var before = Await(c => c.RequestAllPermissions(item, item.Guid), false);
            Assert.Null(before.OperationError);
            Assert.Equal(item.Guid, before.UserState);
            Assert.Equal(new[] { "Data Server Admins" }, before.Permissions.Select(p => p.Identity.Name));
            Assert.Equal(AccessAttributes.All, before.Permissions[0].Access);
            Assert.Equal(GroupTypeEnum.System, before.Permissions[0].Identity.TypeOfIdentity);

            // The true argument applies the grant to the folder's children too, which is why the
            // item below shows the same rights. The entry is reported against the folder's Guid
            // and the Folder type, while the item's own read-back reports Item.
            var granted = Await(c => c.SetPermissions(folder, AccessAttributes.Read | AccessAttributes.ViewPermission, User, true, folder.Guid), true);
            Assert.Null(granted.OperationError);
            var entry = granted.Permissions.Single(p => p.Identity.Name == Environment.UserName);
            Assert.Equal(AccessAttributes.Read | AccessAttributes.ViewPermission, entry.Access);
            Assert.Equal(folder.Guid.ToString(), entry.Guid);
            Assert.Equal(ObjectType.Folder, entry.Type);

            var child = Await(c => c.RequestAllPermissions(item, item.Guid), false);
            Assert.Equal(AccessAttributes.Read | AccessAttributes.ViewPermission, child.Permissions.Single(p => p.Identity.Name == Environment.UserName).Access);
            Assert.Equal(ObjectType.Item, child.Permissions[0].Type);

            // Without the children, only the folder loses the rights.
            var removed = Await(c => c.SetPermissions(folder, AccessAttributes.None, User, false, folder.Guid), true);
            Assert.DoesNotContain(removed.Permissions, p => p.Identity.Name == Environment.UserName);
            Assert.Contains(Await(c => c.RequestAllPermissions(item, item.Guid), false).Permissions, p => p.Identity.Name == Environment.UserName);
        }

        [Fact]
        public void TheAdminsRightsUnknownIdentitiesAndMissingObjectsAreRefused()
        {
            var folder = MakeFolderWithItem();
            var admins = new Identity { Name = "Data Server Admins", Domain = Environment.UserDomainName, TypeOfIdentity = GroupTypeEnum.System };
            var stranger = new Identity { Name = "nobody-" + Guid.NewGuid().ToString("N"), Domain = "ELSEWHERE", TypeOfIdentity = GroupTypeEnum.User };

            // The admins group and an identity unknown to the directory are refused the same way:
            // a DataServerException and no permission list.
            foreach (var identity in new[] { admins, stranger })
            {
                var answer = Await(c => c.SetPermissions(folder, AccessAttributes.Read, identity, false, folder.Guid), true);
                Assert.IsAssignableFrom<DataServerException>(answer.OperationError);
                Assert.Null(answer.Permissions);
            }

            // A path that was never created is still answered through the completion event, with
            // an error and the user state echoed.
            var missing = Await(c => c.RequestAllPermissions(new BackboneDataPointer("||Data|Gone"), "state"), false);
            Assert.NotNull(missing.OperationError);
            Assert.Equal("state", missing.UserState);
        }

        [Fact]
        public void TheDirectoryIsSearchedByPatternAndGivesTheGroupsOfAMember()
        {
            // Matching ignores case, and a trailing * matches any ending. The directory holds two
            // identities, and "Data" without * finds nothing.
            Assert.Equal(new[] { "Data Server Admins" }, AwaitIdentities((c, state) => c.GetAllIdentities("data SERVER*", state)).Identities.Select(i => i.Name));
            Assert.Equal(2, AwaitIdentities((c, state) => c.GetAllIdentities("*", state)).Identities.Length);
            Assert.Empty(AwaitIdentities((c, state) => c.GetAllIdentities("Data", state)).Identities);

            // The test user belongs only to the admins group; the group itself is a member of
            // none.
            var groups = AwaitIdentities((c, state) => c.GetGroupsForMember(User, state)).Identities;
            Assert.Equal("Data Server Admins", groups.Single().Name);
            Assert.IsType<Identity>(groups[0]);
            Assert.Empty(AwaitIdentities((c, state) => c.GetGroupsForMember(new Identity { Name = "Data Server Admins", Domain = Environment.UserDomainName }, state)).Identities);
        }

        [Fact]
        public void PermissionsAreEnabledByTheServersRuleAndRightsComeFromTheDataAccess()
        {
            // Permissions start out disabled. After the server's switch is set, the state is
            // checked on a second connection made afterwards.
            Assert.Equal(PermissionsState.Disabled, _Fixture.On(() => _Connection.PermissionsState));
            _Fixture.Server.UsePermissions = true;
            var second = _Fixture.Connect();
            Assert.Equal(PermissionsState.Enabled, _Fixture.On(() => second.PermissionsState));

            var folder = MakeFolderWithItem();
            // CanSetPermissions and HasAccess follow the access attributes set on the folder
            // itself. Once these are narrowed to Read and ViewPermission, setting permissions is
            // refused, GetPermissions is still allowed, and a missing path has no access.
            Assert.True(_Fixture.On(() => _Connection.CanSetPermissions(folder)));
            _Fixture.On(() => _Connection.GetFolder(folder).SetAccessAttributes(AccessAttributes.Read | AccessAttributes.ViewPermission));
            Assert.False(_Fixture.On(() => _Connection.CanSetPermissions(folder)));
            Assert.True(_Fixture.On(() => _Connection.HasAccess(folder, AccessAttributes.GetPermissions)));
            Assert.False(_Fixture.On(() => _Connection.HasAccess(new BackboneDataPointer("||Data|Gone"), AccessAttributes.Read)));
        }
    }
}
