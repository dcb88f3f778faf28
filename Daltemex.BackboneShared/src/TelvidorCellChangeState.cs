/*
 * Change state of a cell; Add is 0, so default(TelvidorCellChangeState) means Add.
 */
namespace Daltemex.BackboneShared
{
    public enum TelvidorCellChangeState
    {
        Add = 0,
        Delete = 1,
        Modify = 2,
        None = 3
    }
}
