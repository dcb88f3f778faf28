/*
 * Lists the stages of a studio upgrade, from detecting the agent to starting the studio.
 */
namespace Daltemex.StudioUpgradeMonitor
{
    enum StudioUpgradeStage
    {
        DetectAgentRunningStatus,
        ShuttingDownServices,
        Installing,
        InstallCompleted,
        StartingStudio
    }
}
