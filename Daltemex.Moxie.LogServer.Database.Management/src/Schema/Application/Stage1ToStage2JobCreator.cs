/*
 * Fills a stored job-creation script with a job name, a command text and a description, then runs
 * it against a named database inside one transaction. The constructor takes and checks the three
 * values. TryCreateJob checks the target database and connection string. TryCreateJobInternal then
 * opens the connection, starts the transaction, has CreateJob substitute the placeholders and
 * execute the script batch by batch, and commits. Once the arguments pass, failures are not
 * thrown. They come back as a false result plus error messages, except OutOfMemoryException, which
 * is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Declares the trace switch name and type used for this class's tracing.
    /// </summary>
    [Switch("Daltemex Moxie Log Server Database Management Trace Switch", typeof(System.Diagnostics.TraceSwitch))]
    public class Stage1ToStage2JobCreator
    {

        /// <summary>
        /// CreateJob writes the whole filled-in script to this shared static trace source at
        /// Information level, so the command text and description appear in the trace output.
        /// </summary>
        private static TraceSource _TraceSource = SharedTraceSources.DatabaseManagementTraceSource;

        /// <summary>
        /// Placeholders are matched literally, braces included, and a value is inserted only where
        /// the script contains this exact text.
        /// </summary>
        private const string Stage1ToStage2JobNamePlaceHolder = "{DaltemexStage1ToStage2JobName}";
        private const string Stage1ToStage2CommandTextPlaceHolder = "{DaltemexMoveRecordsCommand}";
        private const string JobDescriptionPlaceHolder = "{DaltemexJobDescription}";

        /// <summary>
        /// Set once in the constructor and only read by CreateJob, so one instance can create the
        /// same job in several databases.
        /// </summary>
        private readonly string _JobName;
        private readonly string _SqlCommandText;
        /// <summary>
        /// Not validated and may be null; String.Replace with a null replacement removes the
        /// placeholder, leaving the description empty in the script.
        /// </summary>
        private readonly string _JobDescription;

        /// <summary>
        /// Not callable outside the class, so an instance always comes from the three-argument
        /// constructor.
        /// </summary>
        private Stage1ToStage2JobCreator()
        {
        }

        /// <summary>
        /// A null job name or command text throws ArgumentNullException, and empty or whitespace
        /// throws ArgumentException; jobDescription is taken as given.
        /// </summary>
        public Stage1ToStage2JobCreator(string jobName, string jobDescription,string sqlCommandText)
        {
            if (jobName == null)
            {
                throw new ArgumentNullException("jobName");
            }

            if (string.IsNullOrWhiteSpace(jobName))
            {
                throw new ArgumentException("is null or empty", "jobName");
            }

            if (sqlCommandText == null)
            {
                throw new ArgumentNullException("sqlCommandText");
            }

            if (string.IsNullOrWhiteSpace(sqlCommandText))
            {
                throw new ArgumentException("is null or empty", "sqlCommandText");
            }
            _JobName = jobName;
            _SqlCommandText = sqlCommandText;
            _JobDescription = jobDescription;
        }

        /// <summary>
        /// Argument problems throw here, while connection and script failures come back as false
        /// with their messages in errors.
        /// </summary>
        public bool TryCreateJob(string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }

            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is null or empty", "databaseName");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is null or empty", "connectionString");
            }

            return TryCreateJobInternal(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// On success returns true with an empty errors array; on failure returns false with the
        /// failure message, followed by the rollback's message if rollback failed too.
        /// </summary>
        private bool TryCreateJobInternal(string databaseName, string connectionString, out string[] errors)
        {
            var errorList = new List<string>();
            // The out parameter gets a value before any work starts and is replaced at the end.
            errors = null;
            var result = false;

            SqlConnection connection = null;
            SqlTransaction transaction = null;


            try
            {
                // Produces a connection string that targets databaseName, so the script runs in
                // that database.
                var dbConnString = new SqlClientConnectionStringFactory().EnsureDatabaseNameOnConnectionString(databaseName, connectionString);

                connection = new SqlConnection(dbConnString);
                connection.Open();

                // All script batches share this transaction, so after a rollback none of the
                // earlier batches remain applied.
                transaction = connection.BeginTransaction();

                CreateJob(connection, transaction);


                transaction.Commit();
                // Nulling the connection after closing tells the finally block there is nothing
                // left to close.
                connection.Close();
                connection = null;
                result = true;
            }
            catch (Exception ex)
            {
                // Rethrown without attempting a rollback or recording an error.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                errorList.Add(ex.Message);
                result = false;

                try
                {
                    // Null when the failure came before BeginTransaction, for example when Open
                    // fails; then there is nothing to roll back.
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                catch (Exception rollBackException)
                {
                    // A rollback failure is recorded after the original error rather than
                    // replacing it.
                    if (rollBackException is OutOfMemoryException)
                    {
                        throw;
                    }

                    errorList.Add(rollBackException.Message);
                    result = false;
                }
            }
            finally
            {
                // Still set only when an exception skipped the close inside the try block.
                if (connection != null)
                {
                    connection.Close();
                }
            }

            errors = errorList.ToArray();

            return result;
        }

        private void CreateJob(SqlConnection connection, SqlTransaction transaction)
        {
            string scriptText = null;
            // Gets a fresh copy of the script template on each call, so replacements never carry
            // over between calls.
            scriptText = SqlClientScriptReader.Get610RTMCreateStage1ToStage2JobScript();

            // Values are inserted before the later replacements run. A job name holding the
            // command or description placeholder would have it replaced too, and so would a
            // command text holding the description placeholder.
            scriptText = scriptText.Replace(Stage1ToStage2JobNamePlaceHolder, _JobName);
            scriptText = scriptText.Replace(Stage1ToStage2CommandTextPlaceHolder, _SqlCommandText);
            scriptText = scriptText.Replace(JobDescriptionPlaceHolder, _JobDescription);

            _TraceSource.TraceData(TraceEventType.Information, 0, scriptText);

            // With the multiline option, ^ matches at each line start, so every line starting with
            // GO and a whitespace character ends a batch. For "A\nGO\nB" the pieces are "A\n" and
            // "B". Whitespace-only pieces are dropped, so no empty command is sent.
            var items = Regex.Split(scriptText, @"^GO\s", RegexOptions.Multiline).ToArray()
                .Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();

            // Batches run in script order on the shared connection and transaction. The first
            // exception stops the loop and reaches TryCreateJobInternal, which rolls back.
            foreach (var query in items)
            {
                var command = connection.CreateCommand();
                command.CommandText = query;
                command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
        }
    }
}
