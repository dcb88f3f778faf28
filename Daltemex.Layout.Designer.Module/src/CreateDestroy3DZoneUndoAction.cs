/*
 * Undo entry for creating or ungrouping a 3D scene zone. It stores the parent, scene and child
 * paths plus the scene name, and looks zones up again through the resolver whenever it runs. The
 * recorded undo type decides which direction undo and redo take.
 */
using System;
using Daltemex.Presentation.Zones;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
    public class CreateDestroy3DZoneUndoAction : UndoAction
    {
        private IZoneNameResolver _zoneNameResolver;
        private Manipulate3DZoneUndoType _undoType;
        private string _parentPath;
        private string _scenePath;
        private string _sceneName;
        private string _childZonePath;


        /// <summary>
        /// Only paths and the scene name are kept; the parent zone is used just to record its path.
        /// </summary>
        public CreateDestroy3DZoneUndoAction(Manipulate3DZoneUndoType undoType, ContainerZone parent, BaseZone scene, string scenePath, string childZonePath, IZoneNameResolver zoneNameResolver)
        {
            _zoneNameResolver = zoneNameResolver;
            _undoType = undoType;
            _parentPath = zoneNameResolver.GetPath(parent);
            _scenePath = scenePath;
            _sceneName = scene.Name;
            _childZonePath = childZonePath;
        }

        public override string ToString()
        {
            var basicInfo = String.Format(": Parent Path={0}, Scene Path={1}", _parentPath, _scenePath);
            switch (_undoType)
            {
                case Manipulate3DZoneUndoType.CreateScene:
                    return "Create 3DZone" + basicInfo;
                case Manipulate3DZoneUndoType.Decompose:
                    return "Destroy 3DZone" + basicInfo;
            }
            return "3DZone manipulation";
        }

        /// <summary>
        /// Undoing a CreateScene decomposes the scene. Any other undo type is treated as a
        /// decompose, so undoing it recreates the scene.
        /// </summary>
        protected override void UndoCore()
        {
            if (_undoType == Manipulate3DZoneUndoType.CreateScene)
                Decompose();
            else
                Create();
        }

        protected override void RedoCore()
        {
            if (_undoType == Manipulate3DZoneUndoType.CreateScene)
                Create();
            else
                Decompose();
        }

        /// <summary>
        /// Groups the zone at the child path into a new 3D zone, named with the stored scene name.
        /// </summary>
        private void Create()
        {
            Helper3DZone.Create3DZone(_zoneNameResolver.FindZone(_childZonePath), _sceneName);
        }

        /// <summary>
        /// The zone found at the scene path is passed on as a SceneZone; a zone of another kind is
        /// passed as null.
        /// </summary>
        private void Decompose()
        {
            Helper3DZone.Ungroup3DZone(_zoneNameResolver.FindZone(_scenePath) as SceneZone);
        }
    }
}
