/*
 * Shared base for the SQL client writers. It validates the database configuration once, builds
 * connection strings from it and implements the public write entry point. TryWriteLogs flattens
 * the input with SerialFlatContentLogFactory and passes the original logs and flat logs to the
 * derived OnTryWriteLogs. It then raises LogWriteSucceeded and LogWriteFailed for the split it
 * gets back and maps that split to a WriteLogResut. Derived classes raise the connection events
 * through the protected On methods, while CanConnect probes the connection without raising them.
 */
namespace Daltemex.Moxie.LogServer.Database.SqlClient
{
    using Daltemex.Common;
    using Daltemex.Moxie.ContentLogging;
    using Daltemex.Moxie.ContentLogging.Configuration;
    using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
    using Daltemex.Moxie.ContentLogging.Configuration.Validation;
    using Daltemex.Moxie.LogServer.Database.Monitoring;
    using Daltemex.Moxie.LogServer.Flattening;
    using System;
    using System.Data.SqlClient;

    public abstract class SqlClientFlatContentLoggingService
        : ISqlContentLoggingService
    {
        #region Fields (3)(3)

        /// <summary>
        /// Validated in the constructor and read each time a connection string is built.
        /// </summary>
        private readonly ILogServerDatabaseConfiguration _DatabaseConfiguration;
        /// <summary>
        /// Delegate fields behind the explicit add and remove accessors below, so the protected On
        /// methods can invoke them directly.
        /// </summary>
        private EventHandler _EstablishConnectionSucceeded;
        private EventHandler<ExceptionEventArgs> _EstablishConnectionFailed;
        private EventHandler<IContentLogsEventArgs> _LogWriteSucceeded;
        private EventHandler<IContentLogsExceptionEventArgs> _LogWriteFailed;

        #endregion Fields

        #region Constructors (1)(1)

        public SqlClientFlatContentLoggingService(
            ILogServerDatabaseConfiguration databaseConfiguration)
        {
            if (databaseConfiguration == null) throw new ArgumentNullException("databaseConfiguration");

            // Validation happens once, here; an invalid configuration throws ArgumentException
            // whose message lists each validator error on its own line.
            IConfigurationValidator<ILogServerDatabaseConfiguration> valodator = new LogServerDatabaseConfigurationValidator();
            string[] errors = null;
            if (!valodator.IsValid(databaseConfiguration, out errors))
            {
                string errorMessage = "Database configuration is invalid.";
                if (errors != null && errors.Length > 0)
                    errorMessage += Environment.NewLine + string.Join(Environment.NewLine, errors);

                throw new ArgumentException(errorMessage, "databaseConfiguration");
            }

            this._DatabaseConfiguration = databaseConfiguration;
        }

        #endregion Constructors

        #region Events (4)(4)

        public event EventHandler EstablishConnectionSucceeded { add { _EstablishConnectionSucceeded += value; } remove { _EstablishConnectionSucceeded -= value; } }
        protected void OnEstablishConnectionSucceeded()
        {
            // Copying the delegate to a local stops a subscriber removed on another thread from
            // turning the field null between the check and the call.
            EventHandler establishConnectionSucceeded = _EstablishConnectionSucceeded;

            // Subscribers receive null event args, not EventArgs.Empty.
            if (establishConnectionSucceeded != null)
                establishConnectionSucceeded(this, null);
        }

        public event EventHandler<ExceptionEventArgs> EstablishConnectionFailed { add { _EstablishConnectionFailed += value; } remove { _EstablishConnectionFailed -= value; } }
        protected void OnEstablishConnectionFailed(Exception exception)
        {
            EventHandler<ExceptionEventArgs> establishConnectionFailed = _EstablishConnectionFailed;

            if (establishConnectionFailed != null)
            {
                ExceptionEventArgs args = new ExceptionEventArgs(exception);
                establishConnectionFailed(this, args);
            }
        }

        public event EventHandler<IContentLogsEventArgs> LogWriteSucceeded { add { _LogWriteSucceeded += value; } remove { _LogWriteSucceeded -= value; } }
        protected void OnLogWriteSucceeded(IContentLog contentLog)
        {
            // Wraps the single log in a one-element array and delegates to the batch overload.
            this.OnLogWriteSucceeded(new IContentLog[] { contentLog });
        }
        private void OnLogWriteSucceeded(IContentLog[] contentLogs)
        {
            EventHandler<IContentLogsEventArgs> logWriteSucceeded = _LogWriteSucceeded;

            if (logWriteSucceeded != null)
            {
                // Subscriber exceptions other than out-of-memory are swallowed, so a failing
                // handler cannot change the write result; the connection events above have no such
                // guard.
                try
                {
                    logWriteSucceeded(this, new IContentLogsEventArgs(contentLogs));
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException)
                        throw;
                }
            }
        }

        public event EventHandler<IContentLogsExceptionEventArgs> LogWriteFailed { add { _LogWriteFailed += value; } remove { _LogWriteFailed -= value; } }
        protected void OnLogWriteFailed(IContentLog contentLog, Exception exception, string[] errors)
        {
            this.OnLogWriteFailed(new IContentLog[] { contentLog }, exception, errors);
        }
        private void OnLogWriteFailed(IContentLog[] contentLogs, Exception exception, string[] errors)
        {
            EventHandler<IContentLogsExceptionEventArgs> logWriteFailed = _LogWriteFailed;

            if (logWriteFailed != null)
            {
                try
                {
                    logWriteFailed(this, new IContentLogsExceptionEventArgs(contentLogs, exception, errors));
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException)
                        throw;
                }
            }
        }

        #endregion Events

        #region Methods (11)

        /// <summary>
        /// Opens and immediately disposes a connection to test reachability. Any exception other
        /// than out-of-memory is returned through exception rather than thrown, and no connection
        /// events or counters are touched.
        /// </summary>
        public bool CanConnect(out Exception exception)
        {
            try
            {
                string connectionString = this.GetConnectionString();

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }

                exception = null;
                return true;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Derived classes must assign every out value. TryWriteLogs treats a null array like an
        /// empty one, and a true connectionFailed overrides every other outcome.
        /// </summary>
        protected abstract void OnTryWriteLogs(
            IContentLog[] contentLogs,
            IFlatContentLog[] flatContentLogs,
            out IContentLog[] successfulContentLogs,
            out IContentLog[] failedContentLogs,
            out bool connectionFailed,
            out string[] errors);

        public WriteLogResut TryWriteLogs(
            IContentLog[] contentLogs,
            out IContentLog[] successfulContentLogs,
            out IContentLog[] failedContentLogs,
            out string[] errors)
        {
            if (contentLogs == null) throw new ArgumentNullException("contentLogs");

            // The whole batch is flattened up front, with a factory created for each call.
            IFlatContentLogFactory flatContentLogFactory = new SerialFlatContentLogFactory();
            IFlatContentLog[] flatContentLogs = null;
            string[] flatteningErrors = null;
            if (!flatContentLogFactory.TryGetFlatContentLogs(contentLogs, out flatContentLogs, out flatteningErrors))
            {
                string errorMessage = "Failed to flatten content logs.";
                if (flatteningErrors != null && flatteningErrors.Length > 0)
                    errorMessage += Environment.NewLine + string.Join(Environment.NewLine, flatteningErrors);

                InvalidOperationException flatteningException = new InvalidOperationException(errorMessage);
                // A flattening failure fails every log before any database work. LogWriteFailed
                // receives an InvalidOperationException whose message joins the factory errors,
                // and errors returns those same factory errors, which may be null.
                this.OnLogWriteFailed(contentLogs, flatteningException, flatteningErrors);

                successfulContentLogs = null;
                failedContentLogs = contentLogs;
                errors = flatteningErrors;

                return WriteLogResut.Fail;
            }

            //Perform log serialization and write here..
            bool connectionFailed = false;
            this.OnTryWriteLogs(
                contentLogs,
                flatContentLogs,
                out successfulContentLogs,
                out failedContentLogs,
                out connectionFailed,
                out errors);

            // The events are raised before the result is chosen, so a partially written batch
            // raises both of them.
            if (successfulContentLogs != null && successfulContentLogs.Length > 0)
                this.OnLogWriteSucceeded(successfulContentLogs);

            if (failedContentLogs != null && failedContentLogs.Length > 0)
            {
                // Failed writes carry one generic exception; the details travel in errors.
                InvalidOperationException writeFailedException = new InvalidOperationException("One or more errors occurred.");
                this.OnLogWriteFailed(failedContentLogs, writeFailedException, errors);
            }

            // The order sets the priority: a connection failure wins, then no failures means
            // Success, then no successes means Fail, otherwise PartialSuccess. Example: five logs
            // with three written, two failed and no connection failure return PartialSuccess; if
            // both arrays are null or empty, the result is Success.
            if (connectionFailed)
                return WriteLogResut.ConnectionFailed;

            if (failedContentLogs == null || failedContentLogs.Length == 0)
                return WriteLogResut.Success;

            if (successfulContentLogs == null || successfulContentLogs.Length == 0)
                return WriteLogResut.Fail;

            return WriteLogResut.PartialSuccess;
        }

        protected string GetConnectionString()
        {
            // A new factory builds the string, including the catalog, from the stored
            // configuration on every call.
            SqlClientConnectionStringFactory connectionStringFactory = new SqlClientConnectionStringFactory();
            return connectionStringFactory.GetAConnectionStringWithCatalog(this._DatabaseConfiguration);
        }

        #endregion Methods
    }
}
