/*
 * Checks whether the zip archive at a path holds at least one entry whose name has a parseable
 * 36-character GUID immediately before ".FolderItem". Validate runs the check as a background task
 * and reports the result only through ValidationCompleted, while SyncValidate blocks and returns a
 * bool without raising the event. Both share _CancellationToken, and Cancel signals and discards
 * _TokenSource, so a cancel can also stop a synchronous run that started while an asynchronous one
 * was pending. A missing path, a cancel or a failure while reading the archive all end as invalid.
 */
using System;
using System.IO;
using Ionic.Zip;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.ZipUtil
{
    public class ZipFileValidator
    {
        #region Constructors

        /// <summary>
        /// Do not use!
        /// </summary>
        private ZipFileValidator() { }

        /// <summary>
        /// Stores the path without checking it; the checks run during validation.
        /// </summary>
        public ZipFileValidator(string filePath)
        { 
            this.FilePath = filePath;
        }

        #endregion

        #region Properties

        public string FilePath { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns at once; the outcome arrives later through ValidationCompleted on the
        /// continuation's thread.
        /// </summary>
        public void Validate()
        {
            InternalDoValidate();
        }

        /// <summary>
        /// Blocks until the check ends and raises no event.
        /// </summary>
        public bool SyncValidate()
        {
            return InternalSyncValidate();
        }

        public void Cancel()
        {
            InternalDoCancel();
        }
        #endregion

        #region Fields

        /// <summary>
        /// Created by Validate and cleared by Cancel; the token is kept separately and outlives the
        /// source.
        /// </summary>
        private CancellationTokenSource _TokenSource;
        private CancellationToken _CancellationToken;

        #endregion

        #region Events

        /// <summary>
        /// Forwards subscriptions to the private event that OnValidationCompleted raises.
        /// </summary>
        public event EventHandler<ZipValidationEventArgs> ValidationCompleted
        {
            add { this._ValidationCompleted += value; }
            remove { this._ValidationCompleted -= value; }
        }

        private event EventHandler<ZipValidationEventArgs> _ValidationCompleted;
        #endregion

        #region Helper Methods

        /// <summary>
        /// Synchronous call to validate archive.
        /// </summary>
        /// <returns>true if archive is valid. False otherwise.</returns>
        private bool InternalSyncValidate()
        {
            bool valid = false;

            // With no pending asynchronous run, the synchronous run cannot be cancelled; otherwise
            // it reuses that run's token.
            if (this._TokenSource == null)
            {
                this._CancellationToken = CancellationToken.None;
            }

            // The task is created without the token, so a cancellation thrown inside
            // ValidationWork faults the task instead of cancelling it.
            Task<ZipValidationEventArgs> task = new Task<ZipValidationEventArgs>(() =>
            {
                return ValidationWork(this.FilePath);
            });

            try
            {
                task.Start();
                // WaitAny does not throw for a faulted task; the exception surfaces when
                // task.Result is read below, wrapped in AggregateException.
                Task.WaitAny(new Task<ZipValidationEventArgs>[] { task });

                // The result is null when the path is empty or no file exists there, so valid
                // stays false.
                if (task.Result != null)
                {
                    valid = task.Result.IsValid;
                }
            }
            catch (ObjectDisposedException)
            {
                //Do nothing on cancel
                valid = false;
            }
            catch (AggregateException)
            {
                //Do nothing on cancel
                valid = false;
            }

            // Any cancellation or failure caught above gives false.
            return valid;
        }

        /// <summary>
        /// Do not call directly. Called by Validate() to do the actual work.
        /// </summary>
        private void InternalDoValidate()
        {
            // Repeated Validate calls share one source, so a single Cancel stops them all; after a
            // Cancel, the next call gets a fresh source.
            if(this._TokenSource == null)
            {
                this._TokenSource = new CancellationTokenSource();
                this._CancellationToken = this._TokenSource.Token;
            }
			

			Task<ZipValidationEventArgs> task = this.BuildValidationTask(this.FilePath);

			if (task != null)
			{
				task.Start();
			}
        }

  
        private void InternalDoCancel()
        {
            // The stored _CancellationToken is left in place, so work already running still sees
            // the cancellation after the source is disposed.
            if(this._TokenSource != null)
            {
                this._TokenSource.Cancel(); 
                this._TokenSource.Dispose();
                this._TokenSource = null;
            }
           
        }

        /// <summary>
        /// Builds a validation task and hooks it up to events.
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        private Task<ZipValidationEventArgs> BuildValidationTask(string zipFilePath)
        {
            // Because the work throws using the same token the task was created with, a cancel
            // moves the task to Canceled rather than Faulted.
            Task<ZipValidationEventArgs> task = new Task<ZipValidationEventArgs>(() =>
            {
                return ValidationWork(zipFilePath);
            }, this._CancellationToken);

           

            // Builds the failure event for a faulted run, using the first inner exception's
            // message, such as an archive read error.
            Action<Task<ZipValidationEventArgs>> failedValidationAction = new Action<Task<ZipValidationEventArgs>>((validationTask) =>
            {
                string extendedMessage = string.Empty;
                ZipValidationEventArgs args = null;
                if (validationTask == null)
                {
                    extendedMessage = "Invalid Continuation";
                    args = new ZipValidationEventArgs(false, this.FilePath, extendedMessage);                 
                }
                else 
                {
                    AggregateException ex = validationTask.Exception;
                    if (ex != null && ex.InnerException != null)
                    {
                        extendedMessage = ex.InnerException.Message;
                    }
                    args = new ZipValidationEventArgs(false, this.FilePath, extendedMessage);
                }

                OnValidationCompleted(args);
                return;
            });

            Action<Task<ZipValidationEventArgs>> cancelledValidatioAction = new Action<Task<ZipValidationEventArgs>>((validationTask) =>
            {
                string extendedMessage = "Cancelled";
                // A cancelled task has no Exception, so the message normally stays "Cancelled".
                AggregateException ex = validationTask.Exception;
                if (ex != null && ex.InnerException != null)
                {
                    extendedMessage = ex.InnerException.Message;
                }
                ZipValidationEventArgs args = new ZipValidationEventArgs(false, this.FilePath, extendedMessage);

                OnValidationCompleted(args);
                return;
            });

            task.ContinueWith(new Action<Task<ZipValidationEventArgs>>((ante) =>
            {
                // A run that completes with a null result, for example a file that does not exist,
                // is reported as invalid with an empty message.
                OnValidationCompleted(ante.Result ?? new ZipValidationEventArgs(false, this.FilePath, string.Empty));
                return;
            }), TaskContinuationOptions.OnlyOnRanToCompletion);


            // This continuation is registered with the token, so after a cancel it is itself
            // cancelled and only the OnlyOnCanceled one below runs; for a plain fault it is the
            // only one that fires.
            task.ContinueWith(new Action<Task<ZipValidationEventArgs>>((ante) =>
            {
                failedValidationAction(ante);
                return;
            }), this._CancellationToken, TaskContinuationOptions.NotOnRanToCompletion, TaskScheduler.Default);

            // Handles runs stopped by Cancel, which end as Canceled through
            // ThrowIfCancellationRequested.
            task.ContinueWith(new Action<Task<ZipValidationEventArgs>>((ante) =>
            {
                cancelledValidatioAction(ante);
                return;
            }), TaskContinuationOptions.OnlyOnCanceled);

            return task;
        }

        private ZipValidationEventArgs ValidationWork(string zipFilePath)
        {
            ZipValidationEventArgs rtnArgs = null;

            // A cancel issued before the work begins stops it before any file access.
            this._CancellationToken.ThrowIfCancellationRequested();

            if (ValidateFilePath(zipFilePath))
            {
                bool valid = OpenZipFileAndEnumerate(zipFilePath);
                // A readable archive with no matching entry gives false here and is still reported
                // as a completed run.
                rtnArgs = new ZipValidationEventArgs(valid, zipFilePath, string.Empty);
            }
                
            return rtnArgs;
        }

        /// <summary>
        /// Check that path is not empty/null and a file is at location.
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        private static bool ValidateFilePath(string zipFilePath)
        {
            bool rtnValid = true;
            if (String.IsNullOrEmpty(zipFilePath))
            {
                return false;
            }
            // File.Exists is false for directories and for paths that cannot be accessed.
            rtnValid = File.Exists(zipFilePath);

            return rtnValid;
        }

        private bool OpenZipFileAndEnumerate(string zipFilePath)
        {
            using (ZipFile zipFile = new ZipFile(zipFilePath))
            {
                // The first matching entry ends the scan with true; an empty archive or one with
                // no match returns false.
                foreach (ZipEntry entry in zipFile.Entries)
                {
                    // The token is checked for each entry, so a cancel interrupts a long
                    // enumeration between entries.
                    this._CancellationToken.ThrowIfCancellationRequested();
                    string fileName = entry.FileName;

                    if (CheckWorkspaceFileHasValidContents(fileName))
                    {
                        return true;
                    }
              
                }
            }

            return false;

        }

        private bool CheckWorkspaceFileHasValidContents(string fileName)
        {
            bool rtnResult = false;

            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
   
            //Check for .FolderItem
            int folderItemIndex = fileName.IndexOf(".FolderItem", StringComparison.InvariantCultureIgnoreCase);
            // Only the first occurrence counts, matched case-insensitively, so ".folderitem" also
            // matches.
            if(folderItemIndex == -1)
            {
                return false;
            }

            //GUIDs are going to be the first 36 characters. Make sure we don't substring with bad index.
            int index = folderItemIndex - 36;
            // For "x/" followed by a 36-character GUID and ".FolderItem", the suffix is found at
            // 38, giving a start of 2; a name with fewer than 36 characters before the suffix
            // fails.
            if(index < 0)
            {
                return false;
            }

            Guid newGuid;
            string guid = fileName.Substring(index, 36);
            // Exactly 36 characters must parse as a GUID, which fits the hyphenated form.
            rtnResult = Guid.TryParse(guid, out newGuid);

            return rtnResult;
        }

        /// <summary>
        /// Handles event raising. 
        /// </summary>
        /// <param name="validationResult"></param>
        private void OnValidationCompleted(ZipValidationEventArgs validationResult)
        {
            // The local copy keeps an unsubscribe between the null check and the call from causing
            // a null call.
            EventHandler<ZipValidationEventArgs> validationHandler = _ValidationCompleted;

            if (validationHandler != null)
            {
                validationHandler(this, validationResult);
            }
        }
        #endregion

    }

    /// <summary>
    /// EventArgs for raising validation complete events.
    /// </summary>
    public class ZipValidationEventArgs : EventArgs
    {
        private ZipValidationEventArgs() { }

        /// <summary>
        /// ExtendedMessage is empty for a completed run, holds the exception message for a failed
        /// run, and is "Cancelled" for a cancelled one.
        /// </summary>
        public ZipValidationEventArgs(bool isValid, string filePath, string extendedMessage) 
        {
            this.IsValid = isValid;
            this.FilePath = filePath;
            this.ExtendedMessage = extendedMessage;
        }

        public bool IsValid { get; private set; }

        public string FilePath { get; private set; }

        public string ExtendedMessage { get; private set; }
    }
}
