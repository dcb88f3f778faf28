/*
 * Checks a database against the object names expected for one schema type. IsSchemaValid checks
 * its arguments, points the connection string at the named database and then checks tables, views,
 * stored procedures and scalar functions in that order. For each object type, ValidateObjectList
 * reads the recorded version and maps its major and minor numbers to a version enum for the
 * schema. It then fetches the expected names and asks SqlDbObjectNameListVerifier which are
 * missing. Missing objects and verifier errors go to the shared trace source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;
using Daltemex.Moxie.LogServer.Database.Management.Versioning.SqlClient;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    /// <summary>
    /// Validates one schema type by looking up the object names expected for the database's
    /// recorded version and checking that each exists.
    /// </summary>
    public class SchemaValidator : ISchemaValidator
    {


        /// <summary>
        /// Static, so every validator instance writes to the same source.
        /// </summary>
        private static TraceSource _TraceSource = SharedTraceSources.DatabaseManagementTraceSource;

        private readonly DatabaseSchemaType _SchemaType;
        /// <summary>
        /// Each object type calls this querier, so one IsSchemaValid call reads the version up to
        /// four times.
        /// </summary>
        private readonly SqlClientVersionQuerier _SqlClientVersionQuerier = new SqlClientVersionQuerier();

        /// <summary>
        /// Kept private so that every validator has a schema type.
        /// </summary>
        private SchemaValidator()
        {

        }
        /// <summary>
        /// Any schema type is accepted, but a type without a branch in ValidateObjectList gets no
        /// list, so every check returns false.
        /// </summary>
        public SchemaValidator(DatabaseSchemaType schemaType)
        {
            _SchemaType = schemaType;
        }

        /// <summary>
        /// Both arguments must be non-blank. A verifier failure comes out as
        /// InvalidOperationException rather than false.
        /// </summary>
        public bool IsSchemaValid(string  databaseName, string connectionString)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", "databaseName");
            }
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is empty or white spaces", "connectionString");
            }

            return ValidateSchema(databaseName,connectionString);
        }
        /// <summary>
        /// The connection string is rewritten to point at the named database before any object
        /// lookup, so checks never run against the default catalog.
        /// </summary>
        private bool ValidateSchema(string  databaseName, string connectionString)
        {

          

            bool retVal = false;

            // first let's ensure the database
            SqlClientConnectionStringFactory  factory = new SqlClientConnectionStringFactory();
            connectionString = factory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);

          
            // The order matters when the verifier fails: a throw while checking tables means
            // views, procedures and functions are never checked.
            bool tablesAreValid = ValidateObjectList(connectionString, SqlObjectType.Table);
            bool viewssAreValid = ValidateObjectList(connectionString, SqlObjectType.View);
            bool storedprAreValid = ValidateObjectList(connectionString, SqlObjectType.StoredProcedure);
            bool udfAreValid = ValidateObjectList(connectionString, SqlObjectType.UserDefinedScalarFunctions);
            // Each object type is checked separately, so four version queries and four verifier
            // passes run even when an earlier type already failed; the result is true only if all
            // four pass.
            retVal = tablesAreValid == false || viewssAreValid == false || storedprAreValid == false ? false: udfAreValid;
            return retVal;
        }



        private bool ValidateObjectList(string  connectionString, SqlObjectType objectType)
        {
            string[] missingTables = null;
            string[] errors = null;
            bool result = false;

            string[] listToCheck = null;
            bool versionRecognized = false;
            // first the status
            if (this._SchemaType == DatabaseSchemaType.DaltemexLogStatus)
            {
                StatusSchemaVersion version = this.GetStatusSchemaVersion(connectionString);
                if (version != StatusSchemaVersion.None)
                {
                    listToCheck = StatusSchemaObjects.GetObjectList(objectType, version);
                    versionRecognized = true;
                }
            }
            else if (this._SchemaType == DatabaseSchemaType.DaltemexLog)
            {
                LogSchemaVersion version = this.GetLogSchemaVersion(connectionString);
                if (version != LogSchemaVersion.None)
                {
                    listToCheck = LogSchemaObjects.GetObjectList(objectType, version);
                    versionRecognized = true;
                }
            }
            else if (this._SchemaType == DatabaseSchemaType.DaltemexLogStage1)
            {
                StageSchemaVersion version = this.GetStage1SchemaVersion(connectionString);
                if (version != StageSchemaVersion.None)
                {
                    listToCheck = Stage1SchemaObjects.GetObjectList(objectType, version);
                    versionRecognized = true;
                }
            }
            else if (this._SchemaType == DatabaseSchemaType.DaltemexLogStage2)
            {
                StageSchemaVersion version = this.GetStage2SchemaVersion(connectionString);
                if (version != StageSchemaVersion.None)
                {
                    listToCheck = Stage2SchemaObjects.GetObjectList(objectType, version);
                    versionRecognized = true;
                }
            }


            // An unrecognized version yields no list and is reported as invalid; a recognized
            // version with an empty list has nothing to check and counts as valid.
            if (listToCheck == null || listToCheck.Count() == 0)
            {
                // This Error event is written both for an unrecognized version and for a
                // recognized version with an empty list.
                _TraceSource.TraceEvent(TraceEventType.Error, 0, "SchemaValidator  {0} on object type {1} zero list to check", this._SchemaType, objectType);
                return versionRecognized;
            }

            SqlDbObjectNameListVerifier verifier = new SqlDbObjectNameListVerifier();
            // missingTables holds the missing names for whichever object type is being checked,
            // not only tables.
            if (verifier.TryVerifyObjectsExists(
                                                    connectionString,
                                                     objectType,
                                                     listToCheck,
                                                     out missingTables,
                                                     out errors) == false)
            {
                this.LogErrors(objectType, errors);
                // A failed verification (as opposed to missing objects) is thrown rather than
                // returned as false, so callers can tell "could not check" from "schema
                // incomplete".
                throw new InvalidOperationException("can't verify schema");

            }
           

            // A null or empty missing list both mean every expected object was found.
            if (missingTables == null || missingTables.Count()  == 0)
            {
                result = true;
            }
            else
            {
                this.LogMissingObjects(objectType,missingTables);
                result = false;
            }
            return result;

        }



        /// <summary>
        /// Items are joined with a trailing comma, e.g. "A,B," for two missing objects.
        /// </summary>
        private void LogMissingObjects(SqlObjectType objectType, string[] missingList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in missingList)
            {
                sb.Append(item).Append(",");
            }
            _TraceSource.TraceEvent(TraceEventType.Error, 0, "SchemaValidator {0} found missing {1}: {2}", this._SchemaType, objectType, sb.ToString());

        }
        /// <summary>
        /// Writes a header event and then one event per message. A null errors array produces only
        /// the header.
        /// </summary>
        private void LogErrors( SqlObjectType objectType, string[] errors)
        {
            _TraceSource.TraceEvent(TraceEventType.Error, 0, "SchemaValidator {0} TryVerifyObjectsExists reports errors on {1}:", this._SchemaType, objectType);
            if (errors != null)
            {
                foreach (var item in errors)
                {
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "SchemaValidator {0} TryVerifyObjectsExists              {1}:", this._SchemaType, item);
                }
            }
        }
        /// <summary>
        /// Stage 1 is recognized only at 6.10. Any other version, 7.8 included, maps to None and
        /// makes stage 1 validation return false.
        /// </summary>
        private StageSchemaVersion GetStage1SchemaVersion(string connectionString)
        {
            var version = this._SqlClientVersionQuerier.GetVersion(connectionString);

            if (version.Major == 6 && version.Minor == 10)
            {
                return StageSchemaVersion.DaltemexLog610Stage1Rtm;
            }
            return StageSchemaVersion.None;
        }
        private StageSchemaVersion GetStage2SchemaVersion(string connectionString)
        {
            var version = this._SqlClientVersionQuerier.GetVersion(connectionString);

            if (version.Major == 6 && version.Minor == 10)
            {
                return StageSchemaVersion.DaltemexLog610Stage2Rtm;
            }
            if (version.Major == 6 && version.Minor == 11)
            {
                return StageSchemaVersion.DaltemexLog611Stage2Rtm;
            }
            if (version.Major == 7 && version.Minor == 8)
            {
                return StageSchemaVersion.DaltemexLog708Stage2Rtm;
            }
            return StageSchemaVersion.None;
        }
        /// <summary>
        /// Versions outside 6.10, 6.11 and 7.8 map to None, which the validator then reports as
        /// invalid.
        /// </summary>
        private LogSchemaVersion GetLogSchemaVersion(string connectionString)
        {
            var version = this._SqlClientVersionQuerier.GetVersion(connectionString);

            if (version.Major == 6 && version.Minor == 10)
            {
                return LogSchemaVersion.DaltemexLog610Rtm;
            }
            if (version.Major == 6 && version.Minor == 11)
            {
                return LogSchemaVersion.DaltemexLog611Rtm;
            }
            if (version.Major == 7 && version.Minor == 8)
            {
                return LogSchemaVersion.DaltemexLog708Rtm;
            }
            return LogSchemaVersion.None;
        }


        /// <summary>
        /// Status has no 6.11 entry, so a status database stamped 6.11 maps to None and is reported
        /// invalid.
        /// </summary>
        private StatusSchemaVersion GetStatusSchemaVersion(string connectionString)
        {
            var version = this._SqlClientVersionQuerier.GetVersion(connectionString);

            if (version.Major == 6 && version.Minor == 10)
            {
                return StatusSchemaVersion.DaltemexLog610StatusRtm;
            }
            if (version.Major == 7 && version.Minor == 8)
            {
                return StatusSchemaVersion.DaltemexLog708StatusRtm;
            }

            return StatusSchemaVersion.None;
        }
    }

}
