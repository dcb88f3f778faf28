/*
 * Applies an XML configuration file to the data server from a console run. Parse checks that the
 * file exists, does a text check for the root tag, parses the XML, stops the services and hands
 * the root element to ProcessMdscConfigFile. That method walks the root's child elements in order
 * and sends each recognised name to a small wrapper. The wrapper builds the matching setup object,
 * stores it in a field and runs its ProcessSettings. The handler fields are the shared state:
 * SQLServerAccountSetup reads the database handler's values, and the final save calls all eight,
 * followed by a data server restart.
 */
using System;
using System.IO;
using Daltemex.EnterpriseSetupLibrary;
using System.Xml.Linq;

namespace MdscConfig
{
    /// <summary>
    /// Reads the MdscConfiguration XML file, then stops the services and validates each known
    /// section in document order. Only when every section passes are all sections saved and the
    /// data server restarted.
    /// </summary>
    public class MdscConfigParser
    {
        private AsyncServiceControlHelper _asynServiceController;
        /// <summary>
        /// Holds the parsed root element. The root's own name is never checked after parsing; the
        /// loop reads the direct children of whatever root XElement.Parse returned.
        /// </summary>
        private XElement _configXml;

        /// <summary>
        /// Each handler field stays null until its section element is met. It is assigned before
        /// ProcessSettings runs, so a handler whose processing failed is still stored when the run
        /// stops.
        /// </summary>
        private DatabaseSetup _databaseSetup;
        private SQLServerAccountSetup _sqlServerAccountSetup;
        private DataServerSetup _dataServerSetup;
        private FileCacheSetup _fileCacheSetup;
        private ClientIdentifierSetup _clientIdentifierSetup;
        private MessageEncryptionSetup _messageEncryptionSetup;
        private PermissionsSetup _permissionsSetup;
        private FailoverSetup _failoverSetup;

        /// <summary>
        /// All state is filled in by Parse and the methods it calls; nothing is set up here.
        /// </summary>
        public MdscConfigParser()
        {
            
        }

        /// <summary>
        /// Returns false for a missing, unreadable, unrecognised or malformed file before any
        /// service is touched. After that, the result comes from ProcessMdscConfigFile, which is
        /// true only when every section was processed and saved.
        /// </summary>
        public bool Parse(string filePath)
        {
            // File.Exists also returns false for a null or empty path, or for one the caller
            // cannot access, so those cases take this branch instead of throwing.
            if (System.IO.File.Exists(filePath) == false)
            {
                Console.WriteLine("Unable to locate config file: " + filePath);
                return false;
            }

            Console.WriteLine("Processing Mdsc Config file: " + filePath);
            Console.WriteLine();

            string xmlData = string.Empty;
            try
            {
                // Read failures, such as a locked file or missing permission, land in the catch
                // below rather than escaping Parse.
                xmlData = System.IO.File.ReadAllText(filePath);
                // This is a cheap text check before parsing. It is case-insensitive and needs the
                // exact opening tag without attributes, so "<MdscConfiguration x=...>" is
                // rejected.
                if (xmlData.IndexOf("<MdscConfiguration>", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    Console.WriteLine("Error: Does not appear to be a valid Mdsc config file");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to load config file: " + filePath);
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }

            try
            {
                // Malformed XML throws XmlException here. The text check above does not prove the
                // document is well formed: a file containing the tag but never closing it passes
                // that check and fails at this point.
                _configXml = XElement.Parse(xmlData);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to load config file: " + filePath);
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }

            // Services are stopped only after the file loads and parses, so a bad file leaves them
            // running. From here on, every path restarts the data server.
            DisplayGeneralStep("Stopping all Daltemex Services");
            DaltemexServicesController.StopAllServices(MoxieServiceRestartOptions.Default);
            Console.WriteLine("Daltemex Services have stopped");
            return ProcessMdscConfigFile(_configXml);
        }

        /// <summary>
        /// Each section wrapper follows the same pattern. It prints a banner, replaces the handler
        /// field with a new object built from the element, and returns ProcessSettings, whose
        /// result decides whether the loop goes on.
        /// </summary>
        private bool ClientIdentifierSetup(XElement element)
        {
            DisplayConfigurationStep("Client Identifier Settings");
            _clientIdentifierSetup = new ClientIdentifierSetup(element);
            return _clientIdentifierSetup.ProcessSettings();
        }

        private bool DatabaseSetup(XElement element)
        {
            DisplayConfigurationStep("Database Setup");
            _databaseSetup = new DatabaseSetup(element);
            return _databaseSetup.ProcessSettings();
        }

        private bool DataServerSetup(XElement element)
        {
            DisplayConfigurationStep("Data Server Setup");
            _dataServerSetup = new DataServerSetup(element);
            return _dataServerSetup.ProcessSettings();
        }

        /// <summary>
        /// The two banner methods differ only in the "Configuring: " prefix before the step text.
        /// </summary>
        private void DisplayConfigurationStep(string step)
        {
            Console.WriteLine();
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine("Configuring: " + step);
            Console.WriteLine();
        }

        private void DisplayGeneralStep(string step)
        {
            Console.WriteLine();
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(step);
            Console.WriteLine();
        }

        private void DisplaySuccess()
        {
            Console.WriteLine();
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine("Configuration Completed");
            Console.WriteLine();
        }

        private bool FailOverSetup(XElement element)
        {
            DisplayConfigurationStep("Fail Over Setup");
            _failoverSetup = new FailoverSetup(element);
            return _failoverSetup.ProcessSettings();
        }

        private bool FileCacheSetup(XElement element)
        {
            DisplayConfigurationStep("File Cache");
            _fileCacheSetup = new FileCacheSetup(element);
            return _fileCacheSetup.ProcessSettings();
        }

        private bool MessageEncryptionSetup(XElement element)
        {
            DisplayConfigurationStep("Encryption settings");
            _messageEncryptionSetup = new MessageEncryptionSetup(element);
            return _messageEncryptionSetup.ProcessSettings();
        }

        private bool PermissionsSetup(XElement element)
        {
            DisplayConfigurationStep("Permissions Settings");
            _permissionsSetup = new PermissionsSetup(element);
            return _permissionsSetup.ProcessSettings();
        }

        /// <summary>
        /// Sections are handled in the order they appear in the file, and the first failure returns
        /// at once, so later sections are never read. For example, with DatabaseSetup, Permissions
        /// and FileCacheSetup in that order, if Permissions fails then FileCacheSetup is skipped
        /// and the run ends in WeFailedOnSection.
        /// </summary>
        private bool ProcessMdscConfigFile(XElement config)
        {
            if (config == null)
            {
                Console.WriteLine("Missing MdscConfiguration Tag");
                return false;
            }

            // Element names are matched case-insensitively and unknown elements are skipped. A
            // duplicate section replaces the earlier handler, so the last copy wins.
            foreach(XElement element in config.Elements())
            {
                // loop through each element in the Xml document under the MdscConfiguration tag
                
                if (element.Name.ToString().Equals("DatabaseSetup", StringComparison.OrdinalIgnoreCase))
                {
                    if (!DatabaseSetup(element))
                    {
                        return WeFailedOnSection("Database Setup");
                    }
                }
                else if(element.Name.ToString().Equals("SQLServerAccount", StringComparison.OrdinalIgnoreCase))
                {
                    if (!SQLServerAccountSetup(element))
                    {
                        return WeFailedOnSection("SQL Server Account Setup");
                    }
                }
                else if (element.Name.ToString().Equals("DataServerSetup", StringComparison.OrdinalIgnoreCase))
                {
                    if (!DataServerSetup(element))
                    {
                        return WeFailedOnSection("Data Server Setup");
                    }
                }
                else if (element.Name.ToString().Equals("FileCacheSetup", StringComparison.OrdinalIgnoreCase))
                {
                    if (!FileCacheSetup(element))
                    {
                        return WeFailedOnSection("File Cache Setup");
                    }
                }
                else if (element.Name.ToString().Equals("ClientIdentificationMethods", StringComparison.OrdinalIgnoreCase))
                {
                    // The text passed to WeFailedOnSection is a display label, not always the
                    // element name: this element is ClientIdentificationMethods, and
                    // MessageEncryption below reports as Communication Encryption.
                    if (!ClientIdentifierSetup(element))
                    {
                        return WeFailedOnSection("Client Identifier Settings");
                    }
                }
                else if (element.Name.ToString().Equals("MessageEncryption", StringComparison.OrdinalIgnoreCase))
                {
                    if (!MessageEncryptionSetup(element))
                    {
                        return WeFailedOnSection("Communication Encryption");
                    }
                }
                else if (element.Name.ToString().Equals("FailOver", StringComparison.OrdinalIgnoreCase))
                {
                    if (!FailOverSetup(element))
                    {
                        return WeFailedOnSection("Fail Over Setup");
                    }
                }
                else if (element.Name.ToString().Equals("Permissions", StringComparison.OrdinalIgnoreCase))
                {
                    if (!PermissionsSetup(element))
                    {
                        return WeFailedOnSection("Permission Settings");
                    }
                }
            }

            // Saving calls every handler field, so each of the eight sections must appear in the
            // file. A missing one leaves its field null and fails here, before anything is saved.
            if (_databaseSetup == null || _sqlServerAccountSetup == null || _dataServerSetup == null ||
                _fileCacheSetup == null || _clientIdentifierSetup == null || _messageEncryptionSetup == null ||
                _failoverSetup == null || _permissionsSetup == null)
            {
                return WeFailedOnSection("MdscConfiguration (missing section)");
            }
            // Saving runs in a fixed order unrelated to the file's order. It is reached only after
            // every processed section returned true, including the last copy of any duplicate.
            SaveAllConfigurationSettingsToRegistry();
            // The restart follows the save, so the data server comes back up after the registry
            // writes have been made.
            RestartingAllServices();
            DisplaySuccess();
            return true;
        }

        private void RestartingAllServices()
        {
            DisplayGeneralStep("Restarting all Daltemex Services");
            // Called on both the success path and the failure path, with the same options that
            // Parse passed when stopping the services.
            DaltemexServicesController.RestartDataServer(MoxieServiceRestartOptions.Default);
        }

        private void SaveAllConfigurationSettingsToRegistry()
        {
            DisplayGeneralStep("Saving all Changes");
            _databaseSetup.SaveChangesToRegistry();
            _sqlServerAccountSetup.SaveChangesToRegistry();
            _dataServerSetup.SaveChangesToRegistry();
            _fileCacheSetup.SaveChangesToRegistry();
            _clientIdentifierSetup.SaveChangesToRegistry();
            _messageEncryptionSetup.SaveChangesToRegistry();
            _failoverSetup.SaveChangesToRegistry();
            _permissionsSetup.SaveChangesToRegistry();
        }

        /// <summary>
        /// This reads the values from _databaseSetup, so DatabaseSetup must come before
        /// SQLServerAccount in the file. Otherwise this section fails.
        /// </summary>
        private bool SQLServerAccountSetup(XElement element)
        {
            DisplayConfigurationStep("SQL Server Account");
            if (_databaseSetup == null)
            {
                Console.WriteLine("Error: DatabaseSetup must appear before SQLServerAccount");
                return false;
            }
            // The four database values are read at this moment. A DatabaseSetup element later in
            // the file replaces _databaseSetup, but it does not change the arguments passed here.
            _sqlServerAccountSetup = new SQLServerAccountSetup(element, _databaseSetup.IsUsingSqlServer, _databaseSetup.SqlServerName, _databaseSetup.SqlDatabaseName, _databaseSetup.SqlServerPort);
            return _sqlServerAccountSetup.ProcessSettings();
        }

        /// <summary>
        /// Nothing reaches the registry before this point, because saving happens only after the
        /// loop completes. Only the data server is restarted, not every stopped service.
        /// </summary>
        private bool WeFailedOnSection(string section)
        {
            Console.WriteLine();
            Console.WriteLine(" ERROR --------------------------------------------");
            Console.WriteLine(string.Format("Failure occured while processing section [{0}]", section));
            Console.WriteLine();
            // The section name in this hint is the display label given by the caller, which may
            // not match the XML tag to look for.
            Console.WriteLine("Check the xml section " + section + " and compare to a valid Xml template");
            Console.WriteLine();
            Console.WriteLine("Note: No changes were applied to the Data Server Configuration");
            // Failures in the section loop and in the missing-section check come through here, so
            // the data server is started again even though nothing was saved.
            RestartingAllServices();
            // This false is returned straight up through ProcessMdscConfigFile and becomes the
            // result of Parse.
            return false;
        }
    }
}
