using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>
    /// Whether the data server keeps permissions (its rule on permissions); NoWriteAccess: it keeps them and they leave
    /// this user no right to write in the Data folder.
    /// </summary>
    public enum PermissionsState
    {
        Unknown,
        Disabled,
        Enabled,
        NoWriteAccess
    }

    /// <summary>The answer to a permission request: the entries of the object, or the error.</summary>
    public class PermissionEventArgs : EventArgs
    {
        public PermissionEventArgs(BackboneDataPointer pointer, PermissionEntry[] permissions, Exception operationError, object userState)
        {
            Pointer = pointer;
            Permissions = permissions;
            OperationError = operationError;
            UserState = userState;
        }

        public BackboneDataPointer Pointer { get; private set; }

        /// <summary>The identities holding rights on the object, with their rights; null after an error.</summary>
        public PermissionEntry[] Permissions { get; private set; }

        public Exception OperationError { get; private set; }

        public object UserState { get; private set; }
    }

    /// <summary>The answer to an identity request: the users and groups found, or the error.</summary>
    public class RequestIdentitiesEventArgs : EventArgs
    {
        public RequestIdentitiesEventArgs(IIdentity[] identities, Exception operationError, object userState)
        {
            Identities = identities;
            OperationError = operationError;
            UserState = userState;
        }

        /// <summary>The identities found (Identity objects); empty after an error.</summary>
        public IIdentity[] Identities { get; private set; }

        public Exception OperationError { get; private set; }

        public object UserState { get; private set; }
    }

    /// <summary>
    /// The data server's permissions: which identities (users and groups of its directory) hold which rights on a
    /// folder or item (PERMS path, answered five fields an entry: name, domain, forest, identity type, rights), setting
    /// an identity's rights, on the object alone or on everything below it too (SETPERM path rights name domain forest
    /// type true|false, answered with the object's entries), the identities of the directory whose names match a
    /// pattern ("*" for any text; IDENTITIES pattern) and the groups an identity belongs to (GROUPS name domain forest),
    /// both answered four fields an identity. The requests run on a worker thread; their answers are raised on the
    /// connection's dispatcher.
    /// </summary>
    public partial class BackboneConnection
    {
        private PermissionsState _PermissionsState;

        public event EventHandler<PermissionEventArgs> RequestPermissionsCompleted;

        public event EventHandler<PermissionEventArgs> SetPermissionsCompleted;

        public event EventHandler<RequestIdentitiesEventArgs> IdentityRequestCompleted;

        /// <summary>Whether the data server keeps permissions: the rule it registered itself with.</summary>
        public PermissionsState PermissionsState
        {
            get
            {
                if (_PermissionsState == PermissionsState.Unknown && IsConnected)
                {
                    var server = RequestRegisteredApplications().FirstOrDefault(a => string.Equals(a.IsDataServer, "true", StringComparison.OrdinalIgnoreCase));
                    if (server != null)
                    {
                        _PermissionsState = server.UsePermissions ? PermissionsState.Enabled : PermissionsState.Disabled;
                    }
                }
                var data = DataTree.Find(_Root, new BackboneDataPointer(DataFolderPath));
                return _PermissionsState == PermissionsState.Enabled && data != null && !HasAccess(data, AccessAttributes.WriteOrCreate)
                    ? PermissionsState.NoWriteAccess : _PermissionsState;
            }
        }

        /// <summary>Whether the user of this connection holds all the rights on the data the pointer points at.</summary>
        public bool HasAccess(BackboneDataPointer pointer, AccessAttributes access)
        {
            return HasAccess(pointer == null ? null : DataTree.Find(_Root, pointer), access);
        }

        /// <summary>Whether the user of this connection holds all the rights on the data; false for no data.</summary>
        public bool HasAccess(BackboneData data, AccessAttributes access)
        {
            return data != null && (data.AccessAttributes & access) == access;
        }

        /// <summary>Whether the user of this connection may change the permissions of the data the pointer points at.</summary>
        public bool CanSetPermissions(BackboneDataPointer pointer)
        {
            return HasAccess(pointer, AccessAttributes.ChangePermission);
        }

        /// <summary>Asks for the permissions of the object; the answer comes as RequestPermissionsCompleted.</summary>
        public void RequestAllPermissions(BackboneDataPointer pointer, object userState)
        {
            RequestPermissions(pointer, userState, RequestPermissionsCompleted, path => _Channel.Request("PERMS", path));
        }

        /// <summary>
        /// Gives the identity the rights on the object (None takes all its rights away), with applyToChildren on every
        /// folder and item below it too; the object's entries then come as SetPermissionsCompleted.
        /// </summary>
        public void SetPermissions(BackboneDataPointer pointer, AccessAttributes access, IIdentity identity, bool applyToChildren, object userState)
        {
            RequestPermissions(pointer, userState, SetPermissionsCompleted, path =>
            {
                if (identity == null)
                {
                    throw new ArgumentNullException("identity");
                }
                return _Channel.Request("SETPERM", path, ((int)access).ToString(CultureInfo.InvariantCulture), identity.Name, identity.Domain,
                    identity.Forest, identity.TypeOfIdentity.ToString(), applyToChildren ? "true" : "false");
            });
        }

        /// <summary>Asks for the identities whose names match the pattern; the answer comes as IdentityRequestCompleted.</summary>
        public void GetAllIdentities(string pattern, object userState)
        {
            RequestIdentities(userState, () => _Channel.Request("IDENTITIES", pattern ?? string.Empty));
        }

        /// <summary>Asks for the groups the identity belongs to; the answer comes as IdentityRequestCompleted.</summary>
        public void GetGroupsForMember(IIdentity member, object userState)
        {
            RequestIdentities(userState, () => _Channel.Request("GROUPS", member.Name, member.Domain, member.Forest));
        }

        private void RequestPermissions(BackboneDataPointer pointer, object userState, EventHandler<PermissionEventArgs> completed, Func<string, string[]> request)
        {
            var data = pointer == null ? null : DataTree.Find(_Root, pointer);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                PermissionEntry[] entries = null;
                Exception error = null;
                try
                {
                    if (data == null)
                    {
                        throw new ArgumentException("'" + pointer + "' does not point at a folder or item of this data server.", "pointer");
                    }
                    var answer = request(data.FullPath);
                    var entryList = new List<PermissionEntry>();
                    for (int i = 0; i + 4 < answer.Length; i += 5)
                    {
                        entryList.Add(new PermissionEntry
                        {
                            Identity = ReadIdentity(answer, i),
                            Access = (AccessAttributes)int.Parse(answer[i + 4], CultureInfo.InvariantCulture),
                            Guid = data.Guid.ToString(),
                            Type = data is BackboneDataFolder ? ObjectType.Folder : ObjectType.Item
                        });
                    }
                    entries = entryList.ToArray();
                }
                catch (Exception ex) when (ex is DataServerException || ex is TimeoutException || ex is ArgumentException || ex is FormatException)
                {
                    error = ex;
                }
                Post(() => completed?.Invoke(this, new PermissionEventArgs(pointer, entries, error, userState)));
            });
        }

        private void RequestIdentities(object userState, Func<string[]> request)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var identities = new List<IIdentity>();
                Exception error = null;
                try
                {
                    var answer = request();
                    for (int i = 0; i + 3 < answer.Length; i += 4)
                    {
                        identities.Add(ReadIdentity(answer, i));
                    }
                }
                catch (Exception ex) when (ex is DataServerException || ex is TimeoutException || ex is ArgumentException)
                {
                    error = ex;
                }
                Post(() => IdentityRequestCompleted?.Invoke(this, new RequestIdentitiesEventArgs(identities.ToArray(), error, userState)));
            });
        }

        private static Identity ReadIdentity(string[] answer, int index)
        {
            GroupTypeEnum type;
            Enum.TryParse(answer[index + 3], out type);
            return new Identity { Name = answer[index], Domain = answer[index + 1], Forest = answer[index + 2], TypeOfIdentity = type };
        }
    }
}
