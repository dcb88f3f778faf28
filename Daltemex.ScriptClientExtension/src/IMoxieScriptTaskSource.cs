/*
 * Script task source contract: start or stop monitoring and accept three sheet offsets.
 */
namespace Daltemex.ScriptClientExtension
{
    public interface IMoxieScriptTaskSource
    {
        void StartMonitoring();

        void StopMonitoring();

        void UpdateApplicationSheetOffsets(int sheetOffset, int columnOffset, int rowOffset);
    }
}
