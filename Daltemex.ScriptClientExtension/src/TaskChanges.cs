/*
 * Kinds of change a script task definition can show, including unparseable definitions.
 */
namespace Daltemex.ScriptClientExtension
{
    public enum TaskChanges
    {
        None,
        CouldNotParseTaskDefinition,
        RunModeChanged,
        ScriptLocatorChanged,
        ScriptLocatorAndRunModeChanged,
        Other
    }
}
