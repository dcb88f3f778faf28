/*
 * Enumerations for the processing type and for how StopProcess ends a process.
 */
namespace Daltemex.ErrorHandling.IReport
{
    internal enum ProcessingType
    {
        Unknown,
        Report,
        Restart,
    }

    internal enum ExitOption
    {
        WaitForExit,
        Kill,
    }
}
