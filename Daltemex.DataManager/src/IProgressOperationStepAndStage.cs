using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Progress information of an operation that runs in stages and steps.
    /// </summary>
    public interface IProgressOperationStepAndStage : INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the operation whose progress is reported.
        /// </summary>
        Guid OperationGuid { get; }

        string StageInfo { get; }

        string StepInfo { get; }

        /// <summary>
        /// The value is passed through INotifyPropertyChanged so bound views update as it changes.
        /// </summary>
        double Progress { get; }

        void Close();

        ObservableCollection<string> Errors { get; }

        ObservableCollection<string> Warnings { get; }
    }
}
