/*
 * Finds the directory a content log belongs in and creates it if needed. TryGetDirectory validates
 * the whole log and requires an incident time. It then asks an
 * IContentLogDirectoryPathCalculationService for the path and creates that directory. Every
 * failure, including exceptions, is reported as false with error messages rather than thrown. The
 * path service is fixed at construction, either supplied by the caller or built from a root
 * directory and hierarchy level.
 */
using System;
using System.Linq;
using System.Globalization;
using System.IO;
namespace Daltemex.Moxie.ContentLogging.Storage.FileSystem
{
    public class ContentLogDirectoryCreationService : IContentLogDirectoryCreationService
    {
        private readonly IContentLogValidator _ContentLogValidator = new ContentLogValidator();
        /// <summary>
        /// Decides the directory layout; this class only validates the log and creates what the
        /// service returns.
        /// </summary>
        private readonly IContentLogDirectoryPathCalculationService _PathCalculationService;
        /// <summary>
        /// The chained constructor runs first and builds the path calculation service, whose
        /// constructor applies the same root directory checks. The checks in this body are
        /// therefore reached only when that service has already accepted the value.
        /// </summary>
        public ContentLogDirectoryCreationService(string rootDirectory,
            ContentLogDirectoryHierarchyLevel hierarchyLevel)
            : this(new ContentLogDirectoryPathCalculationService(rootDirectory, hierarchyLevel))
        {
            if (rootDirectory == null)
            {
                throw new System.ArgumentNullException("rootDirectory");
            }
            if (String.IsNullOrWhiteSpace(rootDirectory))
            {
                throw new System.ArgumentException("rootDirectory is blank or whitespace.");
            }
            // GetInvalidPathChars lists characters not allowed in a path on this platform, and the
            // first one found is named in the message.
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
        }

        public ContentLogDirectoryCreationService(IContentLogDirectoryPathCalculationService pathCalculationService)
        {
            if (pathCalculationService == null)
            {
                throw new System.ArgumentNullException("pathCalculationService");
            }
            _PathCalculationService = pathCalculationService;
        }

        /// <summary>
        /// On success, path holds a directory that exists on disk by the time this returns, and
        /// errors is null. On failure, path is null and errors starts with a summary line, followed
        /// by any details from the validator or the path service.
        /// </summary>
        public bool TryGetDirectory(IContentLog contentLog, out string path, out string[] errors)
        {
            try
            {
                if (contentLog == null)
                {
                    path = null;
                    errors = new string[]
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

                // The path service needs this value for both its cache key and its date folders.
                if (!contentLog.IncidentDateTime.HasValue)
                {
                    path = null;
                    errors = new[]
                    {
                        "Content log's incident date time cannot be null"
                    };
                    return false;
                }

                string[] calculationErrors;
                bool pathCalculationSucceeded = _PathCalculationService.TryGetPath(contentLog, out path,
                    out calculationErrors);
                if (!pathCalculationSucceeded)
                {
                    path = null;
                    errors = new[]
                    {
                        "Failed to calculate the content log's path."
                    }.Concat(calculationErrors)
                        .ToArray();
                    return false;
                }
                // Runs after every successful calculation, so a path served from the service's
                // cache is created again if it was deleted since.
                EnsurePath(path);
                errors = null;
                return true;
            }
            catch (System.Exception ex)
            {
                path = null;
                errors = new[]
                {
                    ex.Message
                };
                return false;
            }
        }

        
        /// <summary>
        /// CreateDirectory also creates any missing parent folders, so the whole hierarchy under
        /// the root appears in one call.
        /// </summary>
        private void EnsurePath(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }
    }
}
