/*
 * Severity of a script log message: debug output or failure.
 */
namespace Daltemex.ScriptClientExtension
{
    public enum ScriptLogMessageType
    {
        DebugMessage,
        Fail
    }
}
