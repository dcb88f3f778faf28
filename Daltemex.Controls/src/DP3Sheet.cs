/*
 * Holds two named integer limits for rows and columns.
 */
namespace Daltemex.Controls
{
    public enum DP3Sheet
    {
        MaxRows = 1000,
        MaxColumns = 200
    }
}
