/*
 * Names five editor kinds with fixed values zero through four.
 */
namespace Daltemex.Controls
{
    public enum EditorType
    {
        TextBox = 0,
        ComboBox = 1,
        NumericUpDown = 2,
        Button = 3,
        ExtendedEdit = 4
    }
}
