/*
 * Designer modes: creating or linking points, selection and testing.
 */
namespace Daltemex.MapBuilder
{
    public enum DesignerState
    {
        CreateInterestPoints,
        CreatePathPoints,
        LinkExistingPoints,
        AddPathPointsAndLink,
        AddInterestPointsAndLink,
        SelectMode,
        TestMode
    }
}
