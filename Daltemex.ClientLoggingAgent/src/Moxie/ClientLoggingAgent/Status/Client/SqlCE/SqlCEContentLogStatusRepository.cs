using Daltemex.ClientLoggingAgent;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE
{
  /// <summary>
  /// Every data operation takes _SqlLockObject, so calls on one instance are serialized on the
  /// shared connection. Open and Close do not take the lock.
  /// </summary>
  public class SqlCEContentLogStatusRepository : IContentLogStatusRepository
  {
    /// <summary>
    /// Owns the single connection and its open state. IsOpen and Connection both read from it.
    /// </summary>
    private readonly SqlCEContentLogStatusRepositoryConnector _RepositoryConnector;

    /// <summary>
    /// Determine if the database is open
    /// </summary>
    public bool IsOpen
    {
      get { return _RepositoryConnector.IsOpen; }
    }

    /// <summary>
    /// Gets the sql database connector.
    /// </summary>
    private SQLiteConnection Connection
    {
      get { return _RepositoryConnector.Connection; }
    }


    /// <summary>
    /// Lock object used around access to the database
    /// </summary>
    private object _SqlLockObject = new object();

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="SqlCEContentLogStatusRepository"/> class.
    /// </summary>
    /// <param name="databasePath">
    /// The database path used to open the database (full database file path).
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// Occurs when databasePath is null
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Occurs when databasePath is empty
    /// </exception>
    public SqlCEContentLogStatusRepository(string databasePath)
    {

      // Null is checked on its own so that it raises ArgumentNullException. Empty and
      // whitespace-only paths raise ArgumentException.
      if (databasePath == null)
      {
        throw new ArgumentNullException("databasePath");
      }

      if (string.IsNullOrWhiteSpace(databasePath))
      {
        throw new ArgumentException("databasePath cannot be blank.");
      }

      string fileDir = Path.GetDirectoryName(databasePath);



      // The database folder is created before the connector is built, with default access rules
      // because none are passed.
      if (!Directory.Exists(fileDir))
      {
        CreateSqlCeDBDirectory(fileDir);
      }



      // Construction does not open the database. Open() must be called before any operation.
      _RepositoryConnector = new SqlCEContentLogStatusRepositoryConnector( databasePath);
    }

    /// <summary>
    /// Determines if a log exists for the given log identifier.
    /// </summary>
    /// <param name="logIdentifier">
    /// The log identifier.
    /// </param>
    /// <returns>
    /// True if the log exists; false otherwise.
    /// </returns>
    public bool ContentLogExists(Guid logIdentifier)
    {
      lock (_SqlLockObject)
      {
        // Checked inside the lock. A closed repository throws here rather than returning false,
        // unlike the Try methods.
        if (!IsOpen)
        {
          throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
        }

        const string SQL = @"SELECT COUNT(*) FROM CONTENTLOG WHERE Guid = @Guid";

        using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
        {
          command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = logIdentifier });
          SQLiteDataReader reader = command.ExecuteReader();
          reader.Read();
          // COUNT(*) always yields one row, so Read() always has a value here.
          long entryExists = Convert.ToInt64(reader[0], CultureInfo.InvariantCulture);

          if (entryExists == 0L)
          {
            reader.Close();
            return false;
          }

          reader.Close();
          return true;
        }

      }
    }

    /// <summary>
    /// Closes the database
    /// </summary>
    public void Close()
    {
      _RepositoryConnector.Close();
    }

    /// <summary>
    /// Open the database
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Occurs when the instance is already open.
    /// </exception> 
    public void Open()
    {
      // A second Open without a Close in between throws instead of reopening.
      if (!_RepositoryConnector.IsOpen)
      {
        _RepositoryConnector.Open();
        
      }
      else
      {
        throw new InvalidOperationException("the database has already being opened");
      }
    }

    /// <summary>
    /// Rebuild the repository (database) based on existing prepackaged content logs on the file system.
    /// </summary>
    /// <param name="logsRootFolder">
    /// The root file system folder where all .contentlog files exist.
    /// </param>
    /// <param name="switchingServers">When true, last update time is one day earlier</param>
    /// <returns>True if logs that were not in the database were added, otherwise false</returns>
    /// <remarks>
    /// This is a potentially lengthy operation. The main reason that the database may be deleted is loss
    /// or corruption of the database file. If the content logs still exist on the file system, we can reconstitute
    /// the database from the file system content logs. Simpler and cleaner to serially go through all the directories
    /// than to find content logs that are not in the database already.
    /// </remarks>
    public bool ReconcileLogsOnFileSystem(string logsRootFolder, bool switchingServers)
    {
      // Stays false when the folder is missing or when no file passes the name checks.
      bool addedLogs = false;

      // A missing root folder is not an error. Nothing is scanned and false is returned.
      if (Directory.Exists(logsRootFolder))
      {
        List<Tuple<Guid, string>> logFiles = new List<Tuple<Guid, string>>();

        // The .contentlog file extension is a convention for content logs so these files may be directly enumerated.
        DirectoryInfo logDirectoryInfo = new DirectoryInfo(logsRootFolder);
        // Only files whose names start with '$' are enumerated. The '.contentlog' suffix is then
        // checked separately, so a name like "$x.contentlog" qualifies and "y.contentlog" does
        // not.
        const string contentLogSearchPattern = "$*";

        if (logDirectoryInfo != null)
        {
          foreach (FileInfo file in logDirectoryInfo.EnumerateFiles(contentLogSearchPattern, SearchOption.AllDirectories))
          {
            if (file.Name.EndsWith(".contentlog", StringComparison.OrdinalIgnoreCase))
            {
              // We have to assume the name of the record and that it is indeed a log.
              string contentLogRecordNameMinusExt = file.Name.Substring(1, file.Name.IndexOf(".contentlog", StringComparison.OrdinalIgnoreCase) - 1);

              // Log record GUID has to be valid.
              Guid contentLogRecordGuid = CommonMethods.StringToGuid(contentLogRecordNameMinusExt);

              // Names that CommonMethods.StringToGuid maps to Guid.Empty are skipped, so no row is
              // ever keyed by the empty Guid from this scan.
              if (contentLogRecordGuid != Guid.Empty)
              {
                // The stored path is rebuilt without the leading '$'. "dir/$abc.contentlog" is
                // recorded as "dir/abc.contentlog".
                logFiles.Add(
                    new Tuple<Guid, string>(
                        contentLogRecordGuid,
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "{0}{1}{2}.contentlog",
                            file.Directory,
                            Path.DirectorySeparatorChar,
                            contentLogRecordNameMinusExt)));
              }
            }
          }
        }

        // Each file is added separately. One failure does not stop the rest.
        foreach (Tuple<Guid, string> log in logFiles)
        {
          // This is the fallback time, in UTC and one day earlier when switchingServers is set. It
          // is only kept if reading the stamp file below throws.
          DateTime addedDateTime = switchingServers ? DateTime.UtcNow.Subtract(TimeSpan.FromDays(1)) : DateTime.UtcNow;

          try
          {
            // Try to get the additional stat from the "Last Update Stamp" file.
            string logFileName = Path.GetFileName(log.Item2);
            string logDir = Path.GetDirectoryName(log.Item2);
            // The stamp path puts the '$' back in front of the recorded file name, so it points at
            // the file that was enumerated.
            string updateStampFilePath = logDir + Path.DirectorySeparatorChar + "$" + logFileName;
            FileInfo updateStampFileInfo = new FileInfo(updateStampFilePath);
            // LastWriteTime is local time, not UTC, so on this path the added time is stored in
            // local time rather than the UTC used by the fallback.
            addedDateTime = updateStampFileInfo.LastWriteTime;
          }
          catch (Exception) { }

          // Set before TryAdd runs, so the result is true whenever at least one candidate file was
          // found, even if every add failed.
          addedLogs = true;
          // Rebuilt records start as Sent with zero packagings and zero sends. They use the
          // constructor without a container id.
          ContentLogRecord contentLogRecord = new ContentLogRecord(log.Item1, log.Item2, ContentLogStatus.Sent, addedDateTime, 0, 0);

          string[] errors;
          // resetIfExists is true, so an existing row for the same Guid is deleted and replaced by
          // this file's record.
          TryAdd(contentLogRecord, true, out errors);

          // TryAdd returns an empty array when the row already exists or the insert count is off,
          // so those cases are not traced. Only failures with a message are reported.
          if ((errors != null) && (errors.Length > 0))
          {
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "{0} [{1}]", "Failed to Add Log to database", log.Item2));
          }
        }
      }

      return addedLogs;
    }

    /// <summary>
    /// Attempts to add a content container to the database.
    /// </summary>
    /// <param name="contentLogIdentifier">
    /// The container content identifier.
    /// </param>
    /// <param name="resetIfExists">
    /// Reset (remove then re-add) the container entry if it already exists.
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if the instance is added; false otherwise.
    /// </returns>
    public bool TryAdd(
        ContentLogRecord contentLogIdentifier,
        bool resetIfExists,
        out string[] errors)
    {
      if (contentLogIdentifier == null)
      {
        throw new ArgumentNullException("contentLogIdentifier");
      }

      lock (_SqlLockObject)
      {
        try
        {
          // Raised inside the try, so a closed repository is reported through errors with false.
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // Reset runs only when requested and a row exists. A failed delete returns false with
          // the delete's errors appended after this message.
          if (resetIfExists && ContentLogExists(contentLogIdentifier.Guid))
          {
            string[] resetErrors;
            bool voidDidSucceed = TryRemoveContentLog(contentLogIdentifier.Guid, out resetErrors);

            if (!voidDidSucceed)
            {
              string error = string.Format(CultureInfo.InvariantCulture, "ContentLog with guid '{0}' already exists in database and removal failed.", contentLogIdentifier.Guid);
              errors = (new string[] { error }).Concat(resetErrors).ToArray();
              return false;
            }
          }

          // Checked again after any reset. A row that is still present makes the add fail with an
          // empty, non-null errors array, which callers can tell apart from the null errors of
          // success.
          if (ContentLogExists(contentLogIdentifier.Guid))
          {
            errors = new string[] { };
            return false;
          }

          // The two insert paths differ in the timestamp. With a container id, AddedDateTime is
          // always the current UTC time and the record's own time is ignored. With no container
          // id, the record's AddedDatetime is stored as given.
          if (contentLogIdentifier.ContainerId != System.Guid.Empty)
          {
            const string SQL = @"INSERT INTO
          ContentLog
          (
            ContainerID
            ,Guid
            ,FullPath
            ,AddedDateTime
            ,ContentLogStatus
          )
          VALUES
          (
            @ContainerID
            ,@Guid
            ,@FullPath
            ,@AddedDateTime
            ,@ContentLogStatus
          )";

            using (SQLiteCommand insertCommand = new SQLiteCommand(SQL, Connection))
            {
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@ContainerID", DbType = DbType.Guid, Value = contentLogIdentifier.ContainerId });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogIdentifier.Guid });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@FullPath", DbType = DbType.String, Value = contentLogIdentifier.FileName });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@AddedDateTime", DbType = DbType.DateTime, Value = System.DateTime.UtcNow });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@ContentLogStatus", DbType = DbType.Int32, Value = ConvertStatusToInt(contentLogIdentifier.Status) });

              int rowCount = insertCommand.ExecuteNonQuery();

              // A failed insert returns an empty, non-null errors array. Success always leaves
              // errors null.
              if (rowCount != 1)
              {
                errors = new string[] { };
                return false;
              }

              errors = null;
              return true;
            }
          }
          else
          {
            const string SQL = @"INSERT INTO
          ContentLog
          (
            ContainerID
            ,Guid
            ,FullPath
            ,AddedDateTime
            ,ContentLogStatus
          )
          VALUES
          (
            @ContainerID
            ,@Guid
            ,@FullPath
            ,@AddedDateTime
            ,@ContentLogStatus
          )";

            using (SQLiteCommand insertCommand = new SQLiteCommand(SQL, Connection))
            {
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@ContainerID", DbType = DbType.Guid, Value = System.Guid.Empty });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogIdentifier.Guid });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@FullPath", DbType = DbType.String, Value = contentLogIdentifier.FileName });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@AddedDateTime", DbType = DbType.DateTime, Value = contentLogIdentifier.AddedDatetime });
              insertCommand.Parameters.Add(new SQLiteParameter { ParameterName = "@ContentLogStatus", DbType = DbType.Int32, Value = ConvertStatusToInt(contentLogIdentifier.Status) });

              int rowCount = insertCommand.ExecuteNonQuery();

              if (rowCount != 1)
              {
                errors = new string[] { };
                return false;
              }

              errors = null;
              return true;
            }
          }

        }
        catch (Exception e)
        {
          errors = new string[] { e.Message };
          return false;
        }
      }
    }

    /// <summary>
    /// Attempts to retrieve instances of all the content logs in the database
    /// </summary>
    /// <param name="contentLogRecord">
    /// The container content identifier.
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if success; false otherwise
    /// </returns>
    public bool TryGetAllContentLogRecord(
        out ContentLogRecord[] contentLogRecord,
        out string[] errors)
    {

      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // Reads every row with no filter and no order guarantee.
          const string SQL = @"SELECT * FROM ContentLog";

          using (DataTable dataTable = new DataTable())
          {
            dataTable.Locale = CultureInfo.InvariantCulture;
            using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
            {
              using (SQLiteDataAdapter sqlAdapter = new SQLiteDataAdapter(command))
              {
                sqlAdapter.Fill(dataTable);
              }
            }

            // An empty table is success here: the method returns true with an empty array. The
            // single and container lookups return false instead.
            if (dataTable.Rows.Count == 0)
            {
              contentLogRecord = new List<ContentLogRecord>().ToArray(); // empty array
              errors = null;
              return true;
            }

            List<ContentLogRecord> contentLogRecords = new List<ContentLogRecord>();

            int numRows = dataTable.Rows.Count;
            for (int i = 0; i < numRows; i++)
            {
              DataRow row = dataTable.Rows[i];
              // These casts assume each column comes back as exactly Guid, string, DateTime or
              // int. A NULL or a differently typed value throws InvalidCastException, which is
              // rethrown rather than returned as an error.
              Guid guid = (Guid)row["Guid"];
              string fullPath = (string)row["FullPath"];
              DateTime addedDateTime = (DateTime)row["AddedDateTime"];
              int numberOfPackagings = (int)row["NumberOfPackagings"];
              int numberOfSends = (int)row["NumberOfSends"];
              ContentLogStatus status = (ContentLogStatus)row["ContentLogStatus"];
              contentLogRecords.Add(new ContentLogRecord(guid, fullPath, status, addedDateTime, numberOfPackagings, numberOfSends));
            }
            contentLogRecord = contentLogRecords.ToArray();
            errors = null;
            return true;

          }

        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecord = null;
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecord = null;
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to retrieve instances of a container content identifier for a
    /// given PK.
    /// </summary>
    /// <param name="contentLogRecordIdentifier">
    /// The container content identifier.
    /// </param>
    /// <param name="contentLogRecord">
    /// The full path to the log or null if not found
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if the path is output; false otherwise.
    /// </returns>
    public bool TryGetContentLogRecord(
        Guid contentLogRecordIdentifier,
        out ContentLogRecord contentLogRecord,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          const string SQL = @"SELECT * FROM ContentLog WHERE Guid = @Guid";

          using (DataTable dataTable = new DataTable())
          {
            dataTable.Locale = CultureInfo.InvariantCulture;
            using (SQLiteCommand command = Connection.CreateCommand())
            {
              command.CommandText = SQL;
              command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogRecordIdentifier });
              using (SQLiteDataAdapter sqlAdapter = new SQLiteDataAdapter(command))
              {
                sqlAdapter.Fill(dataTable);
              }
            }

            if (dataTable.Rows.Count == 0)
            {
              string error = string.Format(
                  CultureInfo.InvariantCulture,
                  "No content log record found for '{0}'.",
                  contentLogRecordIdentifier);
              errors = new string[] { error };
              contentLogRecord = null;
              return false;
            }

            // Guid is not assumed unique in the table. Duplicates are reported instead of choosing
            // one row.
            if (dataTable.Rows.Count > 1)
            {
              string error = string.Format(
                  CultureInfo.InvariantCulture,
                  "Multiple content log record found for '{0}'.",
                  contentLogRecordIdentifier);
              errors = new string[] { error };
              contentLogRecord = null;
              return false;
            }

            DataRow row = dataTable.Rows[0];
            Guid guid = (Guid)row["Guid"];
            string fullPath = (string)row["FullPath"];
            DateTime addedDateTime = (DateTime)row["AddedDateTime"];
            int numberOfPackagings = (int)row["NumberOfPackagings"];
            int numberOfSends = (int)row["NumberOfSends"];
            ContentLogStatus status = (ContentLogStatus)row["ContentLogStatus"];
            contentLogRecord = new ContentLogRecord(guid, fullPath, status, addedDateTime, numberOfPackagings, numberOfSends);
            errors = null;
            return true;

          }

        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecord = null;
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecord = null;
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to retrieve instances of a container content identifier for a
    /// given PK.
    /// </summary>
    /// <param name="containerIdentifier">
    /// The container Guid.
    /// </param>
    /// <param name="contentLogRecords">
    /// Array of full paths to the log instances or an empty array if not found
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if the path is output; false otherwise.
    /// </returns>
    public bool TryGetContentLogRecordsForContainer(
        Guid containerIdentifier,
        out ContentLogRecord[] contentLogRecords,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          const string SQL = @"SELECT * FROM CONTENTLOG WHERE CONTAINERID = @ContainerID";

          using (DataTable dataTable = new DataTable())
          {
            dataTable.Locale = CultureInfo.InvariantCulture;
            using (SQLiteCommand command = Connection.CreateCommand())
            {
              command.CommandText = SQL;
              command.Parameters.Add(new SQLiteParameter { ParameterName = "@ContainerID", DbType = DbType.Guid, Value = containerIdentifier });
              using (SQLiteDataAdapter sqlAdapter = new SQLiteDataAdapter(command))
              {
                sqlAdapter.Fill(dataTable);
              }
            }

            // A container with no logs returns false together with an empty array rather than
            // null.
            if (dataTable.Rows.Count == 0)
            {
              string error = string.Format(
                  System.Globalization.CultureInfo.InvariantCulture,
                  "No contentlog records found for '{0}'.",
                  containerIdentifier);
              errors = new string[] { error };
              contentLogRecords = new List<ContentLogRecord>().ToArray(); // empty array
              return false;
            }

            List<ContentLogRecord> res = new List<ContentLogRecord>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
              DataRow row = dataTable.Rows[i];
              Guid guid = (Guid)row["Guid"];
              string fullPath = (string)row["FullPath"];
              int numberOfSends = (int)row["NumberOfSends"];
              int numberOfPackagings = (int)row["NumberOfPackagings"];
              ContentLogStatus status = (ContentLogStatus)row["ContentLogStatus"];
              Guid crid = (Guid)row["ContainerID"];
              DateTime addedDateTime = (DateTime)row["AddedDateTime"];
              // This is the only reader that fills in the container id from the row.
              ContentLogRecord crc = new ContentLogRecord(crid, guid, fullPath, status, addedDateTime, numberOfPackagings, numberOfSends);
              res.Add(crc);
            }
            contentLogRecords = res.ToArray();
            errors = null;
            return true;

          }
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecords = null;
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecords = null;
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Get content logs that have not been packaged or sent and are older than a specified time span.
    /// </summary>
    /// <param name="age">The age.</param>
    /// <param name="contentLogRecords">The returned content log records</param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if content log records (that are not NULL) successfully returned, otherwise false
    /// </returns>
    /// <remarks>
    /// Status.None content logs are likeliest culprits for having no number of packagins/sends.
    /// </remarks>
    [SuppressMessage(
                   "Microsoft.Design",
                   "CA1031:DoNotCatchGeneralExceptionTypes",
                   Justification = "Resiliency is required for multithreaded operation")]
    public bool TryGetUnprocessedContentLogRecords(
        TimeSpan age,
        out ContentLogRecord[] contentLogRecords,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // Status is not filtered here. Every row at or before the cutoff is returned, newest
          // first, and the packaging and send counts are not selected.
          const string SQL = @"SELECT [Guid], [ContainerID], [ContentLogStatus], [AddedDateTime], [FullPath] FROM [ContentLog] WHERE [AddedDateTime] <= @AgedDateTime ORDER BY [AddedDateTime] DESC";

          // The cutoff is computed in local time and then converted to UTC to match the stored UTC
          // times. For example, with age = 2 hours at 14:00 local in UTC+1, the cutoff is 12:00
          // local, which is 11:00 UTC.
          DateTime agedDateTime = DateTime.Now.Subtract(age);
          agedDateTime = agedDateTime.ToUniversalTime();

          using (DataTable dataTable = new DataTable())
          {
            dataTable.Locale = CultureInfo.InvariantCulture;
            using (SQLiteCommand command = Connection.CreateCommand())
            {
              command.CommandText = SQL;
              command.Parameters.Add(new SQLiteParameter { ParameterName = "@AgedDateTime", DbType = DbType.DateTime, Value = agedDateTime });
              using (SQLiteDataAdapter sqlAdapter = new SQLiteDataAdapter(command))
              {
                sqlAdapter.Fill(dataTable);
              }
            }

            // No matching rows counts as failure: the method returns false with a message and an
            // empty array, not null.
            if (dataTable.Rows.Count == 0)
            {
              string error = string.Format(
                  CultureInfo.InvariantCulture,
                  "No contentlog records found older than '{0}'.",
                  agedDateTime);
              errors = new string[] { error };
              contentLogRecords = new List<ContentLogRecord>().ToArray(); // empty array
              return false;
            }

            List<ContentLogRecord> res = new List<ContentLogRecord>();

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
              DataRow row = dataTable.Rows[i];
              Guid guid = (Guid)row["Guid"];
              string fullPath = (string)row["FullPath"];
              // These columns are not in the SELECT, so the returned records always carry zero
              // counts, whatever is stored.
              int numberOfSends = 0; // not needed here, and getting it is a costly query.
              int numberOfPackagings = 0; // not needed here, and getting it is a costly query.
              ContentLogStatus status = (ContentLogStatus)row["ContentLogStatus"];
              Guid crid = (Guid)row["ContainerID"];
              DateTime addedDateTime = (DateTime)row["AddedDateTime"];
              ContentLogRecord crc = new ContentLogRecord(crid, guid, fullPath, status, addedDateTime, numberOfPackagings, numberOfSends);
              res.Add(crc);
            }
            contentLogRecords = res.ToArray();
            errors = null;
            return true;

          }
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecords = null;
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          contentLogRecords = null;
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to increment the contentlog number of packaging
    /// </summary>
    /// <param name="contentLogRecordIdentifier">The content log record identifier.</param>
    /// <param name="currentNumberOfPackaging">current number of packaging</param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if the path is output; false otherwise.
    /// </returns>
    /// <exception cref="InvalidOperationException">Database Not Open or contentlog not found.</exception>
    public bool TryIncrementContentLogNumberOfPackaging(
        Guid contentLogRecordIdentifier,
        out long? currentNumberOfPackaging,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // COALESCE treats a NULL count as 0, so the first increment stores 1.
          string SQL = @"UPDATE ContentLog SET NumberOfPackagings = COALESCE(NumberOfPackagings, 0) + 1
                           WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogRecordIdentifier });

            int rowCount = command.ExecuteNonQuery();

            // This throw is caught below, so a missing Guid becomes false with errors and no
            // exception reaches the caller.
            if (rowCount == 0)
            {
              throw new InvalidOperationException(
                  String.Format(CultureInfo.InvariantCulture, "No content log with the Guid {0} exists.", contentLogRecordIdentifier));
            }
          }

          // The value is read back after the update, while the same lock is still held. For a
          // count of 4, the caller receives 5.
          SQL = @"SELECT NumberOfPackagings FROM ContentLog WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogRecordIdentifier });
            SQLiteDataReader reader = command.ExecuteReader();
            reader.Read();
            currentNumberOfPackaging = Convert.ToInt64(reader["NumberOfPackagings"], CultureInfo.InvariantCulture);
            reader.Close();
          }

          // Success
          errors = null;
          return true;
        }
        catch (InvalidOperationException e)
        {
          currentNumberOfPackaging = null;
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (SQLiteException e)
        {
          currentNumberOfPackaging = null;
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to increment the contentlog number of sends
    /// </summary>
    /// <param name="contentLogRecordIdentifier">The content log record identifier.</param>
    /// <param name="currentNumberOfSends">current number of sends</param>
    /// <param name="errors">
    /// Output parameter used to signal errors.
    /// </param>
    /// <returns>
    /// True if the path is output; false otherwise.
    /// </returns>
    /// <exception cref="InvalidOperationException">Database Not Open or contentlog not found.</exception>
    public bool TryIncrementContentLogNumberOfSends(
        Guid contentLogRecordIdentifier,
        out long? currentNumberOfSends,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // COALESCE treats a NULL count as 0, so the first increment stores 1.
          string SQL = @"UPDATE ContentLog SET NumberOfSends = COALESCE(NumberOfSends, 0) + 1
                           WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogRecordIdentifier });

            int rowCount = command.ExecuteNonQuery();

            if (rowCount == 0)
            {
              throw new InvalidOperationException(
                  String.Format(CultureInfo.InvariantCulture, "No content log with the Guid {0} exists.", contentLogRecordIdentifier));
            }
          }

          // The value is read back after the update, while the same lock is still held, so it
          // includes this increment.
          SQL = @"SELECT NumberOfSends FROM ContentLog WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogRecordIdentifier });
            SQLiteDataReader reader = command.ExecuteReader();
            reader.Read();
            currentNumberOfSends = Convert.ToInt64(reader["NumberOfSends"], CultureInfo.InvariantCulture);
            reader.Close();
          }

          // Success
          errors = null;
          return true;
        }
        catch (InvalidOperationException e)
        {
          currentNumberOfSends = null;
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (SQLiteException e)
        {
          currentNumberOfSends = null;
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to log that the content logs stored at the given path were sent,
    /// updating their time stamp and incrementing their number of sends.
    /// </summary>
    /// <param name="containerFullPath">
    /// The Container packaging that was sent.
    /// </param>
    ///<param name="sentDateTime">
    /// Time the containers and contentlogs were sent
    /// </param>
    /// <param name="errors">
    /// The errors is null on success, otherwise an array of errors on failures
    /// </param>
    /// <returns>
    /// True if the container was logged; false otherwise.
    /// </returns>
    public bool TryLogContainerAndContentLogsSent(
      string containerFullPath,
      DateTime sentDateTime,
      out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // Matching is by exact FullPath, and every matching row is updated. The affected-row
          // count is not checked, so the method returns true even when no row matches.
          string sqlContentLogUpdate = @"UPDATE ContentLog SET AddedDateTime = @AddedDateTime, NumberOfSends = COALESCE(NumberOfSends, 0) + 1
                         WHERE [FullPath] = @FullPath";
          using (SQLiteCommand cmdContentLogUpdate = new SQLiteCommand(sqlContentLogUpdate, Connection))
          {
            // The send time overwrites AddedDateTime, so the age used by
            // TryGetUnprocessedContentLogRecords is measured from the last send.
            cmdContentLogUpdate.Parameters.Add(new SQLiteParameter { ParameterName = "@AddedDateTime", DbType = DbType.DateTime, Value = sentDateTime });
            cmdContentLogUpdate.Parameters.Add(new SQLiteParameter { ParameterName = "@FullPath", DbType = DbType.String, Value = containerFullPath });
            cmdContentLogUpdate.ExecuteNonQuery();
            errors = null; // signals success
            return true; // success
          }
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to remove a single content log by content identifier.
    /// </summary>
    /// <param name="contentLogIdentifier">
    /// The content log identifier.
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors. The errors value should be ignored if the 
    /// method returns with a success.
    /// </param>
    /// <returns>
    /// True if the container content is removed; false otherwise.
    /// </returns>
    /// <remarks>
    /// Errors may occur if the content is stored in two containers.
    /// </remarks>
    public bool TryRemoveContentLog(
        Guid contentLogIdentifier,
        out string[] errors)
    {
      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          const string SQL = @"DELETE FROM CONTENTLOG WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogIdentifier });

            int rowCount = command.ExecuteNonQuery();

            // Zero deleted rows is a failure. TryAdd relies on this when it resets a row.
            if (rowCount < 1)
            {
              errors = new string[] { "the guid does not exit" };
              return false;
            }
          }

          errors = null;
          return true;
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to Update the Content Log Container Field
    /// </summary>
    /// <param name="contentLogIdentifier">
    /// The content log identifier.
    /// </param>
    /// <param name="containerIdentifier">
    /// The container identifier.
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors. The errors value should be ignored if the 
    /// method returns with a success.
    /// </param>
    /// <returns>
    /// True if the content log is updated; false otherwise.
    /// </returns>
    /// <remarks>
    /// Errors may occur if the content is stored in two containers.
    /// </remarks>
    public bool TryUpdateContentLogContainer(
        Guid contentLogIdentifier,
        Guid containerIdentifier,
        out string[] errors)
    {
      // Empty Guids throw rather than return false, so an existing row cannot be moved into or out
      // of the empty container through this method.
      if (contentLogIdentifier == default(Guid))
      {
        throw new ArgumentException("contentLogIdentifier is default");
      }

      if (containerIdentifier == default(Guid))
      {
        throw new ArgumentException("containerGuid is default");
      }

      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          const string SQL = @"UPDATE CONTENTLOG SET ContainerID = @ContainerID WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@ContainerID", DbType = DbType.Guid, Value = containerIdentifier });
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogIdentifier });

            int rowCount = command.ExecuteNonQuery();

            // Zero updated rows means no row has that Guid.
            if (rowCount < 1)
            {
              errors = new string[] { "contentLogGuid does not exist" };
              return false;
            }
          }

          errors = null;
          return true;
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Attempts to update the contentlog status
    /// </summary>
    /// <param name="contentLogIdentifier">
    /// The content log identifier.
    /// </param>
    /// <param name="newStatus">
    /// The new status.
    /// </param>
    /// <param name="errors">
    /// Output parameter used to signal errors. The errors value should be ignored if the 
    /// method returns with a success.
    /// </param>
    /// <returns>
    /// True if the content log is updated; false otherwise.
    /// </returns>
    /// <remarks>
    /// Errors may occur if the content is stored in two containers.
    /// </remarks>
    public bool TryUpdateContentLogStatus(
        Guid contentLogIdentifier,
        ContentLogStatus newStatus,
        out string[] errors)
    {
      // None is rejected with an exception before the lock, not reported through errors.
      if (newStatus == ContentLogStatus.None)
      {
        throw new ArgumentException("ContentLogStatus is none");
      }
      if (contentLogIdentifier == default(Guid))
      {
        throw new ArgumentException("contentLogIdentifier is not valid");
      }

      lock (_SqlLockObject)
      {
        try
        {
          if (!IsOpen)
          {
            throw new InvalidOperationException("Repository is not open. Call Open() method before performing an operation.");
          }

          // Changing status also resets AddedDateTime to the current UTC time, which restarts the
          // record's age.
          const string SQL = @"UPDATE CONTENTLOG SET ContentLogStatus = @ContentLogStatus, AddedDateTime = @AddedDateTime WHERE Guid = @Guid";
          using (SQLiteCommand command = new SQLiteCommand(SQL, Connection))
          {
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@Guid", DbType = DbType.Guid, Value = contentLogIdentifier });
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@ContentLogStatus", DbType = DbType.Int32, Value = ConvertStatusToInt(newStatus)});
            command.Parameters.Add(new SQLiteParameter { ParameterName = "@AddedDateTime", DbType = DbType.DateTime, Value = System.DateTime.UtcNow });
            int rowCount = command.ExecuteNonQuery();

            if (rowCount < 1)
            {
              errors = new string[] { "contentLogGuid does not exist" };
              return false;
            }
          }

          errors = null;
          return true;
        }
        catch (InvalidOperationException e)
        {
          errors = new string[] { e.ToString() };
          return false;

        }
        catch (SQLiteException e)
        {
          errors = new string[] { e.ToString() };
          return false;
        }
        catch (Exception)
        {
          throw;  // Serious
        }
      }
    }

    /// <summary>
    /// Assembles DirectorySecurity object from array of FileSystemAccessRule objects
    /// </summary>
    /// <param name="rules">Array of FileSystemAccessRule objects to use for construction</param>
    /// <returns>Newly created DirectorySecurity object</returns>
    private static DirectorySecurity AssembleDirectorySecurityAccessControl(FileSystemAccessRule[] rules)
    {
      DirectorySecurity ds = new DirectorySecurity();

      // Rules are added in array order.
      foreach(FileSystemAccessRule fsar in rules)
        ds.AddAccessRule(fsar);

      return ds;
    }

    private static int ConvertStatusToInt(ContentLogStatus contentLogStatus)
    {
      // For an enum, GetHashCode returns its underlying integer value. The readers cast that
      // integer straight back to ContentLogStatus, so the stored number must be the enum's numeric
      // value.
      return contentLogStatus.GetHashCode();
    }

    private static System.IO.DirectoryInfo CreateSqlCeDBDirectory(string directoryPath)
    {
      return CreateSqlCeDBDirectory(directoryPath, null);
    }

    private static System.IO.DirectoryInfo CreateSqlCeDBDirectory(string directoryPath, FileSystemAccessRule[] rules)
    {
      // A null or empty rules array falls back to the default access control of the parent folder.
      if (rules != null && rules.Length > 0)
        return System.IO.Directory.CreateDirectory(directoryPath, AssembleDirectorySecurityAccessControl(rules));
      else
        return System.IO.Directory.CreateDirectory(directoryPath);
    }
  }
}
