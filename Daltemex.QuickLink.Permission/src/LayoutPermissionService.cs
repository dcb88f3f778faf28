/*
 * Works out which layout ids the requesting user may use, and whether one given layout is among
 * them. Administrators skip every check: the id query returns null, meaning no filter, and the
 * single check returns true. Other users get the layouts granted through their groups and, for
 * editors only, the layouts reached through the zone all-editors-approve override, combined into
 * one list. Any failure is logged with the call's arguments and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.Permission
{
    public class LayoutPermissionService : ILayoutPermissionService
    {
        private ILogService _logService;
        private ILayoutPermissionRepository _repository;

        /// <summary>
        /// Null dependencies are refused here, so every method can use both fields without further
        /// checks.
        /// </summary>
        public LayoutPermissionService(ILogService logService, ILayoutPermissionRepository repository)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            _logService = logService;
            _repository = repository;
        }

        public long[] GetPermissionedLayoutIdsByRequestContext(IRequestContext context)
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
                    // Null, not an empty array, is the administrator signal; callers must read it
                    // as no restriction rather than no layouts.
                    return null;
                }

                // A set keeps each id once when the group list and the override list both return
                // it; for example, group ids {4, 7} and override ids {7, 9} give {4, 7, 9}.
                var layoutIdCollection = new HashSet<long>();
                var idCollection = _repository.GetPermissionedLayoutsByGroupList(context);

                foreach (var id in idCollection)
                {
                    layoutIdCollection.Add(id);
                }

                if (context.UserPermissionLevel == PermissionLevel.Editor)
                {
                    var zoneLayoutIdCollection = _repository.GetPermissionedLayoutsByZoneAllEditorsApproveOverride(context);

                    // Eliminate duplicates by merging into the set
                    foreach (var id in zoneLayoutIdCollection)
                    {
                        layoutIdCollection.Add(id);
                    }
                }

                return layoutIdCollection.ToArray();
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), context);
                throw;
            }           
        }

        public bool HasPermission(IRequestContext context, GroupPermissionType permissionType, Layout layout)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }

            try
            {
                // Admin? No permission check required.
                if (context.UserPermissionLevel == PermissionLevel.Administrator)
                {
                    return true;
                }

                // Administrators have already returned above, so this call does not yield null
                // here and Contains can be applied directly.
                var layoutIdCollection = GetPermissionedLayoutIdsByRequestContext(context);
                return layoutIdCollection.Contains(layout.Id);
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), context, permissionType, layout);
                throw;
            }
        }
    }
}
