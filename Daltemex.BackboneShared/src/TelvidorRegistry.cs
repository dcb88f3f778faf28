using System;
using System.Collections.Generic;
using System.Security;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Cryptography;

using Daltemex.Common;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// A class responsible for reading and writing to the Registry to maintain Moxie Settings.
    /// </summary>
    public class TelvidorRegistry
    {
        /// <summary>
        /// Default for UseDefaultPlayerContent when the entry is first created. Because it is a
        /// static field, it applies process-wide.
        /// </summary>
        private static bool UseDefaultPlayerContentSeedValue = true;
        /// <summary>
        /// EP1 to EP4 are joined in a fixed order to make the passphrase used for every encrypted
        /// value.
        /// </summary>
        private const string EP1 = "EP1_PLACEHOLDER";
        private const string EP2 = "EP2_PLACEHOLDER";
        private const string EP3 = "EP3_PLACEHOLDER";
        private const string EP4 = "EP4_PLACEHOLDER";

        #region TelvidorRegistry

        /// <summary>
        /// Default constructor
        /// </summary>
        public TelvidorRegistry()
        {
        }
        #endregion

        #region LoadCacheValues
        /// <summary>
        /// Retrieve the Cache Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadCacheValues(List<TelvidorRegNameValuePair> dsValues)
        {
            // A null list is replaced by a local one, so the values read are not visible to the
            // caller. The same pattern applies in every public Load and Save method.
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            // Any failure other than running out of memory is swallowed and reported as false.
            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetCacheSettings(root, dsValues);            

                return true;
                
            }
            catch(System.Exception e)
            {
                // Out-of-memory is rethrown so that it is never mistaken for a missing setting.
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }
        #endregion

        #region LoadClientRegistrationAccesValues
        /// <summary>
        /// Retrieve the Client Registration Access Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadClientRegistrationAccessValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Daltemex\\Moxie");

                GetClientRegistrationAccessValues(root, dsValues);                                                                      
                // This returns true even when an exception was swallowed, unlike the other Load
                // methods.
                return true;
            }
            catch(System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }
            
            //if the client isnt using a passphrase.. then return true.
            return true;
        }
        #endregion

        #region LoadDatabaseValues
        /// <summary>
        /// Retrieve the Database Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadDatabaseValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetDatabaseSettings(root, dsValues);
                return true;                
            }
            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }

        #endregion

        #region LoadDataServerCommandLineValues
       /// <summary>
        /// Retrieve the Data Server Command Line Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadDataServerCommandLineValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;

                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetApplicationCommandLineSettings(root, dsValues);

                return true;
            }
            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }
        #endregion

        #region LoadDataServerMessageEncryptionValues
        /// <summary>
        /// Retrieve the Data Server Encryption Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadDataServerMessageEncryptionValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetDataServerMessageEncryptionSettings(root, dsValues);
                return true;
            }

            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }
            
            return false;
        }
        #endregion
        
        #region LoadDataServerPortValues
        /// <summary>
        /// Retrieve the Data Server port from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadDataServerPortValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetDataServerPortSettings(root, dsValues);

                return true;
            }


            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }
        #endregion
        
        #region LoadDedicatedDataPipeValues
        /// <summary>
        /// Retrieve the Dedicated Datapipe port from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadDedicatedDataPipeValues(List<TelvidorRegNameValuePair> dedicatedDataPipeValues)
        {
            if (dedicatedDataPipeValues == null)
                dedicatedDataPipeValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetDediactedDataPipeSettings(root, dedicatedDataPipeValues);

                return true;
            }
            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }
        #endregion
        
        #region LoadDefaultPlayerContentValues
        /// <summary>
        /// Retrieve the DefaultPlayerContent Folder Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void LoadDefaultPlayerContentValues(List<TelvidorRegNameValuePair> dsValues)
        {
            // This has no try block, so registry exceptions reach the caller. The same applies to
            // the directory service and proxy loaders.
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;

            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            GetDefaultPlayerContentValues(root, dsValues);
        }

        #endregion

        #region LoadDirectoryServicesValues
        /// <summary>
        /// Retrieve the Directory Services Settings from the registry
        /// </summary>
        /// <param name="dsValues">List</param>
        public static void LoadDirectoryServiceValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            GetDirectoryServices(root, dsValues);            
        }

        #endregion
        
        #region LoadFailOverValues
        /// <summary>
        /// Retrieve the Fail Over Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        /// <returns>bool</returns>
        public static bool LoadFailOverValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            try
            {
                RegistryKey root;
        
                //open local machine key
                root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

                //create if not exist
                if (root == null)
                    root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

                GetFailOverSettings(root, dsValues);
                return true;
            }

            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;
            }

            return false;
        }

        #endregion

        #region LoadInstallationTypeValues

        /// <summary>
        /// Retrieve the Installation Type Settings from the registry
        /// </summary>
        /// <returns>List<TelvidorRegNameValuePair>.</returns>
        public static List<TelvidorRegNameValuePair> LoadInstallationTypeValues()
        {
            List<TelvidorRegNameValuePair> installationTypeList = null;
            try
            {
                string installTypeValue;
                // The 32-bit view is tried first, and the 64-bit view only when the first finds
                // nothing.
                bool installTypeRetrieved = RetrieveInstallTypeRegistryKey(RegistryHive.LocalMachine, RegistryView.Registry32, out installTypeValue);
                if (installTypeRetrieved == false)
                {
                    installTypeRetrieved = RetrieveInstallTypeRegistryKey(RegistryHive.LocalMachine, RegistryView.Registry64, out installTypeValue);
                }

                // When neither view has the value, the method returns null rather than an empty
                // list.
                if (installTypeRetrieved)
                {
                    TelvidorRegNameValuePair installationTypeOvpRegVal = new TelvidorRegNameValuePair
                    {
                        Name = "Installation type",
                        Value = installTypeValue
                    };
                    installationTypeList = new List<TelvidorRegNameValuePair>();
                    installationTypeList.Add(installationTypeOvpRegVal);
                }

          
            }
            catch (Exception ex)
            {
                if (ex is System.OutOfMemoryException) throw;
                // Failures are traced, and the method then returns null.
                Trace.TraceError("Could not determine installation type {0}", ex);
            }
            return installationTypeList;
        }

        #endregion
        
        #region LoadProxyValues
        /// <summary>
        /// Retrieve the Proxy Settings from the registry
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void LoadProxyValues(List<TelvidorRegNameValuePair> proxyValues)
        {
            if (proxyValues == null)
                proxyValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            GetProxySettings(root, proxyValues);
        }
        #endregion
        
        #region SaveCacheValues
        /// <summary>
        /// Saves the Cache Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveCacheValues(List<TelvidorRegNameValuePair> dsValues) 
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditCache(root, dsValues);                                               
        }
        #endregion
        
        #region SaveClientRegistrationAccessValues
        /// <summary>
        /// Saves the Client Registration Access Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveClientRegistrationAccessValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditClientRegistrationAccessValues(root, dsValues);
        }
        #endregion
        
        #region SaveDatabaseValues
        /// <summary>
        /// Saves the Database Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDatabaseValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditDatabase(root, dsValues);                    
        }
        #endregion
        
        #region SaveDataServerMessageEncryptionValues
        /// <summary>
        /// Saves the Data Server Encryption Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDataServerMessageEncryptionValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditDataServerMessageEncryption(root, dsValues);
                    
        }
        #endregion

        #region SaveDataServerPortValues
        /// <summary>
        /// Saves the Data Server port to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDataServerPortValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditDataServerPort(root, dsValues);                    
                      
        }
        #endregion

        #region SaveDedicatedDatapipePortValues
        /// <summary>
        /// Saves the Dedicated DataPipe port to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDedicatedDatapipePortValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            // Writes to the DedicatedDataPipe key that LoadDedicatedDataPipeValues reads.
            EditDedicatedDataPipe(root, dsValues);                
        }
        #endregion
        
        #region SaveDedicatedDataPipeValues
        /// <summary>
        /// Saves the Dedicated DataPipe Settings to the registry.
        /// </summary>
        /// <param name="dedicatedDataPipeValues">List of registry values</param>
        public static void SaveDedicatedDataPipeValues(List<TelvidorRegNameValuePair> dedicatedDataPipeValues)
        {
            if (dedicatedDataPipeValues == null)
                dedicatedDataPipeValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            // Writes to the DedicatedDataPipe key that LoadDedicatedDataPipeValues reads.
            EditDedicatedDataPipe(root, dedicatedDataPipeValues);
               
        }
        #endregion
        
        #region SaveDefaultPlayerContentValues
        /// <summary>
        /// Saves the DefaultPlayerContent Folder Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDefaultPlayerContentValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditDefaultPlayerContentValues(root, dsValues);
        }

        #endregion
        
        #region SaveDirectoryServicesValues
        /// <summary>
        /// Saves the Directory Services Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveDirectoryServiceValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditDirectoryServices(root, dsValues);                  
        }

        #endregion
        
        #region SaveFailOverValues
        /// <summary>
        /// Saves the Fail Over Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveFailOverValues(List<TelvidorRegNameValuePair> dsValues)
        {
            if (dsValues == null)
                dsValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditFailOver(root, dsValues);                    
        }

        #endregion
        
        #region SaveProxyValues
        /// <summary>
        /// Saves the Proxy Settings to the registry.
        /// </summary>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        public static void SaveProxyValues(List<TelvidorRegNameValuePair> proxyValues)
        {
            if (proxyValues == null)
                proxyValues = new List<TelvidorRegNameValuePair>();

            RegistryKey root;
        
            //open local machine key
            root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            EditProxy(root, proxyValues);                        
        }
        #endregion

        #region SaveUsePermissionValue
        /// <summary>
        /// ODS config needs to be able to alter this value outside of PMA.
        /// Because this value is stored in an unencrypted form, encapsulation of the registry is broken.
        /// This method is a way to save the unencrypted setting to its correct location.
        /// </summary>
        /// <param name="usePermissions"></param>
        public static void SaveUsePermissionValue(bool usePermissions)
        {
            //open local machine key
            RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", true);

            //create if not exist
            if (root == null)
                root = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltemex\Moxie");

            // The value is written in the same subkey layout that GetKey reads, as
            // DirectoryServices\UsePermissions\UsePermissions.
            RegistryKey parent = null;
            if (root != null)
            {
                parent = root.OpenSubKey("DirectoryServices", true);
                //create if not exist
                if (parent == null)
                    parent = root.CreateSubKey("DirectoryServices");
            }

            if (parent != null)
            {
                RegistryKey rootKey = parent.OpenSubKey("UsePermissions", true);
                //create if not exist
                if (rootKey == null)
                    rootKey = parent.CreateSubKey("UsePermissions");
                // Stored as the text "True" or "False" without encryption, which matches how
                // GetDirectoryServices reads it.
                if (rootKey != null)
                {
                    rootKey.SetValue("UsePermissions", usePermissions.ToString());
                    rootKey.Close();
                }
            }
        }
        #endregion
         
        #region Private methods
        
        #region EditCache
        /// <summary>
        /// Sets the Cache Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditCache(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            SecureString tempSecureString = null;

            // The passphrase is built from the parts in the order EP3, EP2, EP4, EP1. Every
            // encrypt and decrypt site uses this same order, and changing it in one place makes
            // stored secrets unreadable elsewhere.
            SecureString encryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
     
            try
            {
                RegistryKey k;
     
                //open cache key
                k = root.OpenSubKey("Cache", true);
     
                //create if not exist
                if (k == null)
                    k = root.CreateSubKey("Cache");
     
                for (int i = 0; i < dsValues.Count; i++)
                {
                    // A SecureString is built for every entry, even ones that are saved as plain
                    // text, and it is disposed at the end of each pass.
                    tempSecureString = ToSecureStringInternal(dsValues[i].Value);

                    Debug.WriteLine("Registry.cs EditCache() Checking password match");
     
                    // Only CacheNC1 and CacheNC2 are encrypted, and names match
                    // case-insensitively. These must stay in step with the two values that
                    // GetCacheSettings decrypts.
                    if (String.Compare("CacheNC2", dsValues[i].Name,StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //encrypt the password then save it
                        Debug.WriteLine("Registry.cs EditCache() Encrypting NC2");
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));
                    }
                    else if (String.Compare("CacheNC1", dsValues[i].Name,StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //encrypt the password then save it
                        Debug.WriteLine("Registry.cs EditCache() Encrypting NC1");
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));
                    }
                    else
                    {
                        EditKey(k, dsValues[i].Name, dsValues[i].Value);
                    }

                    // The finally block disposes this again. Disposing a SecureString twice has no
                    // further effect.
                    if(tempSecureString != null)
                        tempSecureString.Dispose();
                }

            }
            finally
            {
                if (tempSecureString != null)
                    tempSecureString.Dispose();

                encryptPassphase.Dispose();
            }
        }

        #endregion

        #region ToSecureStringInternal
        /// <summary>
        /// Converts a string into a SecureString; null or blank input gives an empty SecureString.
        /// </summary>
        /// <param name="source">string</param>
        /// <returns>SecureString</returns>
        private static SecureString ToSecureStringInternal(string source)
        {
            // Null, empty and whitespace-only text all give an empty SecureString, so a password
            // of "   " is encrypted exactly as an empty one.
            if (String.IsNullOrWhiteSpace(source))
                return new SecureString();

            SecureString result = new SecureString();
            foreach (char c in source.ToCharArray())
            {
                result.AppendChar(c);
            }
            return result;
        }
        #endregion
        
        #region EditClientRegistrationAccessValues
        /// <summary>
        /// Sets the Client Registration Access Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditClientRegistrationAccessValues(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            //open client registration access key
            RegistryKey k = root.OpenSubKey("ClientRegistrationAccess", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("ClientRegistrationAccess");

            SecureString tempSecureString = null;

            SecureString encryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
     
            for (int i = 0; i < dsValues.Count; i++)
            {

                // Null entries are skipped here, but most other Edit methods would throw on them.
                if (dsValues[i] != null)
                {
                    // Only "Passphrase" is encrypted; the match ignores case. UsePassphrase and
                    // the other flags are stored as plain text.
                    if (dsValues[i].Name.ToUpper() == "Passphrase".ToUpper())
                    {
                        //arg dsValues[i].Value is not null or an empty string.. this method checks for null or empty
                        tempSecureString = ToSecureStringInternal(dsValues[i].Value);

                        //encrypt the password then save it.
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));
                     
                        // Disposed right after use because there is no finally in this method. An
                        // exception from EncryptSecure leaves both SecureStrings undisposed.
                        tempSecureString.Dispose();                    
                    }
                    else
                    {
                        //if the value is not a password then just save it
                        EditKey(k, dsValues[i].Name, dsValues[i].Value);
                    }
                }
            }
            encryptPassphase.Dispose();
        }

        #endregion
        
        #region EditDatabase
        /// <summary>
        /// Sets the Database Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditDatabase(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey("Database", true);

            //create if not exist
            if (k == null)
                k = root.CreateSubKey("Database");
            
            SecureString tempSecureString = null;

            SecureString encryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);

            try
            {
                for (int i = 0; i < dsValues.Count; i++)
                {
                    // Both password names are matched case-insensitively and must match the two
                    // values that GetDatabaseSettings decrypts.
                    if (dsValues[i].Name.ToUpper() == "SqlAuthPassword".ToUpper() || dsValues[i].Name.ToUpper() == "WinAuthPassword".ToUpper())
                    {
                        // Disposes the previous password before building the next, so at most one
                        // plaintext SecureString is held at a time.
                        if (tempSecureString != null)
                            tempSecureString.Dispose();
                        //arg dsValues[i].Value is not null or an empty string.. this method checks for null or empty
                        tempSecureString = ToSecureStringInternal(dsValues[i].Value);

                        //encrypt the password then save it.
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));                        
                    }
                    else
                    {
                        //if the value is not a password then just save it
                        EditKey(k, dsValues[i].Name, dsValues[i].Value);
                    }
                }
            }
            finally
            {
                if (tempSecureString != null)
                    tempSecureString.Dispose();

                encryptPassphase.Dispose();
            }
            
        }
        #endregion
        
        #region EditDataServerMessageEncryption
        /// <summary>
        /// Sets the Data Server Encryption Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditDataServerMessageEncryption(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			RegistryKey k;
     
            //open data server message encryption key
            k = root.OpenSubKey("DataServerMessageEncryption", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("DataServerMessageEncryption");
     
            for (int i = 0; i < dsValues.Count; i++)
            {
                EditKey(k, dsValues[i].Name, dsValues[i].Value);
            }

        }
        #endregion
        
        #region EditDataServerPort
        /// <summary>
        /// Sets the Data Server port to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditDataServerPort(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			
            RegistryKey k;
     
            //open Data Server Communication key
            k = root.OpenSubKey("DataServerCommunication", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("DataServerCommunication");
     
            for (int i = 0; i < dsValues.Count; i++)
            {
                EditKey(k, dsValues[i].Name, dsValues[i].Value);
            }

        }
        #endregion

        #region EditDedicatedDataPipe
        /// <summary>
        /// Sets the Dedicated Datapipe port to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="dedicatedDataPipeValues">List</param>
        private static void EditDedicatedDataPipe(RegistryKey root, List<TelvidorRegNameValuePair> dedicatedDataPipeValues)
        {
            if (root == null) return;
            RegistryKey k;

            //open Dedicated DataPipe key
            k = root.OpenSubKey("DedicatedDataPipe", true);

            //create if not exist
            if (k == null)
                k = root.CreateSubKey("DedicatedDataPipe");

            for (int i = 0; i < dedicatedDataPipeValues.Count; i++)
            {
                EditKey(k, dedicatedDataPipeValues[i].Name, dedicatedDataPipeValues[i].Value);
            }

        }
        #endregion
        
        #region EditDefaultPlayerContentValues
        /// <summary>
        /// Sets the DefaultPlayerContent Folder Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditDefaultPlayerContentValues(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			
            //open Default Player Content key
            RegistryKey k = root.OpenSubKey("DefaultPlayerContent", true);
     
            //create if not exist
            if (k == null)
               k = root.CreateSubKey("DefaultPlayerContent");
     
            for (int i = 0; i < dsValues.Count; i++)
            {
                if (dsValues[i] != null)
                {
                    EditKey(k, dsValues[i].Name, dsValues[i].Value);
                }
            }

        }
        #endregion

        #region EditDirectoryServices
        /// <summary>
        /// Sets the Directory Services Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditDirectoryServices(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            //open directory services key
            RegistryKey k = root.OpenSubKey("DirectoryServices", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("DirectoryServices");
     
            SecureString tempSecureString = null;

            SecureString encryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);

            try
            {
                for (int i = 0; i < dsValues.Count; i++)
                {
                    // The Azure client and tenant IDs are encrypted as well as the two passwords.
                    // GetDirectoryServices decrypts exactly these four names, so the two lists
                    // must stay identical.
                    if (dsValues[i].Name.Equals("LdapPassword", StringComparison.OrdinalIgnoreCase) ||
                        dsValues[i].Name.Equals("ActiveDirectoryPassword", StringComparison.OrdinalIgnoreCase) ||
                        dsValues[i].Name.Equals("AzureActiveDirectoryClientId", StringComparison.OrdinalIgnoreCase) ||
                        dsValues[i].Name.Equals("AzureActiveDirectoryTenantId", StringComparison.OrdinalIgnoreCase))
                    {
                        if (tempSecureString != null)
                            tempSecureString.Dispose();
                        //arg dsValues[i].Value is not null or an empty string.. this method checks for null or empty
                        tempSecureString = ToSecureStringInternal(dsValues[i].Value);

                        //encrypt the password then save it.
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));
                       
                    }
                    else
                    {
                        //if the value is not a password then just save it
                        EditKey(k, dsValues[i].Name, dsValues[i].Value);
                    }
                }
            }
            finally
            {
                if (tempSecureString != null)
                    tempSecureString.Dispose();

                encryptPassphase.Dispose();
            }
        }

        #endregion
        
        #region EditFailOver
        /// <summary>
        /// Sets the Fail Over Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="dsValues">List</param>
        private static void EditFailOver(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k;
     
            //open fail over key
            k = root.OpenSubKey("FailOver", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("FailOver");

            SecureString tempSecureString = null;

            SecureString encryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);

            try
            {
                for (var i = 0; i < dsValues.Count; i++)
                {
                    Debug.WriteLine("Registry.cs EditFailOver() Checking password match");
                    // Only FailNC1 and FailNC2 are encrypted. Each of them replaces
                    // tempSecureString without disposing the previous one, and only the last is
                    // disposed in finally.
                    if (String.Compare("FailNC1", dsValues[i].Name, StringComparison.OrdinalIgnoreCase) == 0 ||
                        String.Compare("FailNC2", dsValues[i].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //encrypt the password then save it                 
                        tempSecureString = ToSecureStringInternal(dsValues[i].Value);
                        EditKey(k, dsValues[i].Name, Daltemex.Common.Secure.EncryptSecure(tempSecureString, encryptPassphase));
                        Debug.WriteLine("Registry.cs EditFailOver() Encrypting Password");
                    }
                    else
                    {
                        EditKey(k, dsValues[i].Name, dsValues[i].Value);
                    }
                }

            }
            finally
            {
                if (tempSecureString != null)
                    tempSecureString.Dispose();

                encryptPassphase.Dispose();
            }

        }
        #endregion
        
        #region EditKey
        /// <summary>
        /// Edits a given registry key.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="name">string</param>
        /// <param name="value">string</param>
        private static void EditKey(RegistryKey root, String name, String value)
        {
            if (root == null) return;

            // Writes into the per-setting subkey layout that GetKey reads. A name that is missing
            // from the read side is stored but never loaded back.
            RegistryKey subKey = root.OpenSubKey(name, true);
     
            //create or change the sub key
            if (subKey == null)
                subKey = root.CreateSubKey(name);
     
            //save the value
            subKey.SetValue(name, value);
            subKey.Close();
        }
        #endregion
        
        #region EditProxy
        /// <summary>
        /// Sets the Proxy Settings to the registry.
        /// </summary>
        /// <param name="root">RegistryKey</param>
        /// <param name="TelvidorRegNameValuePairCollection">List</param>
        private static void EditProxy(RegistryKey root, List<TelvidorRegNameValuePair> proxyValues)
        {
            if (root == null) return;

            RegistryKey k;
     
            //open proxy key
            k = root.OpenSubKey("Proxy", true);
     
            //create if not exist
            if (k == null)
                k = root.CreateSubKey("Proxy");
     
            for (var i = 0; i < proxyValues.Count; i++)
            {
                EditKey(k, proxyValues[i].Name, proxyValues[i].Value);
            }

        }

        #endregion
        
        #region RetrieveInstallTypeRegistryKey

        /// <summary>
        /// Retrieves the Installation type registry key.
        /// </summary>
        /// <param name="registryHive">The registry hive.</param>
        /// <param name="regView">The reg view.</param>
        /// <param name="value">The installation type value.</param>
        /// <returns><c>true</c> if the registry key was retreived successfully; otherwise <c>false</c>.</returns>
        private static bool RetrieveInstallTypeRegistryKey(RegistryHive registryHive, RegistryView regView, out string value)
        {
            // Starts at empty and false, so a caller that ignores the return value never sees
            // null.
            value = string.Empty;
            bool retrieved = false;
            RegistryKey installTypeRegistryKey = null;
            RegistryKey softwareKey;

            // Opens the base key in the requested view, so 32-bit and 64-bit registry redirection
            // can each be searched explicitly.
            RegistryKey hklm = RegistryKey.OpenBaseKey(registryHive, regView);
            // Opens read-only and never creates anything, unlike the other readers. When the
            // install type is missing, the registry is left untouched.
            softwareKey = hklm.OpenSubKey(@"SOFTWARE\Daltemex\Moxie", false);
            if (softwareKey != null)
            {
               // Follows the same layout as GetKey: a subkey named after the setting that holds a
               // value of the same name.
               installTypeRegistryKey = softwareKey.OpenSubKey("Installation type", false);
               if (installTypeRegistryKey != null)
               {
                   object regValue = installTypeRegistryKey.GetValue("Installation type", null);
                   if (regValue != null)
                   {
                       value = regValue.ToString();
                       retrieved = true;
                   }
               }
            }
            return retrieved;
        }
        #endregion

        #region GetApplicationCommandLineSettings
        /// <summary>
        /// Gets the Application Command Line Settings from the registry.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="dsValues">The ds values.</param>
        private static void GetApplicationCommandLineSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey(@"DataServerCommandLine", true);
            if (k == null)
            {
                // A newly created key is seeded with all three values at once. GetKey below then
                // finds them, so no further subkeys are created for this section.
                k = root.CreateSubKey("DataServerCommandLine");

                k.SetValue("Application", String.Empty);
                k.SetValue("ExecuteCommandLine", "False");
                k.SetValue("Parameters", String.Empty);
            }

            // Always returns these three entries, in this order, whether the key was just created
            // or already existed.
            dsValues.Add(GetKey(k, "ExecuteCommandLine", "False"));
            dsValues.Add(GetKey(k, "Application", String.Empty));
            dsValues.Add(GetKey(k, "Parameters", String.Empty));

        }
        #endregion
        
        #region GetCacheSettings
        /// <summary>
        /// Gets the Cache Settings from the registry.
        /// </summary>
        /// <param name="root">The root Registry key.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetCacheSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null)
                return;

            SecureString decryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
            SecureString tempSecureString = null;

            try
            {
                RegistryKey k = root.OpenSubKey("Cache", true);
                // Create if it doesnt exist
                if (k == null)
                    k = root.CreateSubKey("Cache");

                // The cache location defaults to the personal folder root, and this is only
                // written when the setting is first created.
                dsValues.Add(GetKey(k, "CacheLocation", EnterpriseShared.GetPersonalFolderRoot())); // returns pre-existing or default value

                TelvidorRegNameValuePair TempTelvidorRegNameValuePair;

                // Stored values are ciphertext. A missing value is created as empty text, and the
                // result of decrypting it depends on DecryptSecure.
                TempTelvidorRegNameValuePair = GetKey(k, "CacheNC1", String.Empty);
                tempSecureString = ToSecureStringInternal(TempTelvidorRegNameValuePair.Value);
                //decrypt the value and reset it in the TempTelvidorRegNameValuePair.Value
                TempTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(TempTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                TempTelvidorRegNameValuePair = GetKey(k, "CacheNC2", String.Empty);
                tempSecureString = ToSecureStringInternal(TempTelvidorRegNameValuePair.Value);
                //decrypt the value and reset it in the TempTelvidorRegNameValuePair.Value
                TempTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(TempTelvidorRegNameValuePair);               
                
                TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;
                // Appended after the two secrets, so the list order is CacheLocation, CacheNC1,
                // CacheNC2, Impersonate.
                tmpTelvidorRegNameValuePair = GetKey(k, "Impersonate", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);
            }
            finally
            {
                if (tempSecureString != null)
                    tempSecureString.Dispose();

                decryptPassphase.Dispose();
            }
        }
        #endregion
        
        #region GetClientRegistrationAccessValues
        /// <summary>
        /// Gets the Client Registration Access Settings from the registry.
        /// </summary>
        /// <param name="root">The root Registry key.</param>
        /// <param name="TelvidorRegNameValuePairCollection">The TelvidorRegNameValuePairCollection List.</param>
        private static bool GetClientRegistrationAccessValues(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null)
                return false;

            RegistryKey k = root.OpenSubKey("ClientRegistrationAccess", true);
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("ClientRegistrationAccess");

            //Create Decryption Passphrase
            SecureString decryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
            SecureString tempSecureString = null;

            try
            {
                TelvidorRegNameValuePair TempTelvidorRegNameValuePair;
                //client registration access      
                TempTelvidorRegNameValuePair = GetKey(k, "UsePassphrase", false);
                dsValues.Add(TempTelvidorRegNameValuePair);

                TempTelvidorRegNameValuePair = GetKey(k, "Passphrase", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(TempTelvidorRegNameValuePair.Value);
                //decrypt the password value and change in the ovripair
                TempTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(TempTelvidorRegNameValuePair);

                tempSecureString.Dispose();
                // The passphrase is disposed here inside the try rather than in a finally. An
                // exception before this point leaves it undisposed, and the method returns false.
                decryptPassphase.Dispose();

                TempTelvidorRegNameValuePair = GetKey(k, "DataServerPassphraseApplied", false);	
                dsValues.Add(TempTelvidorRegNameValuePair);

                TempTelvidorRegNameValuePair = GetKey(k, "UsePlayerId", false);
                dsValues.Add(TempTelvidorRegNameValuePair);
                // The caller ignores this result and reports success either way.
                return true;
            }
            catch (System.Exception e)
            {
                if (e is System.OutOfMemoryException) throw;

            }

            return false;
        }
        #endregion

        #region GetDatabaseSettings
        /// <summary>
        /// Gets the Database Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetDatabaseSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey("Database", true);
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("Database");

            //Create Decryption Passphrase
            SecureString decryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
            SecureString tempSecureString = null;

            try
            {
                TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;

                tmpTelvidorRegNameValuePair = GetKey(k, "Datasource", String.Empty);
                // A local embedded datasource is reported to the caller as "SQLite". The registry
                // keeps its stored text, and a later save writes "SQLite" back.
                if (EnterpriseShared.IsLocalEmbeddedDatabase(tmpTelvidorRegNameValuePair.Value))
                {
                    tmpTelvidorRegNameValuePair.Value = "SQLite";
                }

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tmpTelvidorRegNameValuePair = GetKey(k, "DatabaseName", String.Empty);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                tmpTelvidorRegNameValuePair = GetKey(k, "ServerName", String.Empty);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                // The SQL Server port defaults to 1433 and is stored as a DWORD on first creation.
                tmpTelvidorRegNameValuePair = GetKey(k, "ServerPort", 1433);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                // Windows authentication is on by default.
                tmpTelvidorRegNameValuePair = GetKey(k, "UseWinAuth", true);
                dsValues.Add(tmpTelvidorRegNameValuePair);
                
                tmpTelvidorRegNameValuePair = GetKey(k, "ImpersonateDS", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                tmpTelvidorRegNameValuePair = GetKey(k, "WinAuthUsername", String.Empty);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //password
                tmpTelvidorRegNameValuePair = GetKey(k, "WinAuthPassword", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                //decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                tmpTelvidorRegNameValuePair = GetKey(k, "SqlAuthUsername", String.Empty);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //password
                tmpTelvidorRegNameValuePair = GetKey(k, "SqlAuthPassword", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                //decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                tmpTelvidorRegNameValuePair = GetKey(k, "PreviouslySetup", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);
            }
            finally
            {
                // tempSecureString is not disposed here, so an exception between building and
                // disposing a password leaves it undisposed.
                decryptPassphase.Dispose();
            }

        }
        #endregion
        
        #region GetDataServerMessageEncryptionSettings
        /// <summary>
        /// Gets the Data Server Encryption Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetDataServerMessageEncryptionSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			
            RegistryKey k = root.OpenSubKey("DataServerMessageEncryption", true);
            
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("DataServerMessageEncryption");
				
			
            TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;
            // Message encryption defaults to the text "Off".
            tmpTelvidorRegNameValuePair = GetKey(k, "Encryption", "Off");
            dsValues.Add(tmpTelvidorRegNameValuePair);
        }

        #endregion
        
        #region GetDataServerPortSettings
        /// <summary>
        /// Gets the Data Server port from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetDataServerPortSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			
            RegistryKey k = root.OpenSubKey("DataServerCommunication", true);
            
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("DataServerCommunication");
				
			
            TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;
            // The data server port default "2293" is stored as text, not as a DWORD. The proxy
            // port uses the same default.
            tmpTelvidorRegNameValuePair = GetKey(k, "Port", "2293");
            dsValues.Add(tmpTelvidorRegNameValuePair);
        }

        #endregion

        #region GetDediactedDataPipeSettings
        /// <summary>
        /// Gets the Dedicated DataPipe settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dedicatedDataPipeValues">List that will contain the Dedicated DataPipe settings.</param>
        private static void GetDediactedDataPipeSettings(RegistryKey root, List<TelvidorRegNameValuePair> dedicatedDataPipeValues)
        {
            if (root == null) return;
            RegistryKey k = root.OpenSubKey("DedicatedDataPipe", true);

            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("DedicatedDataPipe");

            TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;
			
			// Defaults to disabled on port "2294", one above the data server port default.
			tmpTelvidorRegNameValuePair = GetKey(k, "Enabled", false);
            dedicatedDataPipeValues.Add(tmpTelvidorRegNameValuePair);
			
            tmpTelvidorRegNameValuePair = GetKey(k, "Port", "2294");
            dedicatedDataPipeValues.Add(tmpTelvidorRegNameValuePair);
        }

        #endregion
        
        #region GetDefaultPlayerContentValues
        /// <summary>
        /// Gets the DefaultPlayerContent Folder Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetDefaultPlayerContentValues(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;
			
            RegistryKey k = root.OpenSubKey("DefaultPlayerContent", true);
            
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("DefaultPlayerContent");
											
            TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;

            // The seed is a static true, so a newly created entry reads "True".
            tmpTelvidorRegNameValuePair = GetKey(k, "UseDefaultPlayerContent", UseDefaultPlayerContentSeedValue);
            dsValues.Add(tmpTelvidorRegNameValuePair);
        }

        #endregion
        
        #region GetDirectoryServices
        /// <summary>
        /// Gets the Directory Services Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetDirectoryServices(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey("DirectoryServices", true);
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("DirectoryServices");

            //Create Decryption Passphrase
            SecureString decryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
            SecureString tempSecureString = null;

            try
            {
                TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;

                tmpTelvidorRegNameValuePair = GetKey(k, "UsePermissions", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                // The authentication type default 0 is stored as a DWORD.
                tmpTelvidorRegNameValuePair = GetKey(k, "AuthenticationType", 0);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //active directory      
                tmpTelvidorRegNameValuePair = GetKey(k, "ActiveDirectoryDomain", Environment.UserDomainName);
                dsValues.Add(tmpTelvidorRegNameValuePair);
                tmpTelvidorRegNameValuePair = GetKey(k, "ActiveDirectoryUsername", Environment.UserName);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //password
                tmpTelvidorRegNameValuePair = GetKey(k, "ActiveDirectoryPassword", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                //decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                //ldap      
                tmpTelvidorRegNameValuePair = GetKey(k, "LdapPath", String.Empty);
                dsValues.Add(tmpTelvidorRegNameValuePair);
                tmpTelvidorRegNameValuePair = GetKey(k, "LdapUsername", Environment.UserName);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //password
                tmpTelvidorRegNameValuePair = GetKey(k, "LdapPassword", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                //decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                // The LDAP server defaults to this machine's name, on port 389.
                tmpTelvidorRegNameValuePair = GetKey(k, "LdapServer", Environment.MachineName);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                tmpTelvidorRegNameValuePair = GetKey(k, "LdapPort", 389);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                //Azure Directory      
                tmpTelvidorRegNameValuePair = GetKey(k, "AzureActiveDirectoryClientId", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                // decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();

                tmpTelvidorRegNameValuePair = GetKey(k, "AzureActiveDirectoryTenantId", String.Empty);
                //get the password value
                tempSecureString = ToSecureStringInternal(tmpTelvidorRegNameValuePair.Value);
                // decrypt the password value and change in the ovripair
                tmpTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(tmpTelvidorRegNameValuePair);

                tempSecureString.Dispose();
            }
            finally
            {
                decryptPassphase.Dispose();
            }
        }

        #endregion
        
        #region GetFailOverSettings
        /// <summary>
        /// Gets the Fail Over Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetFailOverSettings(RegistryKey root, List<TelvidorRegNameValuePair> dsValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey("FailOver", true);
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("FailOver");
            //Create Decryption Passphrase
            SecureString decryptPassphase = ToSecureStringInternal(EP3 + EP2 + EP4 + EP1);
            //Declare temp variable to use later
            SecureString tempSecureString = null;

            try
            {
                TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;

                tmpTelvidorRegNameValuePair = GetKey(k, "RunApplication", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);

                TelvidorRegNameValuePair TempTelvidorRegNameValuePair;

                TempTelvidorRegNameValuePair = GetKey(k, "Application", @"");
                dsValues.Add(TempTelvidorRegNameValuePair);
                TempTelvidorRegNameValuePair = GetKey(k, "Arguments", @"");
                dsValues.Add(TempTelvidorRegNameValuePair);
                // The detect time default "60" is stored as text.
                TempTelvidorRegNameValuePair = GetKey(k, "DetectTime", @"60");
                dsValues.Add(TempTelvidorRegNameValuePair);

                //first network credentials      
                TempTelvidorRegNameValuePair = GetKey(k, "FailNC1", String.Empty);
                // Each secret is decrypted and disposed before the next is read. An exception in
                // between skips the disposal, because finally only disposes the passphrase.
                tempSecureString = ToSecureStringInternal(TempTelvidorRegNameValuePair.Value);
                //decrypt the value and put it in the ovxpair
                TempTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(TempTelvidorRegNameValuePair);

                //clean up
                tempSecureString.Dispose();

                //second network credentials      
                TempTelvidorRegNameValuePair = GetKey(k, "FailNC2", String.Empty);
                tempSecureString = ToSecureStringInternal(TempTelvidorRegNameValuePair.Value);
                //decrypt the value and put it in the ovxpair
                TempTelvidorRegNameValuePair.Value = Daltemex.Common.Secure.DecryptSecure(tempSecureString, decryptPassphase);

                dsValues.Add(TempTelvidorRegNameValuePair);

                //clean up
                tempSecureString.Dispose();

                tmpTelvidorRegNameValuePair = GetKey(k, "Impersonate", false);
                dsValues.Add(tmpTelvidorRegNameValuePair);
            }
            finally
            {
                decryptPassphase.Dispose();
            }

        }
        #endregion
        
        #region GetKey
        /// <summary>
        /// Retrieves the specified registry key.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="name">The name of the sub key.</param> 
        /// <param name="defaultValue">The default Value.</param>
        /// <returns>RegNameValuePair</returns>
        private static TelvidorRegNameValuePair GetKey(RegistryKey root, String name, Object defaultValue)
        {
            // With no root key nothing is read or written, and the default is returned as text. A
            // null default would throw here.
            if (root == null)
                return new TelvidorRegNameValuePair(name, defaultValue.ToString());

            // Each setting lives in its own subkey whose value has the setting's name. For
            // example, Cache\CacheNC1 holds the value "CacheNC1". EditKey writes the same shape,
            // so both must change together.
            RegistryKey k = root.OpenSubKey(name, true);
            //create if it doesnt exist
            if (k == null)
            {
                // A missing setting is created with its default on first read. Loading therefore
                // writes to HKLM and needs write access.
                k = root.CreateSubKey(name);
                // SetValue(object) picks the registry type from the runtime type. An int such as
                // 1433 is stored as a DWORD, while a bool or string is stored as text, e.g.
                // "False".
                k.SetValue(name, defaultValue);
            }

            TelvidorRegNameValuePair retval = new TelvidorRegNameValuePair();
            retval.Name = name;
            Object value = k.GetValue(name);
            // Every value comes back as text, whatever its stored type. A DWORD 389 reads as
            // "389", and a bool default reads as "False" or "True". This throws if the subkey
            // exists without a value of its own name.
            retval.Value = value.ToString();

            return retval;                        
        }
        #endregion
		
        #region GetProxySettings
        /// <summary>
        /// Gets the Proxy Settings from the registry.
        /// </summary>
        /// <param name="root">The root RegistryKey.</param>
        /// <param name="dsValues">The TelvidorRegNameValuePairCollection List.</param>
        private static void GetProxySettings(RegistryKey root, List<TelvidorRegNameValuePair> proxyValues)
        {
            if (root == null) return;

            RegistryKey k = root.OpenSubKey("Proxy", true);
            // Create if it doesnt exist
            if (k == null)
                k = root.CreateSubKey("Proxy");
            
            TelvidorRegNameValuePair tmpTelvidorRegNameValuePair;

            tmpTelvidorRegNameValuePair = GetKey(k, "UseProxy", false);
            proxyValues.Add(tmpTelvidorRegNameValuePair);

            tmpTelvidorRegNameValuePair = GetKey(k, "ProxyDataServer", @"");
            proxyValues.Add(tmpTelvidorRegNameValuePair);

            tmpTelvidorRegNameValuePair = GetKey(k, "ProxyDataServerPort", "2293");
            proxyValues.Add(tmpTelvidorRegNameValuePair);
        }

        #endregion

        #endregion

    }
}
