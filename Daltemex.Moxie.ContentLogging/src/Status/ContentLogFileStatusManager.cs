/*
 * Renames content log files on disk to move them to a new stage, by swapping the one-character
 * prefix in front of the guid in each file name. TryUpdateStatus calls TryUpdateStatusSingle for
 * each path. That method validates the input, asks StatusConverter for the new name, keeps the
 * directory and extension, and hands the rename to FileStatusManager.UpdateStatusSingle. The
 * overwrite flag fixed at construction decides whether an existing file at the target name is
 * deleted or makes that rename fail. Status and guid reading come from the inherited
 * ContentLogFileStatusReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using Daltemex.Moxie.ContentLogging.Storage.FileSystem;
namespace Daltemex.Moxie.ContentLogging.Status
{
    public class ContentLogFileStatusManager : ContentLogFileStatusReader, IContentLogFileStatusManager, IContentLogFileStatusReader
    {
        /// <summary>
        /// When true, a file already at the target name is deleted before the move. When false,
        /// that case throws and is reported as an error for that path.
        /// </summary>
        private readonly bool _CanOverWrite;
        /// <summary>
        /// This is a separate converter instance, because the base class keeps its own converter
        /// private.
        /// </summary>
        private readonly IStatusConverter _StatusConverter = new StatusConverter();

        public ContentLogFileStatusManager(bool canOverwrite)
        {
            _CanOverWrite = canOverwrite;
        }

        /// <summary>
        /// Returns true only when every path was renamed; newPaths then has one entry per input in
        /// input order and errors is null. If some paths fail, it returns false, newPaths holds
        /// only the successful new paths (no longer aligned with itemPaths), and errors holds each
        /// failure's messages. If none succeed, newPaths is null and errors holds one generic
        /// message.
        /// </summary>
        public bool TryUpdateStatus(string[] itemPaths, ContentLogStatus toStatus, out string[] newPaths,
            out string[] errors)
        {
            if (itemPaths == null)
            {
                newPaths = null;
                errors = new string[] {"itempaths is null"};
                return false;
            }
            if (itemPaths.Count() <= 0)
            {
                newPaths = null;
                errors = new string[] { "itempaths must not be empty" } ;
                return false;
            }
            var newPathsToReturn = new List<string>();
            // Starts empty rather than null so that Concat can append each failure's messages.
            errors = new string[0];
            bool success;
            foreach (var itemPath in itemPaths)
            {
                string newSinglePath;
                string[] singleErrors;
                success = TryUpdateStatusSingle(itemPath, toStatus, out newSinglePath, out singleErrors);
                if (!success)
                {
                    errors = errors.Concat(singleErrors).ToArray();
                }
                else
                {
                    newPathsToReturn.Add(newSinglePath);
                }
            }
            // Reached when every path failed, and the per-path messages gathered above are
            // discarded here.
            if (newPathsToReturn.Count <= 0)
            {
                newPaths = null;
                errors = new string[] {"unknown error in update singlestatus"};
                return false;
            }
            if (errors.Count() != 0)
            {
                newPaths = newPathsToReturn.ToArray();
                return false;
            }
            errors = null;
            newPaths = newPathsToReturn.ToArray();
            return true;
        }

        /// <summary>
        /// Each failure, including exceptions from the file system, comes back as false with a
        /// message, so one bad path does not stop the loop in TryUpdateStatus.
        /// </summary>
        private bool TryUpdateStatusSingle(string itemPath, ContentLogStatus toStatus, out string newPath,
            out string[] errors)
        {
            try
            {
                if (itemPath == null)
                {
                    newPath = null;
                    errors = new string[] {"item path is null"};
                    return false;
                }
                if (toStatus == ContentLogStatus.None)
                {
                    newPath = null;
                    errors = new string[] {"contentlogstatus cannot be none"};
                    return false;
                }
                if (!File.Exists(itemPath))
                {
                    newPath = null;
                    errors = new string[] { "the itempath does not exist" };
                    return false;
                }

                // Only the last extension is removed, so what remains must be a bare or
                // single-prefixed guid. A name such as guid.ContentLog.Zip leaves guid.ContentLog,
                // which StatusConverter does not recognise, and that leads to the error below.
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(itemPath);
                // Example: "~" plus a guid with toStatus SuccessfulBatchUnpack becomes "{" plus
                // the guid. A name not shaped as a guid gives null.
                var newFileNameNoExtension = _StatusConverter.ModifyAppendPrefix(fileNameWithoutExtension, toStatus);
                if (string.IsNullOrEmpty(newFileNameNoExtension))
                {
                    errors = new string[] {"unable to modify or append extension"};
                    newPath = null;
                    return false;
                }

                var directory = Path.GetDirectoryName(itemPath);
                var extension = Path.GetExtension(itemPath);
                // The new path keeps the original directory part, which may be empty for a bare file name.
                var newFullPath = Path.Combine(directory ?? string.Empty,
                    newFileNameNoExtension + extension);
                // Throws FileNotFoundException if the source vanished after the check above, or
                // InvalidOperationException when the target exists and overwriting is off. The
                // catch below turns both into errors.
                FileStatusManager.UpdateStatusSingle(itemPath, newFullPath, _CanOverWrite);
                newPath = newFullPath;
                errors = null;
                return true;
            }
            catch (Exception ex)
            {
                newPath = null;
                // ToString keeps the exception type and stack trace in the message.
                errors = new string[] {ex.ToString()};
                return false;
            }
        }
    }
}
