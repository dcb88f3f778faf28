/*
 * Checks a content log and hands it to a storage service, reporting problems through an error
 * array instead of exceptions. TryLog runs its checks in a fixed order: null log, missing
 * IncidentDateTime, then the validator. It reaches storage only when all of them pass. Each
 * failure returns false with errors whose first entry names the failed stage. Any exception thrown
 * along the way, including from the validator or the storage service, is caught and returned as a
 * single-entry error array holding its message.
 */
namespace Daltemex.Moxie.ContentLogging.Logger
{
    using System;
    using System.Linq;
    using Daltemex.Moxie.ContentLogging.Storage;

    public class ContentLoggingService : IContentLoggingService
    {
        private readonly IContentLogStorageService _StorageService;
        /// <summary>
        /// Each service instance builds its own ContentLogValidator through this initializer, which
        /// also runs when the public constructor chains to the private one.
        /// </summary>
        private readonly IContentLogValidator _Validator = new ContentLogValidator();

        public ContentLoggingService( IContentLogStorageService storageService )
            : this()
        {
            if( storageService == null )
            {
                throw new ArgumentNullException( "storageService" );
            }

            _StorageService = storageService;
        }

        private ContentLoggingService()
        { }

        public bool TryLog( IContentLog contentLog, out string[] errors )
        {
            try
            {
                if( contentLog == null )
                {
                    errors = new[]
                                {
                                    "Content log cannot be null"
                                };

                    return false;
                }

                if( !contentLog.IncidentDateTime.HasValue )
                {
                    errors = new[]
                                {
                                    "IncidentDateTime cannot be null."
                                };

                    return false;
                }

                string[] validationErrors = null;

                bool isValid = _Validator.IsValid( contentLog, out validationErrors );

                if( !isValid )
                {
                    errors = new[]
                                {
                                    "Content log is invalid."
                                };

                    errors = errors.Concat( validationErrors )
                                   .ToArray();

                    return false;
                }

                string[] loggingErrors;

                bool storageResult = _StorageService.TryStore( contentLog, out loggingErrors );

                if( !storageResult )
                {
                    errors = new[] { "Failed to store the content log using the storage service." }
                                .Concat( loggingErrors )
                                .ToArray();
                    return false;
                }

                // Errors is null only on success, so callers should test the return value before
                // reading it.
                errors = null;

                return true;
            }
            catch( Exception ex )
            {
                errors = new[]
                            {
                                ex.Message
                            };

                return false;
            }
        }  /*TryLog*/
    }
}
