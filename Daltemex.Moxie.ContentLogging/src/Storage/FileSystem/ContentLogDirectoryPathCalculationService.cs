/*
 * Computes the directory for a content log under a fixed root. It nests folders for the log's
 * source according to the configured hierarchy level, then year, month, day and hour folders from
 * the incident time. TryGetPath validates the log and builds a cache key from the same source
 * fields and the incident time cut to the hour. It returns the stored path for that key, or
 * calculates and stores a new one. The path is only computed, not created on disk, and the cache
 * is a ConcurrentDictionary shared by all calls on the instance.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
namespace Daltemex.Moxie.ContentLogging.Storage.FileSystem
{
    public class ContentLogDirectoryPathCalculationService : IContentLogDirectoryPathCalculationService
    {
        /// <summary>
        /// Maps a cache key to a computed directory path. One entry is added for each distinct key,
        /// and nothing in this class removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _PathDictionary =
            new ConcurrentDictionary<string, string>();

        private readonly IContentLogValidator _ContentLogValidator = new ContentLogValidator();

        /// <summary>
        /// Checked in the constructor: not null, not blank, and free of invalid path characters.
        /// </summary>
        private readonly string _RootDirectory;
        /// <summary>
        /// Chooses which source fields become folders and key parts; FullSource,
        /// ApplicationInstance and None are handled.
        /// </summary>
        private readonly ContentLogDirectoryHierarchyLevel _HierarchyLevel;

        public ContentLogDirectoryPathCalculationService(string rootDirectory,
            ContentLogDirectoryHierarchyLevel hierarchyLevel)
        {
            if (rootDirectory == null)
            {
                throw new System.ArgumentNullException("rootDirectory");
            }
            if (String.IsNullOrWhiteSpace(rootDirectory))
            {
                throw new System.ArgumentException("rootDirectory is blank or whitespace.");
            }
            foreach (var item in System.IO.Path.GetInvalidPathChars())
            {
                if (rootDirectory.Contains(item))
                {
                    var message = string.Format(CultureInfo.InvariantCulture,
                        "Path '{0}' contains the invalid character '{1}'",
                        rootDirectory, item);
                    throw new System.ArgumentException(message);
                }
            }
            _RootDirectory = rootDirectory;
            _HierarchyLevel = hierarchyLevel;
        }

        /// <summary>
        /// On success errors is null and path is the directory string. Validation failures and a
        /// missing incident time return false with messages, while exceptions are not caught here.
        /// </summary>
        public bool TryGetPath(IContentLog contentLog, out string path, out string[] errors)
        {
            if (contentLog == null)
            {
                path = null;
                errors = new[]
                {
                    "Content log cannot be null"
                };
                return false;
            }
            // Key Point
            // Whilst we only want to calculate the directory path based on
            // the incident date time, source forest, domain, computer
            // and service name, we do want to validate the entire IContentLog
            string[] validationErrors;
            if (!_ContentLogValidator.IsValid(contentLog, out validationErrors))
            {
                path = null;
                errors = new[]
                {
                    "Content log is invalid"
                }.Concat(validationErrors)
                    .ToArray();
                return false;
            }

            // Need to calculate the dictionary's key
            if (!contentLog.IncidentDateTime.HasValue)
            {
                path = null;
                errors = new[]
                {
                    "Content log's incident date time cannot be null"
                };
                return false;
            }
            // Key and path both depend only on the incident hour, so all incidents in the same
            // clock hour with the same source fields share one entry; minutes and seconds are
            // dropped.
            DateTime incidentDateTime = contentLog.IncidentDateTime.Value;
            string cacheKey = null;
            IContentLogSource source = contentLog.Source;
            // Tab separators keep adjacent fields apart in the key. For example, forest "a" with
            // domain "bc" and forest "ab" with domain "c" give different keys.
            if (this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.FullSource)
            {
                cacheKey = string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}",
                    source.Forest,
                    source.Domain,
                    source.ComputerName,
                    source.UserName,
                    source.ApplicationName,
                    source.ApplicationInstanceName,
                    incidentDateTime.ToString("yyy-MM-dd HH", CultureInfo.InvariantCulture));
            }
            else if (this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.ApplicationInstance)
            {
                // Only the instance name and hour matter at this level, matching the folders
                // CalculatePath adds for it.
                cacheKey = string.Format(CultureInfo.InvariantCulture, "{0}\t{1}",
                    source.ApplicationInstanceName,
                    incidentDateTime.ToString("yyy-MM-dd HH", CultureInfo.InvariantCulture));
            }
            else if (this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.None)
            {
                cacheKey = incidentDateTime.ToString("yyy-MM-dd HH", CultureInfo.InvariantCulture);
            }
            // If the hierarchy level matches none of the branches, cacheKey stays null and TryGetValue
            // throws ArgumentNullException, which is not caught here.
            string cachedPath;
            // A hit returns the stored string without recomputing it or checking that the folders
            // still exist.
            bool found = _PathDictionary.TryGetValue(cacheKey, out cachedPath);
            if (found)
            {
                path = cachedPath;
                errors = null;
                return true;
            }
            else
            {
                // Two threads that miss at once may both compute the path, but GetOrAdd stores
                // only the first value and both calls return that stored value.
                cachedPath = CalculatePath(contentLog);
                cachedPath = _PathDictionary.GetOrAdd(cacheKey, cachedPath);
                path = cachedPath;
                errors = null;
                return true;
            }
        }
        
        /// <summary>
        /// Starts at the root. For FullSource it adds forest, domain, computer, user and
        /// application folders, and for FullSource or ApplicationInstance it adds the instance
        /// folder. It always ends with a four-digit year and two-digit month, day and hour.
        /// Example: under ApplicationInstance, instance "Svc" with an incident at 09:30 gives
        /// root\Svc\year\month\day\09.
        /// </summary>
        private string CalculatePath(IContentLog contentLog)
        {
            string path = _RootDirectory;
            if (this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.FullSource)
            {
                // A blank forest or domain becomes a "(null)" folder, so the nesting depth stays
                // the same; the later fields are combined as given.
                if (string.IsNullOrWhiteSpace(contentLog.Source.Forest))
                {
                    path = System.IO.Path.Combine(path, "(null)");
                }
                else
                {
                    path = System.IO.Path.Combine(path, contentLog.Source.Forest);
                }
                if (string.IsNullOrWhiteSpace(contentLog.Source.Domain))
                {
                    path = System.IO.Path.Combine(path, "(null)");
                }
                else
                {
                    path = System.IO.Path.Combine(path, contentLog.Source.Domain);
                }
                path = System.IO.Path.Combine(path, contentLog.Source.ComputerName);
                path = System.IO.Path.Combine(path, contentLog.Source.UserName);
                path = System.IO.Path.Combine(path, contentLog.Source.ApplicationName);
            }
            if (this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.FullSource ||
                this._HierarchyLevel == ContentLogDirectoryHierarchyLevel.ApplicationInstance)
            {
                path = System.IO.Path.Combine(path, contentLog.Source.ApplicationInstanceName);
            }

            // Value does not throw here, because TryGetPath returns before calling this when the
            // incident time is missing.
            var incidentDateTime = contentLog.IncidentDateTime.Value;
            path = System.IO.Path.Combine(path, incidentDateTime.Year.ToString("0000", CultureInfo.InvariantCulture));
            path = System.IO.Path.Combine(path, incidentDateTime.Month.ToString("00", CultureInfo.InvariantCulture));
            path = System.IO.Path.Combine(path, incidentDateTime.Day.ToString("00", CultureInfo.InvariantCulture));
            path = System.IO.Path.Combine(path, incidentDateTime.Hour.ToString("00", CultureInfo.InvariantCulture));
            return path;
        }
    }
}
