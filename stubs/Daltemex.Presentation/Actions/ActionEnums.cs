// Stand-in for the layout engine's action kinds (Daltemex.Presentation.Actions): the names the designers use.
namespace Daltemex.Presentation.Actions
{
    public enum NumericalManipulations
    {
        AbsoluteValue,
    }

    public enum StringManipulation
    {
        Concatenate,
        Insert,
        Remove,
        Replace,
        ReplaceCaptureGroups,
        Substring,
    }
}
