/*
 * Holds plain enumerations with no behavior. Their values take default numbering from zero in
 * declaration order, so inserting or reordering entries changes any integer value stored or
 * compared elsewhere.
 */
namespace Daltemex.Moxie.DSConfiguration.Utils
{
    public enum CacheMoveOperationProgress
    {
        /// <summary>
        /// Get Files From OldLocation
        /// </summary>
        GetFilesFromOldLocation,
        StoppingDataServerService,
        CheckingFilesToBeMoved,
        EstimateWorkCompleted,
        ConnectingToDatabase,
        RetrievingRecords,
        UpdateRecordsAndMoveFiles
    }

    public enum MoxieInstallationType
    {
        Enterprise,

        Commercial
    }

    public enum MoxieServiceRestartOptions
    {
        FULL_Install,
        ADP,
       none
    }
}
