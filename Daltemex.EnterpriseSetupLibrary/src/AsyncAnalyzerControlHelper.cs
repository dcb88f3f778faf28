using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Daltemex.Backbone_Analyzer_Library;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary.Properties;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// AsyncAnalyzerControlHelper
	/// </summary>
	public class AsyncAnalyzerControlHelper {
		/// <summary>
		/// Collects the lines written to the analysis log. It is cleared before each run, is filled
		/// by the worker task, and is written out only when it holds at least one line.
		/// </summary>
		private readonly List<string> _AnalyzerResults = new List<string>();

		/// <summary>Initializes a new instance of the <see cref="AsyncAnalyzerControlHelper" /> class.</summary>
		public AsyncAnalyzerControlHelper() { IsComplete = false; }

		#region Repair:Public bool

		/// <summary>Gets or sets a value indicating whether [repair].</summary>
		/// <value>
		///   <c>true</c> if [repair]; otherwise, <c>false</c>.</value>
		public bool Repair { get; set; }

		#endregion

		#region SqlServerPort:Public int

		/// <summary>
		///   Gets or sets the sql server port.
		/// </summary>
		/// <value>
		///   The sql server port.
		/// </value>
		public int SqlServerPort { get; set; }

		#endregion

		#region IsSqlServer:Public bool

		/// <summary>
		///   Gets or sets a value indicating whether this instance is SQL server.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is SQL server; otherwise, <c>false</c>.
		/// </value>
		public bool IsSqlServer { get; set; }

		#endregion

		#region SqlServerName:Public string

		/// <summary>
		///   Gets or sets the name of the sql server.
		/// </summary>
		/// <value>
		///   The name of the sql server.
		/// </value>
		public string SqlServerName { get; set; }

		#endregion

		#region SqlDatabaseName:Public string

		/// <summary>
		///   Gets or sets the name of the sql database.
		/// </summary>
		/// <value>
		///   The name of the sql database.
		/// </value>
		public string SqlDatabaseName { get; set; }

		#endregion

		#region SqlAuthUsername:Public string

		/// <summary>
		///   Gets or sets the sql authentication username.
		/// </summary>
		/// <value>
		///   The sql authentication username.
		/// </value>
		public string SQLAuthUsername { get; set; }

		/// <summary>
		///   Gets or sets the sql authentication password.
		/// </summary>
		/// <value>
		///   The sql authentication password.
		/// </value>
		public string SQlAuthPassword { get; set; }

		#endregion

		#region SQLServerUseWinAuth:Public bool

		/// <summary>Gets or sets a value indicating whether the sql server connection uses windows authentication.</summary>
		/// <value>
		///   <c>true</c> if windows authentication is used; otherwise, <c>false</c>.</value>
		public bool SQLServerUseWinAuth { get; set; }

		#endregion

		#region DatabasePathName:Public string

		/// <summary>
		///   Gets or sets the name of the database path.
		/// </summary>
		/// <value>
		///   The name of the database path.
		/// </value>
		public string DatabasePathName { get; set; }

		#endregion

		#region IsComplete:Public bool

		/// <summary>
		///   Gets or sets a value indicating whether this instance is complete.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is complete; otherwise, <c>false</c>.
		/// </value>
		public bool IsComplete { get; set; }

		#endregion

		#region StatusChanged event:Public event EventHandler<AsyncServiceControlArgs> StatusChanged

		/// <summary>
		///   StatusChanged event; raised when the status of the analysis changes.
		/// </summary>
		public event EventHandler<AsyncServiceControlArgs> StatusChanged {
			add       { _statusChanged += value; }
			remove    { _statusChanged -= value; }
		}

		#endregion

		#region _statusChanged:Private event EventHandler<AsyncServiceControlArgs>

		/// <summary>
		/// Backing field for StatusChanged. The On* methods read it directly so that nothing is
		/// raised when there are no subscribers.
		/// </summary>
		private event EventHandler<AsyncServiceControlArgs> _statusChanged;

		#endregion

		#region Analyze:Public void Analyze(bool  repair)

		/// <summary>
		///   Does the work.
		/// </summary>
		/// <param name="repair">
		///   if set to <c>true</c> [repair].
		/// </param>
		public void Analyze(bool repair) {
			// Stores the flag before the worker starts, so DoWork and RepairDatabase see the value
			// passed here. The call returns at once and the work runs on a task.
			Repair = repair;
			CreateDelayedWorker();
		}

		#endregion

		#region CreateDelayedWorker:Private void CreateDelayedWorker()

		/// <summary>
		/// Runs DoWork on a task-pool thread after a 100 ms pause. Exceptions from DoWork stay on
		/// the unobserved task, and status is reported only through StatusChanged.
		/// </summary>
		private void CreateDelayedWorker() {
			Action worker = new Action(
				() => {
					System.Threading.Thread.Sleep(100);
					DoWork();
				}
			);
			Task.Factory.StartNew(worker);
		}

		#endregion

		#region DoWork:Private void DoWork()

		private void DoWork() {
			// Database Check
			if (IsSqlServer == false) {
				// In local-file mode the path is always recomputed here, so any value set on
				// DatabasePathName beforehand is overwritten.
				DatabasePathName = CacheMover.GetSqlCEDatabaseFullPath();
				if (File.Exists(DatabasePathName) == false) {
					// A missing database file counts as completion with nothing to analyze. No log
					// is written because the results list is not touched.
					OnCompleted();
					return;
				}

				_AnalyzerResults.Clear();
				try {
					// RepairDatabase raises OnCompleted in its own finally block, so completion is
					// signalled even if it throws. The empty catch only keeps the task from
					// faulting.
					RepairDatabase(string.Empty, string.Empty, 0, string.Empty, string.Empty, false, true, DatabasePathName, Repair);
				}
				catch {
				}
			}
			else {
				if (string.IsNullOrEmpty(SqlServerName)) {
					OnProgressMade("The Sql Server name cannot be blank.");
					// Keeps the message visible for three seconds before completion is raised.
					System.Threading.Thread.Sleep(3000);
					OnCompleted();
					return;
				}
				_AnalyzerResults.Clear();
				try {
					RepairDatabase(SqlServerName, SqlDatabaseName, SqlServerPort, SQLAuthUsername, SQlAuthPassword, SQLServerUseWinAuth, false, string.Empty, Repair);
				}
				catch {
				}
			}

			// Any error or result line from either branch ends up in a timestamped file, for
			// example "Analyze 2024.01.31 14.05.09.txt". Using one file per run avoids appending
			// to an earlier log.
			if (_AnalyzerResults.Count > 0) {
				var APath = CacheMover.GetDataServerLogDirectory();
				// The directory of the log path is taken, so the returned path is treated as a
				// file path within the log folder.
				var dir = Path.GetDirectoryName(APath);

				try {
					if (!Directory.Exists(dir)) {
						Directory.CreateDirectory(dir);
					}
					APath = dir + @"\Analyze " + DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + ".txt";
					File.AppendAllLines(APath, _AnalyzerResults);
				}
				catch (Exception exception) {
					// A failure to write the log is only traced and never stops the run.
					System.Diagnostics.Trace.TraceError(@"RunAnalyzerInternal {0}", exception);
				}
			}
		}

		#endregion

		#region FormatTelvidorString:Public string FormatTelvidorString(string s1, string s2)

		/// <summary>Formats the telvidor string.</summary>
		/// <param name="s1">The s1.</param>
		/// <param name="s2">The s2.</param>
		/// <returns></returns>
		public static string FormatTelvidorString(string s1, string s2) {
			// Joins the parts with two spaces. For example ("A", "B") gives "A  B", and ("", "")
			// gives two spaces.
			var builder = new System.Text.StringBuilder();
			builder.Append(s1);
			builder.Append("  ");
			builder.Append(s2);
			builder.Append("");
			return builder.ToString();
		}

		/// <summary>Formats the telvidor string.</summary>
		/// <param name="s1">The s1.</param>
		/// <param name="s2">The s2.</param>
		/// <param name="s3">The s3.</param>
		/// <returns></returns>
		public static string FormatTelvidorString(string s1, string s2, string s3) {
			var builder = new System.Text.StringBuilder();
			builder.Append(s1);
			builder.Append("  ");
			builder.Append(s2);
			builder.Append("  ");
			builder.Append(s3);
			builder.Append("");
			return builder.ToString();
		}

		/// <summary>Formats the telvidor string.</summary>
		/// <param name="s1">The s1.</param>
		/// <param name="s2">The s2.</param>
		/// <param name="s3">The s3.</param>
		/// <param name="s4">The s4.</param>
		/// <returns></returns>
		public static string FormatTelvidorString(string s1, string s2, string s3, string s4) {
			var builder = new System.Text.StringBuilder();
			builder.Append(s1);
			builder.Append("  ");
			builder.Append(s2);
			builder.Append("  ");
			builder.Append(s3);
			builder.Append("  ");
			builder.Append(s4);
			builder.Append("");
			return builder.ToString();
		}

		#endregion

		#region RepairDatabase:Private void RepairDatabase(string serverName, string databaseName, int serverPort, string username, string password, bool winAuth, bool isCe, string dbLocation, bool repair)

		/// <summary>
		///   Repairs the database.
		/// </summary>
		/// <param name="serverName">
		///   Name of the server.
		/// </param>
		/// <param name="databaseName">
		///   Name of the database.
		/// </param>
		/// <param name="serverPort">The server port.</param>
		/// <param name="username">
		///   The username.
		/// </param>
		/// <param name="password">
		///   The password.
		/// </param>
		/// <param name="winAuth">
		///   if set to <c>true</c> [win auth].
		/// </param>
		/// <param name="isCe">if set to <c>true</c> [is ce].</param>
		/// <param name="dbLocation">The db location.</param>
		/// <param name="repair">if set to <c>true</c> [repair].</param>
		private void RepairDatabase(string serverName, string databaseName, int serverPort, string username, string password, bool winAuth, bool isCe, string dbLocation, bool repair) {
			// Runs the analysis in either local-file mode or SQL Server mode and reports progress.
			// OnCompleted always fires once from the finally block, including on early returns.
			OnProgressMade("Analyzing Data Server DataBase");
			try {
				if (isCe) {
					// If the file is missing, no analysis runs, but "complete" is still reported.
					if (File.Exists(dbLocation)) {
						try {
							var sqlReader = new BackboneSQLiteConnection(dbLocation);
							DoAnalysis(sqlReader, repair);
						}
						catch (Exception exception) {
							var builder = new System.Text.StringBuilder();
							var status = "SQLCe database Error: " + exception.Message;
							OnProgressMade(status);
							builder.Append(status);
							builder.Append(Environment.NewLine);
							builder.Append(exception.Message);
							_AnalyzerResults.Add(builder.ToString());
							// Keeps the error on screen for five seconds before completion is
							// signalled.
							System.Threading.Thread.Sleep(5000);
							return;
						}
					}
					OnProgressMade("Database Analysis is complete");
					System.Threading.Thread.Sleep(3000);
				}
				else {
					try {
						var sqlReader = new BackboneSqlServerConnection(serverName, serverPort, databaseName, username, password, winAuth, false);
						// DoAnalysis either returns true or throws, so the success message appears
						// only when it did not throw.
						if (DoAnalysis(sqlReader, repair)) {
							OnProgressMade("Database Analysis is complete");
							System.Threading.Thread.Sleep(3000);
						}
					}
					catch (Exception exception) {
						var builder = new System.Text.StringBuilder();
						var status = "SQL Server Error: " + exception.Message;
						OnProgressMade(status);
						builder.Append(status);
						builder.Append(Environment.NewLine);
						builder.Append(exception.Message);
						_AnalyzerResults.Add(builder.ToString());
						System.Threading.Thread.Sleep(3000);
						return;
					}
				}
			}
			finally {
				OnCompleted();
			}
		}

		#endregion

		/// <summary>
		/// Reads every record, logs analyzer errors sorted by code, then, with repair set, writes the
		/// relative-path updates in one update scope. The connection is disposed only on the success path.
		/// </summary>
		private bool DoAnalysis(IBackboneSqlConnection sqlReader, bool repair) {
			var builder = new System.Text.StringBuilder();

			// read database
			sqlReader.Read();

			// check errors
			builder.Append("Analyzing Database");
			_AnalyzerResults.Add("Analyzing Database");
			builder.Append(Environment.NewLine);
			var analzyzer = new Analyzer();
			// The record count is folders plus items, shown with thousands separators. For example
			// 1234 + 5 gives "1,239".
			var recordsToCheck = string.Format("{0:#,##0}", (sqlReader.Folders.Count + sqlReader.Items.Count));
			var status = string.Format(Resources.Analyzing, recordsToCheck);
			OnProgressMade(status);
			analzyzer.Analyze(sqlReader.Folders, sqlReader.Items);
			if (analzyzer.Errors.Length == 0) {
				builder.Append(FormatTelvidorString("No errors found.", ""));
				_AnalyzerResults.Add("No errors found.");
			}
			else {
				foreach (var error in analzyzer.Errors.OrderBy(e => e.Code)) {
					// The custom format pads the code to three digits, so code 7 gives "[Error
					// 007]: ".
					builder.Append(((int) (error.Code)).ToString(@"[Error 000]: "));
					_AnalyzerResults.Add(FormatTelvidorString( ((int) (error.Code)).ToString(@"[Error 000]: "), ErrorWriter.GetErrorDisplayText(error)));
					builder.Append(ErrorWriter.GetErrorDisplayText(error));
					builder.Append(Environment.NewLine);
				}
				builder.Append(Environment.NewLine);
			}
			builder.Append(Environment.NewLine);
			builder.Append(FormatTelvidorString("", ""));
			_AnalyzerResults.Add("");
			builder.Append(Environment.NewLine);
			builder.Append(FormatTelvidorString(analzyzer.Errors.Length.ToString(), " errors were found. "));
			_AnalyzerResults.Add(FormatTelvidorString(analzyzer.Errors.Length.ToString(), " errors were found. "));
			builder.Append(Environment.NewLine);

			// find records that need those Relative paths
			builder.Append(Environment.NewLine);
			var folders = analzyzer.UpdateRelativePathsFiles(sqlReader.Items);
			var countdowntot = folders.Count;
			if (repair && countdowntot > 0) {
				var count = 0;
				// All record updates share one BeginUpdate scope, which is disposed after the last
				// record is written.
				using (sqlReader.BeginUpdate()) {
					foreach (var folder in folders) {
						count = count + 1;
						// Progress is 1-based, so the final message shows count equal to total,
						// for example 3 of 3.
						status = string.Format(Resources.Updating, count, countdowntot);
						OnProgressMade(status);
						sqlReader.UpdateRecord(folder);
					}
				}
			}
			// close sql
			sqlReader.Dispose();
			return true;
		}

		#region OnProgressMade:Private void OnProgressMade(string status)

		/// <summary>
		///   Called when [progress made].
		/// </summary>
		/// <param name="status">
		///   The status.
		/// </param>
		private void OnProgressMade(string status) {
			if (_statusChanged != null) {
				_statusChanged(this, new AsyncServiceControlArgs { Status = status, IsCompleted = false });
			}
		}

		#endregion

		#region OnCompleted:Private void OnCompleted()

		/// <summary>
		///   Called when [completed].
		/// </summary>
		private void OnCompleted() {
			if (_statusChanged != null) {
				// IsComplete is set only when a subscriber exists. With no handlers it stays
				// false.
				IsComplete = true;
				_statusChanged(this, new AsyncServiceControlArgs { IsCompleted = true});
			}
		}

		#endregion
	}
}
