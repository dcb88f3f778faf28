using System;
using System.Collections.Generic;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>The progress of a file sent to or fetched from the data server (Progress from 0 to 1).</summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(BackboneDataItem item, double progress, object userState)
        {
            Item = item;
            Progress = progress;
            UserState = userState;
        }

        public BackboneDataItem Item { get; private set; }

        public double Progress { get; private set; }

        public object UserState { get; private set; }
    }

    /// <summary>The end of a file sent to or fetched from the data server.</summary>
    public class TransmissionCompletedEventArgs : EventArgs
    {
        public TransmissionCompletedEventArgs(BackboneDataItem item, bool cancelled, TransportError error)
        {
            Item = item;
            Cancelled = cancelled;
            Error = error;
        }

        public BackboneDataItem Item { get; private set; }

        public bool Cancelled { get; private set; }

        public TransportError Error { get; private set; }

        /// <summary>True when the file went through whole: neither cancelled nor failed.</summary>
        public bool Succeeded
        {
            get { return !Cancelled && Error == TransportError.None; }
        }
    }

    /// <summary>The end of an operation the connection ran for the caller (the caller's user state comes back).</summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        public OperationCompletedEventArgs(Exception operationError, bool cancelled, object userState)
        {
            OperationError = operationError;
            Cancelled = cancelled;
            UserState = userState;
        }

        /// <summary>Why the operation failed; null when it succeeded.</summary>
        public Exception OperationError { get; private set; }

        public bool Cancelled { get; private set; }

        public object UserState { get; private set; }
    }

    /// <summary>The end of an export: the file written (in the connection's cache folder) when it succeeded.</summary>
    public class ExportOperationCompletedEventArgs : OperationCompletedEventArgs
    {
        public ExportOperationCompletedEventArgs(string filename, Exception operationError, bool cancelled, object userState)
            : base(operationError, cancelled, userState)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }
    }

    /// <summary>The end of a copy, move or promotion: the items and folders it made at the target.</summary>
    public class ItemsOperationCompletedEventArgs : OperationCompletedEventArgs
    {
        public ItemsOperationCompletedEventArgs(IEnumerable<BackboneDataItem> items, IEnumerable<BackboneDataFolder> folders, Exception operationError, bool cancelled, object userState)
            : base(operationError, cancelled, userState)
        {
            Items = items;
            Folders = folders;
        }

        public IEnumerable<BackboneDataItem> Items { get; private set; }

        public IEnumerable<BackboneDataFolder> Folders { get; private set; }
    }

    /// <summary>The error of a copy, move or promotion that failed for some of its items and folders.</summary>
    public class ItemsOperationError : Exception
    {
        public ItemsOperationError(string message, IEnumerable<BackboneDataItem> failedItems, IEnumerable<BackboneDataFolder> failedFolders, IEnumerable<string> errors)
            : base(message)
        {
            FailedItems = new List<BackboneDataItem>(failedItems);
            FailedFolders = new List<BackboneDataFolder>(failedFolders);
            Errors = new List<string>(errors);
        }

        public IList<BackboneDataItem> FailedItems { get; private set; }

        public IList<BackboneDataFolder> FailedFolders { get; private set; }

        /// <summary>One text per failure.</summary>
        public IList<string> Errors { get; private set; }
    }

    /// <summary>A stage and step of a workspace import or export, or an error or warning it met.</summary>
    public class BackboneConnectionOperationProgressEventArgs : EventArgs
    {
        public BackboneConnectionOperationProgressEventArgs(ImportExportProgress.Stage stage, ImportExportProgress.Step step, int currentStep, int totalSteps, object userState)
        {
            StageInfo = ImportExportProgress.GetStageResourceString(stage);
            StepInfo = ImportExportProgress.GetStepResourceString(step);
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            UserState = userState;
        }

        public BackboneConnectionOperationProgressEventArgs(string error, string warning, object userState)
        {
            Error = error;
            Warning = warning;
            UserState = userState;
        }

        public string StageInfo { get; private set; }

        public string StepInfo { get; private set; }

        public int CurrentStep { get; private set; }

        public int TotalSteps { get; private set; }

        public string Error { get; private set; }

        public string Warning { get; private set; }

        public object UserState { get; private set; }

        public bool HasErrorsOrWarnings
        {
            get { return !string.IsNullOrEmpty(Error) || !string.IsNullOrEmpty(Warning); }
        }
    }

    /// <summary>A thumbnail made for a file item: the item and the thumbnail's item.</summary>
    public class ThumnailGenerationEventArgs : EventArgs
    {
        public ThumnailGenerationEventArgs(BackboneDataItem dataItem, BackboneDataItem thumbnailDataItem)
        {
            DataItem = dataItem;
            ThumbnailDataItem = thumbnailDataItem;
        }

        public BackboneDataItem DataItem { get; private set; }

        public BackboneDataItem ThumbnailDataItem { get; private set; }
    }
}
