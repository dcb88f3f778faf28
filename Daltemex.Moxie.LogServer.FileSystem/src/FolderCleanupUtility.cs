using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Utility class used to remove files and folders that have been expired based on criteria.
    /// </summary>
    public sealed class FolderCleanupUtility
    {
        /// <summary>
        /// Constructs a new, empty instance of FolderCleanupUtility.
        /// </summary>
        internal FolderCleanupUtility()
        {
        }

        /// <summary>
        /// Recursively cleans up a directory of its subdirectories.
        /// Cleanup criteria are determined using the <see cref="IsReadyForDelete(string,System.DateTime)" /> method.
        /// </summary>
        /// <param name="folderPath">The directory to loop through and clean up.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="ArgumentException">When the folderPath is not supplied.</exception>
        /// <exception cref="ArgumentNullException">When the folderPath is not supplied.</exception>
        public void CleanUpFolder(string folderPath, CancellationToken cancellationToken)
        {
            if(null == folderPath)
            {
                throw new ArgumentNullException("folderPath");
            }
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException("folderPath required", "folderPath");
            }
            if (cancellationToken != CancellationToken.None)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
                DirectoryInfo[] folders = dirInfo.GetDirectories();
                DirectoryInfo folder = null;

                // Subfolders are walked from the last index back to the first, and each one is
                // emptied recursively before it is tested, so a chain of empty dated folders can
                // be removed from the bottom up in a single call.
                int maxindex = folders.Count() - 1;

                for (int i = maxindex; i >= 0; i--)
                {
                    if (cancellationToken != CancellationToken.None)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    folder = folders[i];
                    CleanUpFolder(folder.FullName, cancellationToken);
                    // The test runs after the recursive call, so a parent counts as empty only
                    // once its own emptied children have already been deleted.
                    if (IsReadyForDelete(folder.FullName))
                    {
                        folder.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether a folder is eligible for removal.
        /// </summary>
        /// <param name="folderPath">The directory that we're checking to see if it's eligible for removal.</param>
        /// <returns>
        /// <c>true</c> if the directory is ready to be cleaned up; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">When the folderPath is not supplied.</exception>
        /// <exception cref="ArgumentNullException">When the folderPath is not supplied.</exception>
        public bool IsReadyForDelete(string folderPath)
        {
            return IsReadyForDelete(folderPath, DateTime.UtcNow);
        }
        
        /// <summary>
        /// Determines whether a folder is eligible for removal.
        /// </summary>
        /// <param name="folderPath">The directory that we're checking to see if it's eligible for removal.</param>
        /// <param name="currentDateTime">The date and time that should be used to compare against.</param>
        /// <returns>
        /// <c>true</c> if the directory is ready to be cleaned up; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">When the folderPath is not supplied.</exception>
        /// <exception cref="ArgumentNullException">When the folderPath is not supplied.</exception>
        internal bool IsReadyForDelete(string folderPath, DateTime currentDateTime)
        {
            if (null == folderPath)
            {
                throw new ArgumentNullException("folderPath");
            }
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException("folderPath required", "folderPath");
            }

            currentDateTime = currentDateTime.ToUniversalTime();

            if (!Directory.Exists(folderPath))
            {
                //can't delete what's not there...
                return false;
            }
            // The path is split on backslashes only, and the first segment (usually the drive or
            // root) is dropped; paths with forward slashes give a single segment and no date.
            string[] folders = folderPath.Split('\\').Skip(1).ToArray();

            var folderNames = new System.Collections.Generic.List<int>();
            // Segments are read from the deepest up and stop at the first one that is not an
            // integer, keeping at most four, so "...\Logs\2016\3\7\14" yields 2016, 3, 7, 14 once
            // reversed.
            for (int i = folders.Length - 1; i >= 0; i--)
            {
                var folder = folders[i];
                var number = 0;
                if (!int.TryParse(folder, out number))
                {
                    break;
                }
                folderNames.Add(number);
                if (folderNames.Count == 4)
                {
                    break;
                }
            }
            folderNames.Reverse();
            var arguments = folderNames.ToArray();

            DateTime lastReceived;
            bool canTell = TryGetLastUsableDateTime(arguments, out lastReceived);
            // A folder is kept until two minutes after the end of the period it names; for
            // ...\2016\3 that is until 2016-04-01 00:01:59.999 UTC.
            if (
                canTell
                && currentDateTime < lastReceived.AddMinutes(2)
                )
            {
                //the maximum amount of time that a file can take to process from the time it's written is about 2 minutes.
                //This should be the maximum amount of time that writing (even with some deep compression or system slowness) could take
                return false;
            }

            // A folder whose path holds no usable date skips the time check and is judged only on
            // whether it is empty.
            var directory = new DirectoryInfo(folderPath);
            //if there is an error getting these things, just die - something is wrong and we'll try again later.
            if (
                directory.GetFiles().Length > 0
                || directory.GetDirectories().Length > 0
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The integers are read as year, month, day and hour in that order; the returned time is
        /// the last millisecond of the period they name, always in UTC.
        /// </summary>
        internal bool TryGetLastUsableDateTime(int[] folders, out DateTime lastUsableDateTime)
        {
            if (folders == null || folders.Length == 0)
            {
                lastUsableDateTime = DateTime.MaxValue;
                return false;
            }
            //we're going to start at the front, hit each argument and bump up on time, since the provided arguments are minimum aggregate values
            int? year = null;
            int? month = null;
            int? day = null;
            int? hour = null;

            // Only the last four numbers are kept, so extra leading numeric folders are ignored.
            if (folders.Length > 4)
            {
                folders = folders.Skip(folders.Length - 4).ToArray();
            }
            year = folders[0];
            if (folders.Length > 1)
            {
                month = folders[1];
            }
            if (folders.Length > 2)
            {
                day = folders[2];
            }
            if (folders.Length > 3)
            {
                hour = folders[3];
            }

            //Validation
            if (year < 1000 || year > 9999)
            {
                lastUsableDateTime = DateTime.MaxValue;
                return false;
            }
            if (month <1 || month > 12)
            {
                lastUsableDateTime = DateTime.MaxValue;
                return false;
            }
            // A day of 31 in a shorter month passes this check, but the DateTime constructor then
            // throws ArgumentOutOfRangeException.
            if (day < 1 || day > 31)
            {
                lastUsableDateTime = DateTime.MaxValue;
                return false;
            }
            if (hour < 0 || hour > 23)
            {
                lastUsableDateTime = DateTime.MaxValue;
                return false;
            }
            
            //we need to set defaults
            if (month == null)
            {
                month = 12;
            }
            // Gives the last day of the month; for 2016 and month 2, 2016-03-01 minus one day
            // gives day 29.
            if (day == null)
            {
                var compareDate = new DateTime(year.Value, month.Value, 1);
                var monthAfterDate = compareDate.AddMonths(1);
                day = monthAfterDate.AddDays(-1).Day;
            }
            if (hour == null)
            {
                hour = 23;
            }
            //now that we have a date (fully defined or partial), let's make it usable
            lastUsableDateTime = new DateTime(year.Value, month.Value, day.Value, hour.Value, 59, 59, 999, DateTimeKind.Utc);
            return true;
        }
    }
}
