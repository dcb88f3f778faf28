/*
 * Decides which zones a requesting user may reach, and stores or loads the permission lists
 * attached to a zone. The query methods let administrators through at once, and in some cases
 * editors too; otherwise they compare zone ids or group ids fetched from the repository. The write
 * methods delete and re-create permission rows through the repository and write an audit entry
 * only when every repository step reports success. Each public method checks its arguments first,
 * and on any exception it logs the error with its arguments through the log service and rethrows
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.Permission
{
    /// <summary>
    /// Responsible for ensuring correct permission logic
    /// </summary>
    public class ZonePermissionService : IZonePermissionService
    {
        private IAuditLogWriter _auditLog;
        private ILogService _logService;
        private IZonePermissionRepository _repository;

        /// <summary>
        /// Null dependencies are refused, so later calls can use the three fields without checks.
        /// </summary>
        public ZonePermissionService(ILogService logService, IAuditLogWriter auditLog, IZonePermissionRepository repository)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }
            if (auditLog == null)
            {
                throw new ArgumentNullException("auditLog");
            }
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            _logService = logService;
            _auditLog = auditLog;
            _repository = repository;
        }

        /// <summary>
        /// Gets a collection of zone ids the current user has permission to.
        /// If the user is an admin, null is returned to ignore permission check.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        public long[] GetPermissionedZonesIdList(IRequestContext context, GroupPermissionType permissionType)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                // Admin? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Administrator)
                {
                    // Null means no filtering for administrators; an empty array would instead
                    // deny every zone.
                    return null;
                }

                var zoneIdCollection = new HashSet<long>();
                var permissionedZoneIdCollection = _repository.GetPermissionedZonesByGroupList(context, permissionType);
                // The override list is fetched and merged for every user who is not an
                // administrator, with no editor check in this method.
                var permissionedOverrideZoneIdCollection = _repository.GetPermissionedZonesByZoneAllEditorsApproveOverride(context);

                // Gather zones the user has access to because of group membership
                foreach (var id in permissionedZoneIdCollection)
                {
                    zoneIdCollection.Add(id);
                }

                // Gather zones the user has access to because of the approve override property                
                foreach (var id in permissionedOverrideZoneIdCollection)
                {
                    zoneIdCollection.Add(id);
                }
                
                // The set drops ids found by both queries, so each zone id appears once in the
                // returned array.
                return zoneIdCollection.ToArray();
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), context, permissionType);
                throw;
            }   
        }

        /// <summary>
        /// This check takes a permission type and applies the override only through the zone's own
        /// flag, and only for editors.
        /// </summary>
        public bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }  
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            try
            {
                // Admin? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Administrator)
                {
                    return true;
                }

                // Editor and AllEditorsApproveOverride? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Editor && zone.AllEditorsApprove)
                {
                    return true;
                }

                // Only zones granted through groups for the requested permission type count here;
                // the override query is not consulted, and the zone's own flag was already tested
                // above.
                var zoneIdCollection = _repository.GetPermissionedZonesByGroupList(context, permissionType);

                return zoneIdCollection.Contains(zone.Id);
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), context, permissionType, zone);
                throw;
            }           
        }

        /// <summary>
        /// Checks a zone-level permission type against the zone's own permission rows, not against
        /// the group-granted zone list that HasAccess uses.
        /// </summary>
        public bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }  
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            try
            {
                // Admin? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Administrator)
                {
                    return true;
                }

                // Editor? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Editor)
                {
                    return true;
                }

                // Gather permissions for this zone - collect them by the permission type to save time.
                var permissions = _repository.GetAllZonePermissionsByAssetId(zone.Id);

                var idCollection = _repository.GetAllUserGroupsByUserId(context.UserId).Select(o => o.Id).ToArray();
                var identifierIdCollection = _repository.GetAllGroupsByUserIdentifier(context.UniqueIdentifier).ToArray();
                // The user's groups come from two lookups, one by user id and one by unique
                // identifier, and are merged into one set; for example, {3, 5} and {5, 9} give {3,
                // 5, 9}.
                var mergedGroupCollection = MergeCollections(idCollection, identifierIdCollection);

                // Finally - filter based on collection
                var selection = permissions.Where(permission => permission.Permission == permissionType && mergedGroupCollection.Contains(permission.UserGroupId));                

                // The user must simply belong to at least one group with permission.
                return selection.Count() > 0;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), context, permissionType, zone);
                throw;
            }            
        }

        public bool DeletePermissionsByGroup(IRequestContext context, Group group)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            try
            {
                // The audit entry is written only when the repository reports a delete; a false
                // result returns false with no audit.
                if (_repository.DeletePermissionsByGroupId(group.Id))
                {
                    // Log!
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Permissions, group.Name);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception exception)
            {
                // Only the group is passed to the error log, not the context.
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), group);
                throw;
            }            
        }

        public bool DeletePermissionsByZone(IRequestContext context, Zone zone)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            try
            {
                // Both deletes always run, the second even when the first returns false; the
                // method returns true and writes the audit entry only when both succeed.
                var groupPermissionsSuccess = _repository.DeleteGroupPermissionsByAsset(PermissionedAsset.Zone, zone.Id);
                var zonePermissionsSuccess = _repository.DeletePermissionsByZoneId(zone.Id);

                if (groupPermissionsSuccess && zonePermissionsSuccess)
                {
                    // Log!
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Permissions, zone.Name);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), zone);
                throw;
            }            
        }

        public bool SavePermissions(IRequestContext context, Zone zone)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }
            // Zero is treated as an unsaved zone: the id is copied onto every permission object
            // below, so it must already exist.
            if (zone.Id == 0)
            {
                throw new ArgumentException("Zone Id must be defined in order to save permissions. If this is a new object, save it first and then call this function", "zone");
            }

            try
            {
                // Update all permission objects, just in case
                foreach (var permission in zone.GroupPermissions)
                {
                    permission.AssetId = zone.Id;
                }
                foreach (var permission in zone.ZonePermissions)
                {
                    permission.ZoneId = zone.Id;
                }

                // Delete group permissions, if fails, skip zone permissions.
                var success = _repository.DeleteGroupPermissionsByAsset(PermissionedAsset.Zone, zone.Id);
                if (success)
                {
                    success = _repository.DeletePermissionsByZoneId(zone.Id);
                }
                else
                {
                    return false;
                }

                // Grant permissions
                if (zone.GroupPermissions.Count() > 0)
                {
                    if (success)
                    {
                        success = _repository.GrantAccess(zone.GroupPermissions.ToList());
                    }
                }
                if (zone.ZonePermissions.Count() > 0)
                {
                    if (success)
                    {
                        success = _repository.AssignZonePermission(zone.ZonePermissions.ToList());
                    }
                }

                // Audit only if successful
                if (success == true)
                {
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Permissions, zone.Name);
                    return true;
                }
                else
                {
                    return false;
                }               
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), zone);
                throw;
            }               
        }

        /// <summary>
        /// Replaces both permission lists on the given zone with the stored rows; it takes no
        /// context and writes no audit entry.
        /// </summary>
        public void LoadPermissions(ref Zone zone)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }
            if (zone.Id == 0)
            {
                throw new ArgumentException("Zone Id must be defined in order to get permissions. If this is a new object, save it first and then call this function", "zone");
            }

            try
            {
                zone.GroupPermissions = _repository.GetAllGroupPermissionsByAssetId(PermissionedAsset.Zone, zone.Id);
                zone.ZonePermissions = _repository.GetAllZonePermissionsByAssetId(zone.Id);
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), zone);
                throw;
            } 
        }

        /// <summary>
        /// Returns the union of the two id arrays as a set, so duplicates collapse and the Contains
        /// test in HasPermission is a hash lookup.
        /// </summary>
        private HashSet<long> MergeCollections(long[] groupIdCollection, long[] groupIdDependentCollection)
        {
            HashSet<long> mergedGroupCollection = new HashSet<long>();

            foreach (var id in groupIdCollection)
            {
                mergedGroupCollection.Add(id);
            }
            foreach (var id in groupIdDependentCollection)
            {
                mergedGroupCollection.Add(id);
            }

            return mergedGroupCollection;
        }
    }
}
