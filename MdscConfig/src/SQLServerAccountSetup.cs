/*
 * Validates a SQL Server account element and can test that account against a server. The
 * constructor receives the server name, database and port from outside, along with a flag that
 * decides whether ProcessSettings runs a connection test. ProcessSettings reads the
 * AuthenticationType, Username and Password attributes, and then runs the test if the flag is set.
 * SaveChangesToRegistry only prints a message and writes no values.
 */
using System;
using System.Xml.Linq;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;


namespace MdscConfig
{
    public class SQLServerAccountSetup
    {
        private XElement _data;
        private string _authenticationType;
        private string _userName;
        private string _password;
        private bool _isSqlAuth;

        private string _sqlServername;
        private string _sqlDatabaseName;
        private bool _requiresSqlTest;
        /// <summary>
        /// This initializer is always replaced by the constructor's sqlPort argument.
        /// </summary>
        private int _sqlPort = 1443;

        public SQLServerAccountSetup(XElement xmlData, bool isSqlServer, string sqlServername, string sqlDatabaseName, int sqlPort)
        {
            _data = xmlData;
            _sqlDatabaseName = sqlDatabaseName;
            _sqlServername = sqlServername;
            _sqlPort = sqlPort;
            _requiresSqlTest = isSqlServer;
        }

        public bool ProcessSettings()
        {
            // An element with no attributes at all skips every check and the connection test, and
            // ProcessSettings returns true.
            if (_data.HasAttributes)
            {

                if (_data.Attribute("AuthenticationType") == null)
                {
                    Console.WriteLine("  Missing attribute AuthenticationType");
                    return false;
                }

                _authenticationType = _data.Attribute("AuthenticationType").Value;
                // Only the two known values are accepted, ignoring case. For example,
                // "usewindowsauthentication" passes, while "Kerberos" is rejected with false.
                if (!(_authenticationType.Equals("UseWindowsAuthentication", StringComparison.OrdinalIgnoreCase) || _authenticationType.Equals("UseSQLAuthentication", StringComparison.OrdinalIgnoreCase)))
                {
                    Console.WriteLine("  Invalid AuthenticationType: " + _authenticationType);
                    return false;
                }

                _isSqlAuth = _authenticationType.Equals("UseSQLAuthentication", StringComparison.OrdinalIgnoreCase);
                Console.WriteLine("  Authentication Type: " + (_isSqlAuth ? "Sql Server Authentication" : "Windows User Authentication"));

                if (_data.Attribute("Username") == null)
                {
                    Console.WriteLine("  Missing attribute Username");
                    return false;
                }
                // Username and Password are required even for Windows authentication, though that
                // path does not use them in the test.
                _userName = _data.Attribute("Username").Value;

                if (_data.Attribute("Password") == null)
                {
                    Console.WriteLine("  Missing attribute Password");
                    return false;
                }
                _password = _data.Attribute("Password").Value;

                if (_isSqlAuth)
                {
                    Console.WriteLine("  SQL User Account: " + _userName);
                }

                //See if we want to test this user account. 
                if (_requiresSqlTest)
                {
                    Console.WriteLine("  Verifying SQL Account ");
                    // The test result becomes the return value. Exceptions thrown by TestData are
                    // not caught here, so they leave ProcessSettings.
                    return VerifySQLConnection();
                }
            }
            return true;
        }

        //Test functions
        private bool PerformTest_SqlAuth(string sqlServerName, string databaseName, int sqlport, string sqlUserName, string sqlPass)
        {
            var testObject = new Daltemex.Backbone.TelvidorDataSQLite(false, Daltemex.Backbone.DatabaseTypeEnum.MSSQL, sqlUserName, sqlPass, sqlServerName, databaseName, sqlport, true, false, new Daltemex.Backbone.Common.TelvidorBackboneCommon());
            return testObject.TestData();
        }

        private bool PerformTest_WinAuth(string sqlServerName, string databaseName, int sqlport, string winUser, string winPass)
        {
            var testObject = new Daltemex.Backbone.TelvidorDataSQLite(true, Daltemex.Backbone.DatabaseTypeEnum.MSSQL, winUser, winPass, sqlServerName, databaseName, sqlport, true, false, new Daltemex.Backbone.Common.TelvidorBackboneCommon());
            return testObject.TestData();
        }

        private bool VerifySQLConnection()
        {
            bool success;
            if (_isSqlAuth)
            {
                success = PerformTest_SqlAuth(_sqlServername, _sqlDatabaseName, _sqlPort, _userName, _password);
            }
            else
            {
                // The Windows-auth test passes empty strings, so the Username and Password read
                // from the XML are not used.
                success = PerformTest_WinAuth(_sqlServername, _sqlDatabaseName, _sqlPort, "", "");
            }
            if (success)
            {
                Console.WriteLine("  SQL Account is verified");
            }
            else
            {
                Console.WriteLine("  SQL Account Failed Access");
            }
            return success;
        }

        /// <summary>
        /// Only a message is printed; nothing read by ProcessSettings is written to the registry.
        /// </summary>
        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving SQL Server Account changes");
        }
    }
}
