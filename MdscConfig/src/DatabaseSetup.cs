/*
 * Reads a database configuration element, checks connectivity for SQL Server, runs the database
 * analyzer, and can then write the collected values to the registry. ProcessSettings walks three
 * parts in a fixed order: the DataSource attribute, the SQLServerConfiguration element and the
 * SQLServerCreateDatabaseAccount element. It returns false at the first missing or failing part,
 * and the analyzer runs only after every earlier check passes. SaveChangesToRegistry reads the
 * fields that ProcessSettings filled. It needs the authentication type to be set, or its Equals
 * calls throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;

namespace MdscConfig
{
    /////////////////////////////////DATABASE Class////////////////////////////////
    public class DatabaseSetup
    {
        private XElement _data;
        private string _dataSource;
        private string _sqlAuthType;
        private string _sqlDatabaseName;
        private string _sqlSaPassword;
        private string _sqlSaUser;
        private string _sqlServerName;
        /// <summary>
        /// The constructor does not set the port. When ProcessSettings reads the
        /// SQLServerConfiguration section, it overwrites this value.
        /// </summary>
        private int _sqlPort = 1443;
        /// <summary>
        /// Set to true only when DataSource names SQL Server. Every other value leaves it false,
        /// which selects the SQLite path.
        /// </summary>
        private bool _isSql;

        public DatabaseSetup(XElement data)
        {
            _data = data;
        }

        public bool ProcessSettings()
        {
            if (_data.HasAttributes && _data.Attribute("DataSource") != null)
            {
                var element = _data.Attribute("DataSource");
                // The comparison ignores case, so "microsoft sql server" selects SQL Server. Any
                // other text, such as "MSSQL", falls through to SQLite with no error.
                if (element.Value.Equals("Microsoft SQL Server", StringComparison.OrdinalIgnoreCase))
                {
                    // The stored name uses this fixed casing whatever the XML used, and it is
                    // saved under "Datasource" in SaveChangesToRegistry.
                    _dataSource = "Microsoft SQL Server";
                    _isSql = true;
                }
                else
                {
                    _dataSource = "SQLite";
                }
                Console.WriteLine("  Database Source: " + _dataSource);
            }
            else
            {
                Console.WriteLine("  DatabaseSetup error with DataSource");
                return false;
            }

            // This section is required for SQLite too, even though its values are printed only for
            // SQL Server.
            if (_data.HasElements && _data.Element("SQLServerConfiguration") != null)
            {
                var element = _data.Element("SQLServerConfiguration");
                try
                {
                    // A missing attribute makes Attribute return null, so reading Value throws
                    // NullReferenceException. The catch below turns that into a false result.
                    _sqlServerName = element.Attribute("SQLServerName").Value;
                    _sqlDatabaseName = element.Attribute("DatabaseName").Value;
                    //Sql Server
                    var portSetting = element.Attribute("SQLServerPort").Value;
                    var port = 1443;
                    // TryParse writes 0 to port when the text is not an integer. For example,
                    // "1433" gives 1433 and "abc" gives 0; no error is reported.
                    int.TryParse(portSetting, out port);
                    _sqlPort = port;

                    if (_isSql)
                    {
                        Console.WriteLine("  SQL Server Name: " + _sqlServerName);
                        Console.WriteLine("  SQL Server Port: " + _sqlPort);
                        Console.WriteLine("  SQL Server Database: " + _sqlDatabaseName);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  DatabaseSetup error with SQLServerConfiguration. Error: " + ex.Message);
                    return false;
                }
            }
            else
            {
                Console.WriteLine("  DatabaseSetup error. Missing <SQLServerConfiguration> section");
                return false;
            }

            //Sql Account
            if (_data.Element("SQLServerCreateDatabaseAccount") == null)
            {
                Console.WriteLine("  DatabaseSetup error. Missing <SQLServerCreateDatabaseAccount> section");
                return false;
            }
            var accountData = _data.Element("SQLServerCreateDatabaseAccount");
            try
            {
                // Any value other than UseSQLAuthentication, ignoring case, is replaced with the
                // exact string "UseWindowsAuthentication". This is why the case-sensitive
                // comparisons later in the class and in RunDatabaseAnalyzer still match.
                _sqlAuthType = accountData.Attribute("AuthenticationType").Value;
                if (!_sqlAuthType.Equals("UseSQLAuthentication", StringComparison.OrdinalIgnoreCase))
                {
                    _sqlAuthType = "UseWindowsAuthentication";
                }

                // UserName and Password are required whatever the authentication type is. If
                // either is absent, the catch returns false.
                _sqlSaUser = accountData.Attribute("UserName").Value;
                _sqlSaPassword = accountData.Attribute("Password").Value;
                if (_isSql)
                {
                    if (_sqlAuthType.Equals("UseSQLAuthentication", StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("  Using SQL Authentication");
                        Console.WriteLine("  SQL Account: " + _sqlSaUser);
                    }
                    else
                    {
                        Console.WriteLine("  Using Windows Authentication");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("  DatabaseSetup error with SQLServerConfiguration. Error: " + ex.Message);
                return false;
            }

            //Time to do the Analyzer
            //If this is a SQL Server, require that we can successfuly access the database before proceeding
            if (_isSql)
            {
                bool testResult;
                Console.WriteLine("  SQL Database Setup: " + _sqlDatabaseName);
                Console.WriteLine("  SQL Database Setup: Create or Modify Database");
                if (_sqlAuthType.Equals("UseWindowsAuthentication"))
                {
                    try
                    {
                        // The Windows-auth test passes empty user and password strings, so the
                        // account values read above are not used for it.
                        testResult = PerformTest_WinAuth(_sqlServerName, _sqlDatabaseName, _sqlPort, "", "");
                    }
                    catch (Exception ex)
                    {
                        // An exception from the connection test ends processing here, so the
                        // analyzer never runs against a database that could not be reached.
                        Console.WriteLine("  Database Setup with SQL Server Configuration FAILED: " + ex.Message);
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        testResult = PerformTest_SqlAuth(_sqlServerName, _sqlDatabaseName, _sqlPort, _sqlSaUser, _sqlSaPassword);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("  Database Setup with SQL Server Configuration FAILED: " + ex.Message);
                        return false;
                    }
                }
                // testResult is always assigned at this point, because each branch above either
                // sets it or returns.
                if (testResult)
                {
                    Console.WriteLine("  Database Setup with SQL Server Configuration was successful");
                }
                else
                {
                    Console.WriteLine("  Database Setup with SQL Server Configuration FAILED");
                    return false;
                }
            }
            else
            {
                Console.WriteLine("  SQLite Database Setup: Create or Modify Database");
            }

            // The analyzer runs for both SQL Server and SQLite, and this call blocks until it
            // finishes.
            RunDatabaseAnalyzer();
            return true;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving Database changes");

            var pairCollection = new List<TelvidorRegNameValuePair>();
            pairCollection.Add(new TelvidorRegNameValuePair("Datasource", _dataSource));
            pairCollection.Add(new TelvidorRegNameValuePair("DatabaseName", _sqlDatabaseName));
            pairCollection.Add(new TelvidorRegNameValuePair("ServerName", _sqlServerName));
            pairCollection.Add(new TelvidorRegNameValuePair("ServerPort", _sqlPort.ToString()));
            // UseWinAuth and ImpersonateDS are written as complements, since the authentication
            // type holds one of two normalized values. For example, "UseSQLAuthentication" gives
            // UseWinAuth "False" and ImpersonateDS "True".
            pairCollection.Add(new TelvidorRegNameValuePair("UseWinAuth", (_sqlAuthType.Equals("UseWindowsAuthentication", StringComparison.OrdinalIgnoreCase)).ToString()));
            // The Windows credentials are always stored blank, while the SQL user and password
            // below are stored for either authentication type.
            pairCollection.Add(new TelvidorRegNameValuePair("WinAuthUsername", String.Empty));
            pairCollection.Add(new TelvidorRegNameValuePair("WinAuthPassword", String.Empty));
            pairCollection.Add(new TelvidorRegNameValuePair("ImpersonateDS", (_sqlAuthType.Equals("UseSQLAuthentication", StringComparison.OrdinalIgnoreCase)).ToString()));
            pairCollection.Add(new TelvidorRegNameValuePair("SqlAuthUsername", _sqlSaUser));
            pairCollection.Add(new TelvidorRegNameValuePair("SqlAuthPassword", _sqlSaPassword));
            pairCollection.Add(new TelvidorRegNameValuePair("PreviouslySetup", "True"));

            TelvidorRegistry.SaveDatabaseValues(pairCollection);
        }


        // local accessors 

        public string SqlServerName
        {
            get { return _sqlServerName; }
        }
        public string SqlDatabaseName
        {
            get { return _sqlDatabaseName; }
        }
        public int SqlServerPort
        {
            get { return _sqlPort; }
        }

        public bool IsUsingSqlServer
        {
            get { return _isSql; }
        }

        //Worker methods
        private void AsyncWorker_StatusChanged(object sender, AsyncServiceControlArgs e)
        {
            // Status messages containing "Processing DataBase record" are skipped, and so are null
            // statuses; every other message is echoed indented.
            if (e.Status != null)
            {
                if (!(e.Status.Contains("Processing DataBase record")))
                {
                    Console.WriteLine("  " + e.Status);
                }
            }
        }

        private bool PerformTest_SqlAuth(string sqlServerName, string databaseName, int sqlport, string sqlUserName, string sqlPass)
        {
            // The first constructor argument is false here and true in the Windows-auth test; that
            // flag is the only difference between the two. Exceptions from TestData reach
            // ProcessSettings, which catches them.
            var testObject = new Daltemex.Backbone.TelvidorDataSQLite(false, Daltemex.Backbone.DatabaseTypeEnum.MSSQL, sqlUserName, sqlPass, sqlServerName, databaseName, sqlport, true, false, new Daltemex.Backbone.Common.TelvidorBackboneCommon());
            return testObject.TestData();
        }

        private bool PerformTest_WinAuth(string sqlServerName, string databaseName, int sqlport, string winUser, string winPass)
        {
            var testObject = new Daltemex.Backbone.TelvidorDataSQLite(true, Daltemex.Backbone.DatabaseTypeEnum.MSSQL, winUser, winPass, sqlServerName, databaseName, sqlport, true, false, new Daltemex.Backbone.Common.TelvidorBackboneCommon());
            return testObject.TestData();
        }

        private void RunAnalyzerSilent(bool isSqlCe, string sqlServerName, string databaseName, int sqlServerPort, bool useWinAuth,
            string sqlUser, string sqlPassword)
        {
            var analyzer = new AsyncAnalyzerControlHelper();
            // The parameter is inverted here, so callers pass true for a SQLite database.
            analyzer.IsSqlServer = !isSqlCe;
            analyzer.SqlServerName = sqlServerName;
            analyzer.SqlDatabaseName = databaseName;
            analyzer.SqlServerPort = sqlServerPort;
            analyzer.SQLServerUseWinAuth = useWinAuth;
            analyzer.SQLAuthUsername = sqlUser;
            analyzer.SQlAuthPassword = sqlPassword;

            // The handler is attached before Analyze starts, so status raised from the very start
            // is printed.
            analyzer.StatusChanged += AsyncWorker_StatusChanged;
            analyzer.Analyze(true);

            // The loop polls the helper once a second and returns only after it reports
            // IsComplete. The handler is then detached so that this instance stops printing
            // status.
            while (!analyzer.IsComplete)
            {
                System.Threading.Thread.Sleep(1000);
            }
            analyzer.StatusChanged -= AsyncWorker_StatusChanged;
            Console.WriteLine("");
        }


        private void RunDatabaseAnalyzer()
        {
            Console.WriteLine("");
            Console.WriteLine("  Database Analyze");
            // !_isSql is passed as isSqlCe, which RunAnalyzerSilent inverts again. For example, a
            // SQL Server source gives isSqlCe false and IsSqlServer true.
            RunAnalyzerSilent(!_isSql, _sqlServerName, _sqlDatabaseName, _sqlPort, _sqlAuthType.Equals("UseWindowsAuthentication"),
                          _sqlSaUser, _sqlSaPassword);
        }

    }

    ////////////////////////////END OF DATABASE CLASS///////////////////////////

}
