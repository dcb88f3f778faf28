/*
 * Holds two sheet size limits as enum values: 1000 rows and 200 columns.
 */
namespace Daltemex.DataManager
{
    public enum DP3Sheet
    {
        MaxRows = 1000,
        MaxColumns = 200
    }
}
