/*
 * Wraps the backbone analyzer library to check a file-based store or a SQL Server database,
 * optionally repair it, and return a text report. AnalyzeRepair picks the store from IsSqlServer,
 * validates the file path or server name, and hands the connection settings to RepairDatabase.
 * RepairDatabase opens the matching backbone connection and runs DoAnalysis. DoAnalysis reads
 * folders and items and lists errors by code; when repair is requested it alternates repair and
 * re-analysis until a repair pass returns false, then reports the fixed and remaining counts.
 * Alongside the returned text, a shorter line list is gathered in _AnalyzerResults and cleared at
 * the start of each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daltemex.Backbone_Analyzer_Library;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    internal class Analyzer : IDisposable
    {
        /// <summary>
        /// Holds the report or error text of the latest run; each run overwrites it.
        /// </summary>
        string _ResultText;
        /// <summary>
        /// Cleared in AnalyzeRepair before each repair call, so it reflects only the latest run.
        /// </summary>
        private readonly List<string> _AnalyzerResults = new List<string>();

        public string DatabasePathName { get; set; }

        public bool IsSqlServer { get; set; }

        public string SqlDatabaseName { get; set; }

        public string SqlServerName { get; set; }

        public int SqlServerPort { get; set; }

        public string SQLAuthUsername { get; set; }

        public string SQlAuthPassword { get; set; }

        public bool SQLServerUseWinAuth { get; set; }

        /// <summary>
        /// Joins the parts with two spaces and ends with a newline, e.g. ("3", " errors were found.
        /// ") gives "3   errors were found. " followed by a newline.
        /// </summary>
        public static string FormatTelvidorString(string s1, string s2)
        {
            StringBuilder stringbuilder = new StringBuilder();
            stringbuilder.Append(s1);
            stringbuilder.Append("  ");
            stringbuilder.Append(s2);
            stringbuilder.Append(Environment.NewLine);
            return stringbuilder.ToString();
        }

        public static string FormatTelvidorString(string s1, string s2, string s3)
        {
            StringBuilder stringbuilder = new StringBuilder();
            stringbuilder.Append(s1);
            stringbuilder.Append("  ");
            stringbuilder.Append(s2);
            stringbuilder.Append("  ");
            stringbuilder.Append(s3);
            stringbuilder.Append(Environment.NewLine);
            return stringbuilder.ToString();
        }

        /// <summary>
        /// Same pattern with four parts; the repair summary passes single spaces as the second and
        /// fourth parts.
        /// </summary>
        public static string FormatTelvidorString(string s1, string s2, string s3, string s4)
        {
            StringBuilder stringbuilder = new StringBuilder();
            stringbuilder.Append(s1);
            stringbuilder.Append("  ");
            stringbuilder.Append(s2);
            stringbuilder.Append("  ");
            stringbuilder.Append(s3);
            stringbuilder.Append("  ");
            stringbuilder.Append(s4);
            stringbuilder.Append(Environment.NewLine);
            return stringbuilder.ToString();
        }

        /// <summary>
        /// For the file store, a missing file returns a message and skips analysis; for SQL Server
        /// only a blank server name is rejected before connecting, and the database name, port and
        /// credentials are passed as they are.
        /// </summary>
        public string AnalyzeRepair(bool repair)
        {
            if (!IsSqlServer)
            {
                 if (!File.Exists(DatabasePathName))
                 {
                    return "The file you have chosen does not exist.";
                 }

                _AnalyzerResults.Clear();
                // Server arguments are empty and isCe is true, so RepairDatabase takes the
                // file-connection branch.
                return RepairDatabase(string.Empty, string.Empty, 0, string.Empty, string.Empty, false, true, DatabasePathName, repair);
            }
            
            if (string.IsNullOrEmpty(SqlServerName))
            {
                return "The Sql Server name cannot be blank.";
            }

            _AnalyzerResults.Clear();
            return RepairDatabase(SqlServerName, SqlDatabaseName, SqlServerPort, SQLAuthUsername, SQlAuthPassword, SQLServerUseWinAuth, false, string.Empty, repair);
        }

        public void Dispose(){}

        /// <summary>
        /// Exceptions from opening the connection or analysing are caught and turned into a report
        /// that starts with a "Could not repair" line followed by the exception message, so callers
        /// get text instead of an exception. The file's existence is checked again here.
        /// </summary>
        string RepairDatabase(string serverName, string databaseName, int serverPort, string username, string password,
                                           bool winAuth, bool isCe, string dbLocation, bool repair)
        {
            string returnValue;
            if (isCe)
            {
                if(File.Exists(dbLocation))
                {
                    try
                    {
                        BackboneSQLiteConnection sqlReader = new BackboneSQLiteConnection(dbLocation);
                        returnValue = DoAnalysis(sqlReader, repair);
                    }
                    catch (Exception e)
                    {
                        StringBuilder returnMessageBuilder = new StringBuilder();
                        returnMessageBuilder.Append("Could not repair SQLCe database");
                        returnMessageBuilder.Append(Environment.NewLine);
                        returnMessageBuilder.Append(e.Message);
                        _ResultText = returnMessageBuilder.ToString();
                        _AnalyzerResults.Add(_ResultText);

                        returnValue = _ResultText;
                    }
                }
                else
                {
                    return "File doesn't exist";
                }
            }
            else
            {
                try
                {
                    var sqlReader = new BackboneSqlServerConnection(serverName, serverPort, databaseName, username, password, winAuth, false);
                    returnValue = DoAnalysis(sqlReader, repair);
                }
                catch (Exception e)
                {
                    StringBuilder returnMessageBuilder = new StringBuilder();
                    returnMessageBuilder.Append("Could not repair SQL Server database");
                    returnMessageBuilder.Append(Environment.NewLine);
                    returnMessageBuilder.Append(e.Message);
                    _ResultText = returnMessageBuilder.ToString();
                    _AnalyzerResults.Add(_ResultText);

                    returnValue = _ResultText;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Read is called first so Folders and Items are loaded before the analyzer uses them.
        /// </summary>
        string DoAnalysis(IBackboneSqlConnection sqlReader, bool repair)
        {
            StringBuilder resultsBuilder = new StringBuilder();

            sqlReader.Read();

            resultsBuilder.Append("Analyzing Database");
            _AnalyzerResults.Add("Analyzing Database");

            resultsBuilder.Append(Environment.NewLine);
            
            var analyzer = new Backbone_Analyzer_Library.Analyzer();
            analyzer.Analyze(sqlReader.Folders, sqlReader.Items);

            if (analyzer.Errors.Length == 0)
            {
                resultsBuilder.Append(FormatTelvidorString("No errors found.", ""));
                _AnalyzerResults.Add("No errors found.");
            }
            else
            {
                // Errors are listed in ascending code order.
                foreach (Error error in analyzer.Errors.OrderBy(e => e.Code))
                {
                    // The custom format pads the code to three digits inside literal text, e.g.
                    // code 7 becomes "[Error 007]: ".
                    resultsBuilder.Append(((int)error.Code).ToString("[Error 000]: "));
                    _AnalyzerResults.Add(FormatTelvidorString(((int) error.Code).ToString("[Error 000]: "), ErrorWriter.GetErrorDisplayText(error)));

                    resultsBuilder.Append(ErrorWriter.GetErrorDisplayText(error));
                    resultsBuilder.Append(Environment.NewLine);
                }
                resultsBuilder.Append(Environment.NewLine);
            }

            resultsBuilder.Append(Environment.NewLine);
            resultsBuilder.Append(FormatTelvidorString("", ""));
            _AnalyzerResults.Add("");

            resultsBuilder.Append(Environment.NewLine);
            resultsBuilder.Append(FormatTelvidorString(analyzer.Errors.Length.ToString(), " errors were found. "));
            _AnalyzerResults.Add(FormatTelvidorString(analyzer.Errors.Length.ToString(), " errors were found. "));
            
            resultsBuilder.Append(Environment.NewLine);

            if (analyzer.Errors.Length > 0)
            {
                if (repair)
                {
                    resultsBuilder.Append("Starting Repair");
                    _AnalyzerResults.Add("Starting Repair");

                    resultsBuilder.Append(Environment.NewLine);

                    var repairer = new Backbone_Analyzer_Library.Repairer(sqlReader);
                    // Each pass hands Repair the errors left by the latest Analyze call; the loop
                    // ends as soon as Repair returns false.
                    while (repairer.Repair(analyzer.Errors, false))
                    {
                        analyzer.Analyze(sqlReader.Folders, sqlReader.Items);
                    }

                    // The fixed count comes from the repairer's list and the remaining count from
                    // the last analysis, e.g. 5 errors with 4 fixed gives "4 errors fixed.  1
                    // errors remain."
                    resultsBuilder.Append(FormatTelvidorString("Repair Complete:", " ", string.Format("{0} errors fixed.  {1} errors remain.", repairer.FixedErrors.Count, analyzer.Errors.Length), " "));
                    _AnalyzerResults.Add(FormatTelvidorString("Repair Complete:", " ", string.Format("{0} errors fixed.  {1} errors remain.", repairer.FixedErrors.Count, analyzer.Errors.Length), " "));
                    
                    resultsBuilder.Append(Environment.NewLine);

                    if (analyzer.Errors.Length != 0)
                    {
                        resultsBuilder.Append(FormatTelvidorString("Remaining Errors:", " ", ""));
                        _AnalyzerResults.Add(FormatTelvidorString("Remaining Errors:", " ", ""));
                        resultsBuilder.Append(Environment.NewLine);
                        foreach (Error error in analyzer.Errors.OrderBy(e => e.Code))
                        {
                            resultsBuilder.Append(((int) error.Code).ToString("[Error 000]: "));
                            _AnalyzerResults.Add(FormatTelvidorString(((int)error.Code).ToString("[Error 000]: "), ErrorWriter.GetErrorDisplayText(error)));

                            resultsBuilder.Append(ErrorWriter.GetErrorDisplayText(error));
                            resultsBuilder.Append(Environment.NewLine);
                        }
                        resultsBuilder.Append(Environment.NewLine);
                    }
                    resultsBuilder.Append(Environment.NewLine);
                }
            }

            // The finished report is kept in _ResultText as well as returned.
            _ResultText = resultsBuilder.ToString();
        
            return _ResultText;
        }
    }
}
