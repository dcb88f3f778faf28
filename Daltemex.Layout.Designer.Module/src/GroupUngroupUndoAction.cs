/*
 * Undo action for grouping zones into a new container or ungrouping them. Zones are stored as
 * paths from IZoneNameResolver, not as references, and each step resolves the parent, the group
 * and the children again from those paths. Undo applies the inverse of the recorded operation and
 * redo repeats it. After each step the paths are read again, so the next step finds the zones
 * where they now sit. Steps must therefore run in strict undo/redo order.
 */
using System;
using System.Linq;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public class GroupUngroupUndoAction : UndoAction
    {
        [NotNull]
        private IZoneNameResolver _ZoneNameResolver;
        /// <summary>
        /// The operation that was originally performed: for Group, undo ungroups and redo groups
        /// again; for Ungroup, the reverse.
        /// </summary>
        private GroupUngroupUndoType _UndoType;
        private string _ParentPath;
        private string _GroupPath;
        private string _GroupName;
        /// <summary>
        /// Paths of the zones moved into or out of the group, kept in the order of the
        /// constructor's childZones.
        /// </summary>
        private string[] _ChildZonePaths;

        public GroupUngroupUndoAction([NotNull] GroupUngroupUndoType undoType,
                                      [NotNull] ContainerZone parent,
                                      [NotNull] ContainerZone group,
                                      [NotNull] BaseZone[] childZones,
                                      [NotNull] IZoneNameResolver zoneNameResolver)
        {
            _ZoneNameResolver = zoneNameResolver;
            _UndoType = undoType;
            _ParentPath = zoneNameResolver.GetPath(parent);
            _GroupPath = zoneNameResolver.GetPath(group);
            // The name is kept so that regrouping recreates the container under the same name.
            _GroupName = group.Name;
            _ChildZonePaths = GetChildZonePaths(childZones);
        }

        [NotNull]
        private string[] GetChildZonePaths([NotNull] BaseZone[] childZones)
        {
            var childZonePaths = childZones.Select(cz => _ZoneNameResolver.GetPath(cz)).ToArray();
            return childZonePaths;
        }

        protected override void UndoCore()
        {
            if (_UndoType == GroupUngroupUndoType.Group)
            {
                Ungroup();
            }
            else
            {
                Group();
            }
        }

        protected override void RedoCore()
        {
            if (_UndoType == GroupUngroupUndoType.Group)
            {
                Group();
            }
            else
            {
                Ungroup();
            }
        }

        private void Group()
        {
            // The children are resolved from their current paths before CreateGroup moves them.
            var childZones = GetChildZones();

            var group = Grouping.CreateGroup(GetParentZone(), _GroupName, childZones);

            // The children now sit in the new group, so their paths are read again; the group's
            // path is stored so that a later Ungroup can find it.
            _ChildZonePaths = GetChildZonePaths(childZones);
            _GroupPath = _ZoneNameResolver.GetPath(group);
        }

        private void Ungroup()
        {
            // Must run before DestroyGroup, while the stored paths still point inside the group.
            var childZones = GetChildZones();

            Grouping.DestroyGroup(GetParentZone(), GetGroupZone());

            _ChildZonePaths = GetChildZonePaths(childZones);
            // The group no longer exists; the path stays null until the next Group sets it.
            _GroupPath = null;
        }

        [NotNull]
        private ContainerZone GetParentZone()
        {
            var zone = _ZoneNameResolver.FindZone(_ParentPath);
            // The `is` test is also false for null, so a path that resolves to nothing throws here
            // as well.
            if (!(zone is ContainerZone))
            {
                throw new Exception(string.Format("Could not resolve parent path '{0}'", _ParentPath));
            }

            return (ContainerZone)zone;
        }

        [NotNull]
        private ContainerZone GetGroupZone()
        {
            var zone = _ZoneNameResolver.FindZone(_GroupPath);
            if (!(zone is ContainerZone))
            {
                throw new Exception(string.Format("Could not resolve group path '{0}'", _GroupPath));
            }

            return (ContainerZone)zone;
        }

        [NotNull]
        private BaseZone[] GetChildZones()
        {
            // A path that resolves to nothing yields a null entry here; this method does not check
            // for it.
            var childZones = _ChildZonePaths.Select(path => _ZoneNameResolver.FindZone(path)).ToArray();
            return childZones;
        }

        public override string ToString()
        {
            // After an ungroup _GroupPath is null, which string.Format renders as empty text.
            var detailsText = string.Format(": Parent Path={0}, Group Path={1}, Group Name={2}", _ParentPath, _GroupPath, _GroupName);

            switch (_UndoType)
            {
                case GroupUngroupUndoType.Group:
                    return "Group" + detailsText;

                case GroupUngroupUndoType.Ungroup:
                    return "Ungroup" + detailsText;

                default:
                    return "Group/Ungroup" + detailsText;
            }
        }
    }
}
