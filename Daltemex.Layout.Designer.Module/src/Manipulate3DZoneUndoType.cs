/*
 * Undo kinds for 3D zone manipulation: scene creation or decomposition.
 */
namespace Daltemex.Presentation.Design
{
    public enum Manipulate3DZoneUndoType {
        CreateScene,
        Decompose
    }
}
