/*
 * Checks and prepares the SQL Server database for one log server role. A constructor fixes a
 * schema applier and a validator for that role, and four public methods null-check their
 * configuration and hand off to private workers. The status check works down from existence,
 * through clean-apply, schema type and upgrade tests, to a full validation, and returns the first
 * state that fits. Creation builds the database over a connection string with no catalog and then
 * runs the same apply step used on an existing database. Apply and upgrade each open their own
 * connection, turn a false result from the applier into an InvalidOperationException, trace it and
 * rethrow.
 */
using System;
using System.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.Diagnostics;
using Daltemex.Moxie.LogServer.Database.Management.Schema;
using Daltemex.Moxie.LogServer.Database.Management.Schema.Validation;
using Daltemex.Moxie.LogServer.Database.Management.Schema.Application;

using System.Data.SqlClient;

namespace Daltemex.Moxie.ContentLogging.Configuration.Database
{
    /// <summary>
    /// Each instance is bound to one role for its whole life: _SchemaType and _DefaultSchemaApplier
    /// are set once in a constructor, and every later call compares against them or acts through
    /// them.
    /// </summary>
    public class LogServerDbSchemaHandler : ILogServerDbSchemaHandler
    {
        readonly DatabaseSchemaType _SchemaType;
        readonly ISchemaValidator _ISchemaValidator;
        readonly ISchemaApplier _DefaultSchemaApplier;

		/// <summary>
		/// Shared by all instances; every failure traced in this class goes to this source with
		/// event id 0.
		/// </summary>
		static readonly TraceSource _TraceSource = LogServerConfigGlobalTraces.LogServerConfigApplicationTrace;

        /// <summary>
        /// Handles the roles that need no second database name; Stage1 and Status each get their
        /// own applier and schema type.
        /// </summary>
        public LogServerDbSchemaHandler ( LogServerDatabaseType databaseType )
        {
            switch ( databaseType ) {
            case LogServerDatabaseType.Stage1Database:
                _DefaultSchemaApplier = new Stage1SchemaApplier ();
                _SchemaType = DatabaseSchemaType.Stage1;
                break;
            case LogServerDatabaseType.StatusDatabase:
                _DefaultSchemaApplier = new StatusSchemaApplier ();
                _SchemaType = DatabaseSchemaType.Status;
                break;
            case LogServerDatabaseType.Stage2Database:
            case LogServerDatabaseType.LogDatabase:
                // Stage2 and Log are refused here because their appliers need a stage database
                // name, so callers use the two-argument overload for them.
                throw new ArgumentException ( "is invalid", "databaseType" );
            }

            // The validator is built after the switch so it receives the schema type chosen above.
            _ISchemaValidator = new SchemaValidator ( _SchemaType );
        }

        /// <summary>
        /// Counterpart of the one-argument constructor, for Stage2 and Log, whose appliers take
        /// stageDatabaseName.
        /// </summary>
        public LogServerDbSchemaHandler ( LogServerDatabaseType databaseType , string stageDatabaseName )
        {
            // Null is checked first so it raises ArgumentNullException; the next test would also
            // reject null, but with the more general ArgumentException.
            if ( stageDatabaseName == null )
                throw new ArgumentNullException ( "stageDatabaseName" );

            if ( string.IsNullOrWhiteSpace ( stageDatabaseName ) )
                throw new ArgumentException ( "is empty or white spaces", "stageDatabaseName" );

            // The type is checked before the switch, so the switch only sees Stage2Database or
            // LogDatabase and both readonly fields are assigned.
            bool isSupportedDatabaseType = databaseType == LogServerDatabaseType.Stage2Database || databaseType == LogServerDatabaseType.LogDatabase;
            if ( !isSupportedDatabaseType )
                throw new ArgumentException ( "is invalid", "databaseType" );

            switch ( databaseType ) {
            case LogServerDatabaseType.Stage2Database:
                _DefaultSchemaApplier = new Stage2SchemaApplier ( stageDatabaseName );
                _SchemaType = DatabaseSchemaType.Stage2;
                break;
            case LogServerDatabaseType.LogDatabase:
                _DefaultSchemaApplier = new LogSchemaApplier ( stageDatabaseName );
                _SchemaType = DatabaseSchemaType.Log;
                break;
            }

            _ISchemaValidator = new SchemaValidator ( _SchemaType );
        }

        /// <summary>
        /// Public entry points check for null and then delegate. Only the status check returns a
        /// result; the other three trace their failures and rethrow them.
        /// </summary>
        public DatabaseStatusCheckResult DetermineStateSchema ( ILogServerDatabaseConfiguration configDetails )
        {
            if ( configDetails == null )
                throw new ArgumentNullException ( "configDetails" );

            return DetermineStateSchemaInternal ( configDetails );
        }

        public void CreateDatabaseAndApplyCurrentSchema ( ILogServerDatabaseConfiguration configDetails )
        {
            if ( configDetails == null )
                throw new ArgumentNullException ( "configDetails" );

            CreateDatabaseAndApplyCurrentSchemaInternal ( configDetails );
        }

        public void ApplyCurrentSchema ( ILogServerDatabaseConfiguration configDetails )
        {
            if ( configDetails == null )
                throw new ArgumentNullException ( "configDetails" );

            ApplyCurrentSchemaOnExistigDatabaseInternal ( configDetails );
        }

        public void UpgradeToCurrentSchema ( ILogServerDatabaseConfiguration configDetails )
        {
            if ( configDetails == null )
                throw new ArgumentNullException ( "configDetails" );

            UpgradeToCurrentSchemaInternal ( configDetails );
        }

        /// <summary>
        /// Walks a fixed decision chain and stops at the first match: a missing database gives
        /// DatabaseNotFound, one that accepts the clean schema gives DatabaseFoundAndNeedsSchema,
        /// and a different schema type gives DatabaseFoundAndNotCompatible. An upgradable database
        /// gives DatabaseFoundAndNeedsSchemaUpgrade, and otherwise the validator chooses between
        /// DatabaseFoundAndCurrent and DatabaseFoundAndIncompleteSchema.
        /// </summary>
        DatabaseStatusCheckResult DetermineStateSchemaInternal ( ILogServerDatabaseConfiguration configDetails )
        {
            bool dbExists = false;
            var result = DatabaseStatusCheckResult.None;

            SqlClientConnectionStringFactory sqlConnStringBuilder = new SqlClientConnectionStringFactory ();

            // Every probe in this method uses a connection string without a catalog, since the
            // database being asked about may not exist yet.
            string connStringNoCatalog = sqlConnStringBuilder.GetAConnectionStringNoCatalog ( configDetails );

            string databaseName = configDetails.DatabaseName;

            dbExists = _DefaultSchemaApplier.DatabaseExists ( configDetails.DatabaseName , connStringNoCatalog );
            if ( !dbExists )
                result = DatabaseStatusCheckResult.DatabaseNotFound;
            else {
                // The error messages from both Can... probes are collected but not read; only the
                // boolean results steer the outcome.
                string[] errorMessages = null;
                // The clean check runs before the schema type is read, so when it succeeds
                // GetDatabaseSchemaType is never called.
                bool canBeApplied = _DefaultSchemaApplier.CanApplySchemaToClean ( _SchemaType , databaseName , connStringNoCatalog , out errorMessages );
                if ( canBeApplied )
                    result = DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchema;
                else {
                    DatabaseSchemaType foundSchemaType = _DefaultSchemaApplier.GetDatabaseSchemaType ( databaseName , connStringNoCatalog );

                    // A database that holds another role's schema is reported as incompatible
                    // without any upgrade check or validation.
                    if ( foundSchemaType != _SchemaType )
                        result = DatabaseStatusCheckResult.DatabaseFoundAndNotCompatible;
                    else {
                        bool canBeUpgraded = _DefaultSchemaApplier.CanApplySchemaToUpgrade ( _SchemaType , databaseName , connStringNoCatalog , out errorMessages );

                        if ( canBeUpgraded )
                            result = DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchemaUpgrade;
                        else {
                            // Reached only when the type matches and no upgrade applies; the
                            // validator then separates a complete schema from a partial one.
                            bool isSchemaValid = _ISchemaValidator.IsSchemaValid ( databaseName , connStringNoCatalog );

                            if ( isSchemaValid )
                                result = DatabaseStatusCheckResult.DatabaseFoundAndCurrent;
                            else
                                result = DatabaseStatusCheckResult.DatabaseFoundAndIncompleteSchema;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the database and then applies the schema. The creation call sits outside the
        /// try, so its failures propagate without being traced here.
        /// </summary>
        void CreateDatabaseAndApplyCurrentSchemaInternal ( ILogServerDatabaseConfiguration configDetails )
        {
            var sqlConnBuilder = new SqlClientConnectionStringFactory ();

            string connStrNoCatalog = sqlConnBuilder.GetAConnectionStringNoCatalog ( configDetails );

            DatabaseCreator.CreateDatabase ( configDetails.DatabaseName , connStrNoCatalog );

            // Once the database exists, a connection string that names it as the catalog can be
            // used.
            string connStrWithCatalog = sqlConnBuilder.GetAConnectionStringWithCatalog ( configDetails );

            SqlConnection sqlConn = null;
            try {
                // This connection is opened before the apply step and closed after it, but it is
                // not passed to ApplyCurrentSchemaOnExistigDatabaseInternal, which opens its own.
                sqlConn = new SqlConnection ( connStrWithCatalog );
                sqlConn.Open ();

                // A failure in this call is traced inside it, rethrown, and then traced again by
                // the catch below, this time with the database name.
                ApplyCurrentSchemaOnExistigDatabaseInternal ( configDetails );

                // Setting sqlConn to null after a normal close keeps the finally block from
                // closing it again; the finally only closes the connection when an exception left
                // it set.
                sqlConn.Close ();
                sqlConn = null;
            }
            catch ( Exception ex ) {
                // OutOfMemoryException is rethrown untraced; every other failure is traced and
                // then rethrown, so the caller sees the error.
                if ( ex is OutOfMemoryException )
                    throw;
                _TraceSource.TraceEvent ( TraceEventType.Error , 0 , "CreateDatabaseAndApplyCurrentSchema {0} exception {1} {2}" , configDetails.DatabaseName , ex.Message , ex.StackTrace );
                throw;
            }
            finally {
                if ( sqlConn != null )
                    sqlConn.Close ();
            }
        }

        /// <summary>
        /// Applies the full current schema to an existing database, so a false result from the
        /// applier always reaches the caller as an exception.
        /// </summary>
        void ApplyCurrentSchemaOnExistigDatabaseInternal ( ILogServerDatabaseConfiguration configDetails )
        {
            SqlClientConnectionStringFactory sqlConnStrBuilder = new SqlClientConnectionStringFactory ();

            string connStrWithCatalog = sqlConnStrBuilder.GetAConnectionStringWithCatalog ( configDetails );

            SqlConnection sqlConn = null;
            try {
                sqlConn = new SqlConnection ( connStrWithCatalog );
                sqlConn.Open ();

                string[] errorMessages = null;

                // The connection string passed here includes the catalog, unlike the one the
                // status check hands to the applier.
                bool canBeApplied = _DefaultSchemaApplier.TryApplySchemaToClean ( _SchemaType , configDetails.DatabaseName , connStrWithCatalog , out errorMessages );

                if ( !canBeApplied ) {
                    // Each reported message is traced as its own error event before the generic
                    // exception is raised; a null array simply skips this loop.
                    if ( errorMessages != null )
                        foreach ( var errorMessage in errorMessages )
                            _TraceSource.TraceEvent ( TraceEventType.Error , 0 , "TryApplySchemaToClean reports error: {0}" , errorMessage );

                    // Thrown so the failure reaches the trace in the catch below and then the
                    // caller.
                    throw new InvalidOperationException ( "TryApplySchemaToClean has failed" );
                }

                sqlConn.Close ();
                sqlConn = null;
            }
            catch ( Exception ex ) {
                if ( ex is OutOfMemoryException )
                    throw;
                _TraceSource.TraceEvent ( TraceEventType.Error , 0 , "ApplyCurrentSchemaOnExistigDatabase exception {0} {1}" , ex.Message , ex.StackTrace );
                throw;
            }
            finally {
                if ( sqlConn != null )
                    sqlConn.Close ();
            }
        }

        /// <summary>
        /// Has the same shape as the apply path, but moves an older schema of the same type up to
        /// the current one.
        /// </summary>
        void UpgradeToCurrentSchemaInternal ( ILogServerDatabaseConfiguration configDetails )
        {
            SqlClientConnectionStringFactory sqlConnStrBuilder = new SqlClientConnectionStringFactory ();

            string connStrWithCatalog = sqlConnStrBuilder.GetAConnectionStringWithCatalog ( configDetails );

            SqlConnection sqlConn = null;
            try {
                sqlConn = new SqlConnection ( connStrWithCatalog );
                sqlConn.Open ();

                // Unlike the apply path, messages returned here are not traced; only the generic
                // exception text reaches the log.
                string[] errorMessages = null;

                // A failed upgrade is thrown, so it reaches the trace in the catch below and then
                // the caller.
                if ( !_DefaultSchemaApplier.TryApplySchemaToUpgrade ( _SchemaType , configDetails.DatabaseName , connStrWithCatalog , out errorMessages ) )
                    throw new InvalidOperationException ( "TryApplySchemaToUpgrade has failed" );

                sqlConn.Close ();
                sqlConn = null;
            }
            catch ( Exception ex ) {
                if ( ex is OutOfMemoryException )
                    throw;
                _TraceSource.TraceEvent ( TraceEventType.Error , 0 , "UpgradeToCurrentSchema exception {0} {1}" , ex.Message , ex.StackTrace );
                throw;
            }
            finally {
                if ( sqlConn != null )
                    sqlConn.Close ();
            }
        }
    }

}
