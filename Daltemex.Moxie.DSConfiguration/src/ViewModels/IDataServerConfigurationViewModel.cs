/*
 * Defines the steps of a move operation and a set of result values that reuse the steps' integer
 * values.
 */
using Daltemex.Backbone.Data;
using Daltemex.LoginLibrary;
using Daltemex.Moxie.DSConfiguration.Utils;
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    internal enum MoveTaskEnum
    {
        /// <summary>
        /// Declared order gives the values 0 to 3.
        /// </summary>
        EstimateWork, StopService, CheckSpaceRequirements, UpdateDbAndMoveFiles
    };

    internal enum MoveTaskResultEnum
    {
        ServicesStopped = MoveTaskEnum.EstimateWork, EstimateWorkDone = MoveTaskEnum.StopService,
        CheckedSpaceRequirements = MoveTaskEnum.CheckSpaceRequirements, UpdatedDbAndMovedFiles = MoveTaskEnum.UpdateDbAndMoveFiles
    };
}
